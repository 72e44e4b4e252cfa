/*
 * Dialog for manual product activation. On load it builds a product-info string from machine and
 * user details plus the order number given to the constructor, encrypts it and shows it read-only
 * so the user can send it to support. The user then pastes a license key back in. Activate
 * decrypts and validates that key with LicenseKey; on success it stores the entered text in
 * EncryptedKey and closes with DialogResult.OK. Callers should read EncryptedKey only after an OK
 * result, since it otherwise stays empty.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using JalviVio.BEL;
using System.Diagnostics;

namespace JalviVio.DataNavigatorInterface.Forms
{
	public class ManualRegistration : System.Windows.Forms.Form
	{
		private System.Windows.Forms.LinkLabel linkLabelMessage;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.TextBox textProductInfo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textLicenseKey;
		private System.Windows.Forms.Button buttonActivate;
		private System.Windows.Forms.Button buttonExit;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Order number from the caller; it becomes the last field of the product info.
		/// </summary>
		private string _orderNum = string.Empty;
		/// <summary>
		/// Holds the pasted key text exactly as typed, set only after it validates.
		/// </summary>
		private string _encryptedKey = string.Empty;

		public ManualRegistration(string orderNum)
		{
			InitializeComponent();
			_orderNum = orderNum;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ManualRegistration));
			this.linkLabelMessage = new System.Windows.Forms.LinkLabel();
			this.label1 = new System.Windows.Forms.Label();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.textProductInfo = new System.Windows.Forms.TextBox();
			this.textLicenseKey = new System.Windows.Forms.TextBox();
			this.buttonActivate = new System.Windows.Forms.Button();
			this.buttonExit = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// linkLabelMessage
			// 
			this.linkLabelMessage.LinkArea = new System.Windows.Forms.LinkArea(103, 25);
			this.linkLabelMessage.Location = new System.Drawing.Point(10, 9);
			this.linkLabelMessage.Name = "linkLabelMessage";
			this.linkLabelMessage.Size = new System.Drawing.Size(480, 56);
			this.linkLabelMessage.TabIndex = 0;
			this.linkLabelMessage.TabStop = true;
			this.linkLabelMessage.Text = "An error occurred processing your activation request.  Please contact Business In" +
				"telligence Support at support@solmetra.example and include the text" +
				" found in the Product Info text box.";
			this.linkLabelMessage.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelMessage_LinkClicked);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(10, 65);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(480, 55);
			this.label1.TabIndex = 1;
			this.label1.Text = "JalviVio Support will then provide you with a License Key.  You can" +
				" then copy and paste the License Key into the License Key text box and activate" +
				" your product by clicking on the Manual Activation button.";
			// 
			// textProductInfo
			// 
			this.helpProvider1.SetHelpString(this.textProductInfo, "This text box contains the Product Info key that is needed to generate a License " +
				"Key.  Be sure to include this in your email to JalviVio.");
			this.textProductInfo.Location = new System.Drawing.Point(10, 148);
			this.textProductInfo.Multiline = true;
			this.textProductInfo.Name = "textProductInfo";
			this.textProductInfo.ReadOnly = true;
			this.helpProvider1.SetShowHelp(this.textProductInfo, true);
			this.textProductInfo.Size = new System.Drawing.Size(460, 83);
			this.textProductInfo.TabIndex = 2;
			this.textProductInfo.Text = "";
			// 
			// textLicenseKey
			// 
			this.helpProvider1.SetHelpString(this.textLicenseKey, "Enter the License Key that you have received from JalviVio in this t" +
				"ext box.");
			this.textLicenseKey.Location = new System.Drawing.Point(10, 258);
			this.textLicenseKey.Multiline = true;
			this.textLicenseKey.Name = "textLicenseKey";
			this.helpProvider1.SetShowHelp(this.textLicenseKey, true);
			this.textLicenseKey.Size = new System.Drawing.Size(460, 84);
			this.textLicenseKey.TabIndex = 5;
			this.textLicenseKey.Text = "";
			// 
			// buttonActivate
			// 
			this.helpProvider1.SetHelpString(this.buttonActivate, "Click this button to Activate SolmeTra using the License Key.");
			this.buttonActivate.Location = new System.Drawing.Point(144, 360);
			this.buttonActivate.Name = "buttonActivate";
			this.helpProvider1.SetShowHelp(this.buttonActivate, true);
			this.buttonActivate.Size = new System.Drawing.Size(90, 27);
			this.buttonActivate.TabIndex = 6;
			this.buttonActivate.Text = "&Activate";
			this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
			// 
			// buttonExit
			// 
			this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.helpProvider1.SetHelpString(this.buttonExit, "Click this button to exit this dialog and abort manual activation.");
			this.buttonExit.Location = new System.Drawing.Point(250, 360);
			this.buttonExit.Name = "buttonExit";
			this.helpProvider1.SetShowHelp(this.buttonExit, true);
			this.buttonExit.Size = new System.Drawing.Size(90, 27);
			this.buttonExit.TabIndex = 7;
			this.buttonExit.Text = "E&xit";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(10, 129);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 19);
			this.label2.TabIndex = 3;
			this.label2.Text = "Product Info";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(10, 240);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(96, 18);
			this.label3.TabIndex = 4;
			this.label3.Text = "License Key";
			// 
			// ManualRegistration
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(482, 396);
			this.Controls.Add(this.buttonExit);
			this.Controls.Add(this.buttonActivate);
			this.Controls.Add(this.textLicenseKey);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textProductInfo);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.linkLabelMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ManualRegistration";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Manual Activation";
			this.Load += new System.EventHandler(this.ManualRegistration_Load);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Appends characters from last to first, so "abc" gives "cba" and an empty source gives an
		/// empty string.
		/// </summary>
		private string Reverse(string source)
		{
			string reverseString = string.Empty;

			for(int i = source.Length-1; i >= 0;i --)
			{
				reverseString += source[i];
			}

			return reverseString;
		}

		private void ManualRegistration_Load(object sender, System.EventArgs e)
		{
			LicenseKey lk = new LicenseKey();

			// Five fields, each reversed, are joined with '|' in a fixed order: domain, MAC
			// address, machine name, user name, order number. For example, order number "A12"
			// becomes "21A" in the last field.
			string s = string.Format("{0}|{1}|{2}|{3}|{4}",Reverse(lk.DomainName),Reverse(lk.MacAddress),Reverse(lk.MachineName),Reverse(lk.UserName),Reverse(_orderNum));

			this.textProductInfo.Text = Encryption.EncryptString(s);
		}

		public string EncryptedKey
		{
			get
			{
				return this._encryptedKey;
			}
		}

		//**********************************************************
		// Mailto link Click Event 
		//**********************************************************
		private void linkLabelMessage_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the support mail link through the shell's default mail handler; launch
			// failures are shown in a message box instead of propagating.
			System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo();
			//send mail to the following address
			sInfo.FileName = "mailto:support@solmetra.example";
			sInfo.UseShellExecute = true;

			try
			{
				System.Diagnostics.Process.Start(sInfo);
			}
				// Catch exception when e-mail program is not running
			catch (System.InvalidOperationException Err)
			{
				MessageBox.Show("Error while opening Email Editor.\n" + Err.Message,
					"Error", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
				// Catch exception when e-mail program is not installed
			catch (System.ComponentModel.Win32Exception Err)
			{
				MessageBox.Show("Error while opening Email Editor.\n" + Err.Message,
					"Error", MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
			}
			finally
			{
				if (sInfo != null)
					sInfo = null;
			}
		}

		private void buttonActivate_Click(object sender, System.EventArgs e)
		{
			// An empty key is rejected before any decryption is tried.
			if(this.textLicenseKey.Text.Length == 0)
			{
				MessageBox.Show("Please enter License Key text","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}

			LicenseKey lk = new LicenseKey();

			// Validation runs on the decrypted text, but the encrypted text as typed is what gets
			// stored. On failure the dialog stays open so the user can retry.
			if(lk.Validate(Encryption.DecryptString(this.textLicenseKey.Text)))
			{
				this._encryptedKey = this.textLicenseKey.Text;
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
				this.Close();
			}
			else
			{
				MessageBox.Show("Could not validate license key.  Please re-try or contact JalviVio Support.","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}
	}
}
