/*
 * Shows a modal activation dialog that loads a license agreement from a file beside the
 * executable, makes the user accept it, and then takes a serial number typed as four
 * four-character groups. Ticking the agreement box unlocks the serial fields and the Activate
 * button. Each group field passes focus forward when full. Activate parses the groups through
 * SerialNumber, validates them as a set and saves them before closing. A separate routine posts an
 * order number and key to a web server and falls back to a manual registration dialog when the
 * server cannot be reached.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Net;
using System.IO;
using JalviVio.BEL;

namespace JalviVio.DataNavigatorInterface.Forms
{
	public class Registration : System.Windows.Forms.Form
	{	
        private Form _form = null;
		private System.Windows.Forms.Button btnActivate;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox chkIAgree;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label instructions;
        private System.Windows.Forms.RichTextBox txtAgreement;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.TextBox serialNum1;
		private System.Windows.Forms.TextBox serialNum2;
		private System.Windows.Forms.TextBox serialNum3;
		private System.Windows.Forms.TextBox serialNum4;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
    
        public Registration(Form form)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _form = form;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

        private void InitializeComponent()
        {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Registration));
			this.btnActivate = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.lblTitle = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.serialNum4 = new System.Windows.Forms.TextBox();
			this.serialNum3 = new System.Windows.Forms.TextBox();
			this.serialNum2 = new System.Windows.Forms.TextBox();
			this.txtAgreement = new System.Windows.Forms.RichTextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.chkIAgree = new System.Windows.Forms.CheckBox();
			this.instructions = new System.Windows.Forms.Label();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.serialNum1 = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnActivate
			// 
			this.btnActivate.Enabled = false;
			this.helpProvider1.SetHelpString(this.btnActivate, "Click here to Activate SolmeTra.");
			this.btnActivate.Location = new System.Drawing.Point(84, 472);
			this.btnActivate.Name = "btnActivate";
			this.helpProvider1.SetShowHelp(this.btnActivate, true);
			this.btnActivate.TabIndex = 6;
			this.btnActivate.Text = "&Activate";
			this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
			// 
			// btnExit
			// 
			this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.helpProvider1.SetHelpString(this.btnExit, "Click here to abort Activation of SolmeTra.");
			this.btnExit.Location = new System.Drawing.Point(180, 472);
			this.btnExit.Name = "btnExit";
			this.helpProvider1.SetShowHelp(this.btnExit, true);
			this.btnExit.TabIndex = 7;
			this.btnExit.Text = "E&xit";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.Blue;
			this.lblTitle.Location = new System.Drawing.Point(7, 9);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(326, 32);
			this.lblTitle.TabIndex = 12;
			this.lblTitle.Text = "SolmeTra";
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.linkLabel1);
			this.groupBox1.Location = new System.Drawing.Point(16, 40);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(304, 88);
			this.groupBox1.TabIndex = 19;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "How to obtain a Serial Number";
			// 
			// linkLabel1
			// 
			this.linkLabel1.LinkArea = new System.Windows.Forms.LinkArea(112, 7);
			this.linkLabel1.Location = new System.Drawing.Point(16, 22);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(280, 58);
			this.linkLabel1.TabIndex = 19;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Activation of SolmeTra requires a Serial Number. If you have not already purcha" +
				"sed SolmeTra, please visit our website to purchase a copy and obtain your Serial" +
				" Number.";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.serialNum1);
			this.groupBox2.Controls.Add(this.serialNum4);
			this.groupBox2.Controls.Add(this.serialNum3);
			this.groupBox2.Controls.Add(this.serialNum2);
			this.groupBox2.Controls.Add(this.txtAgreement);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.chkIAgree);
			this.groupBox2.Controls.Add(this.instructions);
			this.groupBox2.Location = new System.Drawing.Point(17, 136);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(304, 328);
			this.groupBox2.TabIndex = 20;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "How to Activate SolmeTra";
			// 
			// serialNum4
			// 
			this.serialNum4.Enabled = false;
			this.helpProvider1.SetHelpString(this.serialNum4, "Enter the serial number you received after purchasing your copy of Data Links.  A" +
				"fter entering your serial number, click on Activate to activate Data Links.");
			this.serialNum4.Location = new System.Drawing.Point(216, 288);
			this.serialNum4.MaxLength = 4;
			this.serialNum4.Name = "serialNum4";
			this.helpProvider1.SetShowHelp(this.serialNum4, true);
			this.serialNum4.Size = new System.Drawing.Size(64, 20);
			this.serialNum4.TabIndex = 5;
			this.serialNum4.Text = "";
			this.serialNum4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.serialNum4.TextChanged += new System.EventHandler(this.serialNum4_TextChanged);
			// 
			// serialNum3
			// 
			this.serialNum3.Enabled = false;
			this.helpProvider1.SetHelpString(this.serialNum3, "Enter the serial number you received after purchasing your copy of Data Links.  A" +
				"fter entering your serial number, click on Activate to activate Data Links.");
			this.serialNum3.Location = new System.Drawing.Point(152, 288);
			this.serialNum3.MaxLength = 4;
			this.serialNum3.Name = "serialNum3";
			this.helpProvider1.SetShowHelp(this.serialNum3, true);
			this.serialNum3.Size = new System.Drawing.Size(64, 20);
			this.serialNum3.TabIndex = 4;
			this.serialNum3.Text = "";
			this.serialNum3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.serialNum3.TextChanged += new System.EventHandler(this.serialNum3_TextChanged);
			// 
			// serialNum2
			// 
			this.serialNum2.Enabled = false;
			this.helpProvider1.SetHelpString(this.serialNum2, "Enter the serial number you received after purchasing your copy of Data Links.  A" +
				"fter entering your serial number, click on Activate to activate Data Links.");
			this.serialNum2.Location = new System.Drawing.Point(88, 288);
			this.serialNum2.MaxLength = 4;
			this.serialNum2.Name = "serialNum2";
			this.helpProvider1.SetShowHelp(this.serialNum2, true);
			this.serialNum2.Size = new System.Drawing.Size(64, 20);
			this.serialNum2.TabIndex = 3;
			this.serialNum2.Text = "";
			this.serialNum2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.serialNum2.TextChanged += new System.EventHandler(this.serialNum2_TextChanged);
			// 
			// txtAgreement
			// 
			this.helpProvider1.SetHelpString(this.txtAgreement, "Read the license agreement then select the I Agree to All terms and Conditions li" +
				"sted above checkbox to proceed and enter in your Order Number.");
			this.txtAgreement.Location = new System.Drawing.Point(8, 104);
			this.txtAgreement.Name = "txtAgreement";
			this.txtAgreement.ReadOnly = true;
			this.txtAgreement.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.helpProvider1.SetShowHelp(this.txtAgreement, true);
			this.txtAgreement.Size = new System.Drawing.Size(288, 127);
			this.txtAgreement.TabIndex = 22;
			this.txtAgreement.Text = "";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(24, 272);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 16);
			this.label5.TabIndex = 8;
			this.label5.Text = "Serial Number";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 88);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(120, 16);
			this.label4.TabIndex = 7;
			this.label4.Text = "License Agreement";
			// 
			// chkIAgree
			// 
			this.helpProvider1.SetHelpString(this.chkIAgree, "Read the license agreement then select the I Agree to All terms and Conditions li" +
				"sted above checkbox to proceed and enter in your Order Number.");
			this.chkIAgree.Location = new System.Drawing.Point(20, 240);
			this.chkIAgree.Name = "chkIAgree";
			this.helpProvider1.SetShowHelp(this.chkIAgree, true);
			this.chkIAgree.Size = new System.Drawing.Size(263, 16);
			this.chkIAgree.TabIndex = 1;
			this.chkIAgree.Text = "&I Agree to All terms and Conditions listed above";
			this.chkIAgree.CheckedChanged += new System.EventHandler(this.chkIAgree_CheckedChanged);
			// 
			// instructions
			// 
			this.instructions.Location = new System.Drawing.Point(16, 16);
			this.instructions.Name = "instructions";
			this.instructions.Size = new System.Drawing.Size(280, 64);
			this.instructions.TabIndex = 5;
			// 
			// serialNum1
			// 
			this.serialNum1.Enabled = false;
			this.helpProvider1.SetHelpString(this.serialNum1, "Enter the serial number you received after purchasing your copy of Data Links.  A" +
				"fter entering your serial number, click on Activate to activate Data Links.");
			this.serialNum1.Location = new System.Drawing.Point(24, 288);
			this.serialNum1.MaxLength = 4;
			this.serialNum1.Name = "serialNum1";
			this.helpProvider1.SetShowHelp(this.serialNum1, true);
			this.serialNum1.Size = new System.Drawing.Size(64, 20);
			this.serialNum1.TabIndex = 2;
			this.serialNum1.Text = "";
			this.serialNum1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.serialNum1.TextChanged += new System.EventHandler(this.serialNum1_TextChanged);
			// 
			// Registration
			// 
			this.AcceptButton = this.btnActivate;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnExit;
			this.ClientSize = new System.Drawing.Size(337, 512);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnActivate);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(296, 424);
			this.Name = "Registration";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SolmeTra Activation";
			this.Load += new System.EventHandler(this.Registration_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        /// <summary>
        /// The validation failures in btnActivate_Click are shown through here, so they share one
        /// caption and an error icon.
        /// </summary>
        private void DisplayLicenseError(string error)
        {
            MessageBox.Show(error, "Product Activation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);	
        }

        private void ValidateSerialNumber()
        {


        }
    

        /// <summary>
		/// ValidateOrderNumber - Method to validate the order number against the activation server.
        /// If the server cannot be reached, manual registration is offered and the encrypted key
        /// obtained there is passed back.
		/// </summary>
        private void ValidateOrderNumber(string orderNum, ref string encryptedKey)
        {
            WebClient webClient = new WebClient();
            System.Collections.Specialized.NameValueCollection nameValueCol = new System.Collections.Specialized.NameValueCollection();
            string URI = "http://www.vendor.example/validate.php";
            // Starts as failure text, so any path that never sets the success string ends in the
            // exception thrown at the bottom.
            string result = "Activation Failed";
            string encOrderNum = System.Web.HttpUtility.UrlEncode(orderNum);
            string encEncryptedKey = System.Web.HttpUtility.UrlEncode(encryptedKey);
            
            nameValueCol.Add("OrderNumber", encOrderNum);
            nameValueCol.Add("Key", encEncryptedKey);
            try
            {                
                webClient.QueryString = nameValueCol;                
                webClient.Credentials = CredentialCache.DefaultCredentials;
                byte[] responseArray = webClient.UploadValues(URI, "POST", nameValueCol);
                // The reply is decoded as ASCII and must equal the exact success text; any other
                // body, such as a server message, becomes the exception message.
                result = Encoding.ASCII.GetString(responseArray);

            }
            catch (WebException ce)
            {
                // Only a network failure opens the manual dialog. If the user confirms it, the key
                // it produces replaces the caller's encryptedKey through the ref parameter;
                // otherwise the WebException message is reported.
                ManualRegistration mru = new ManualRegistration(orderNum);
                if (DialogResult.OK == mru.ShowDialog())
                {
                    result = "Activation Succeeded";
                    encryptedKey = mru.EncryptedKey;
                }
                else result = ce.Message;
            }
            catch (Exception exc)
            {
                // Any other failure is rethrown as an ApplicationException that carries only the
                // original message.
                throw new ApplicationException(exc.Message);
            }
            if (result != "Activation Succeeded")
                throw new ApplicationException(result);
        }

		/// <summary>
		/// btnExit is also the form's CancelButton, so pressing Escape reaches this same close.
		/// </summary>
		private void btnExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.vendor.example/contactinfo.php");
		}

		
		/// <summary>
		/// Agreement gates input. Checking enables the four serial fields and Activate. Unchecking
		/// disables them and clears any partly typed serial, so it cannot be submitted later
		/// without agreeing again.
		/// </summary>
		private void chkIAgree_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkIAgree.Checked)
			{
				serialNum1.Enabled = true;
				serialNum2.Enabled = true;
				serialNum3.Enabled = true;
				serialNum4.Enabled = true;
				btnActivate.Enabled = true;
			}
			else
			{
				serialNum1.Enabled = false;
				serialNum2.Enabled = false;
				serialNum3.Enabled = false;
				serialNum4.Enabled = false;
				btnActivate.Enabled = false;
				serialNum1.Clear();
				serialNum2.Clear();
				serialNum3.Clear();
				serialNum4.Clear();
			}
		}

		private void btnActivate_Click(object sender, System.EventArgs e)
		{	
			try
			{
				// Checks agreement again, and that every group is non-empty, before parsing. A
				// group shorter than four characters still passes this check and is left to
				// SerialNumber.Parse.
				if(!chkIAgree.Checked)
				{
					DisplayLicenseError("Cannot Activate Product until agreeing to license agreement terms and conditions.");
				}
				else if(serialNum1.Text.Length == 0 ||
					serialNum2.Text.Length == 0 ||
					serialNum3.Text.Length == 0 ||
					serialNum4.Text.Length == 0)
				{
					DisplayLicenseError("Please enter a Serial Number.");
				}
				else
				{
                    int num1 = SerialNumber.Parse(serialNum1.Text);
                    int num2 = SerialNumber.Parse(serialNum2.Text);
                    int num3 = SerialNumber.Parse(serialNum3.Text);
                    int num4 = SerialNumber.Parse(serialNum4.Text);
					// Validate judges the four parsed groups together. Only a passing set is
					// saved, after which the dialog closes. On failure, focus returns to the first
					// group so the user can retype.
					if (SerialNumber.Validate(num1, num2, num3, num4))
					{
                        SerialNumber.Save(num1, num2, num3, num4);
						MessageBox.Show(this, "Serial Number Validated Successfully!", "Product Activation");
						this.Close();
					}
					else
					{
						DisplayLicenseError("The serial number entered is not valid.");
						serialNum1.Focus();
					}
				}
				
			}
			catch(Exception exc)
			{
				throw exc;
			}
			finally
			{
				// Runs on every exit from the handler, including when the exception is rethrown.
				this.Cursor = Cursors.Default;
			}
		}

		private void Registration_Load(object sender, System.EventArgs e)
		{
            // The configured file name is appended straight to the startup folder, so the setting
            // must begin with a path separator; without one, the name is glued onto the folder
            // name.
            string EULAPath = Application.StartupPath + ConfigurationManager.Instance.EULAFile;
			instructions.Text = "To activate SolmeTra follow these steps:" + Environment.NewLine + Environment.NewLine;
			instructions.Text += " 1. Read and Agree to License Agreement" + Environment.NewLine;
			instructions.Text += " 2. Enter your Serial Number" + Environment.NewLine;
			instructions.Text += " 3. Click on Activate" + Environment.NewLine + Environment.NewLine;

			// Without a readable agreement the dialog closes rather than allow activation, whether
			// the file is missing or fails to load.
			if (File.Exists(EULAPath))
			{
				try
				{
					// LoadFile with only a path expects rich text format; a file in another format
					// throws and takes the error branch below.
					txtAgreement.LoadFile(EULAPath);										
				}
				catch(SystemException exc)
				{
                    string error = "Could not load EULA: " + ConfigurationManager.Instance.EULAFile + ".  Error: " + exc.Message + "Application will exit.";
                    MessageBox.Show(error, "Error", MessageBoxButtons.OK);
					this.Close();
				}
			}
			else
			{
                string error = "Could not load EULA: " + EULAPath + ".  Application will exit.";
                MessageBox.Show(error, "Error", MessageBoxButtons.OK);
				this.Close();
			}
		}

		/// <summary>
		/// The four TextChanged handlers chain focus forward. MaxLength is 4, so reaching four
		/// characters means the group is full: typing ABCD in the first box moves the cursor to the
		/// second box, and a full fourth box moves focus to Activate.
		/// </summary>
		private void serialNum1_TextChanged(object sender, System.EventArgs e)
		{
			if(serialNum1.Text.Length == 4)
			{
				serialNum2.Focus();
			}
		}

		private void serialNum2_TextChanged(object sender, System.EventArgs e)
		{
			if(serialNum2.Text.Length == 4)
			{
				serialNum3.Focus();
			}
		}

		private void serialNum3_TextChanged(object sender, System.EventArgs e)
		{
			if(serialNum3.Text.Length == 4)
			{
				serialNum4.Focus();
			}
		}

		private void serialNum4_TextChanged(object sender, System.EventArgs e)
		{
			if(serialNum4.Text.Length == 4)
			{
				btnActivate.Focus();
			}
		}
              
	}
}
