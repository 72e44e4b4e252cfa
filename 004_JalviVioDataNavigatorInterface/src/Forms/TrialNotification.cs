using System;
using JalviVio.BEL;

namespace JalviVio.DataNavigatorInterface.Forms
{
	/// <summary>
	/// Run by the program when no valid serial number is stored and it was not started from Excel
	/// with trial days left. It tells the state of the trial and leads to the Registration form;
	/// only after a valid serial number has been stored does it open the main window.
	/// </summary>
	public class TrialNotification : System.Windows.Forms.Form
	{
		private string[] _args;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnActivate;
		private System.Windows.Forms.Button btnExit;

		public TrialNotification(string[] args)
		{
			_args = args;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnActivate = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.Blue;
			this.lblTitle.Location = new System.Drawing.Point(12, 9);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(336, 32);
			this.lblTitle.Text = ConfigurationManager.Instance.ApplicationTitle;
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(16, 52);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(328, 96);
			// 
			// btnActivate
			// 
			this.btnActivate.Location = new System.Drawing.Point(176, 160);
			this.btnActivate.Name = "btnActivate";
			this.btnActivate.TabIndex = 0;
			this.btnActivate.Text = "&Activate...";
			this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
			// 
			// btnExit
			// 
			this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnExit.Location = new System.Drawing.Point(264, 160);
			this.btnExit.Name = "btnExit";
			this.btnExit.TabIndex = 1;
			this.btnExit.Text = "E&xit";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// TrialNotification
			// 
			this.AcceptButton = this.btnActivate;
			this.CancelButton = this.btnExit;
			this.ClientSize = new System.Drawing.Size(360, 196);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnActivate);
			this.Controls.Add(this.btnExit);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TrialNotification";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = ConfigurationManager.Instance.ApplicationTitle + " Trial";
			this.Load += new System.EventHandler(this.TrialNotification_Load);
			this.ResumeLayout(false);
		}

		private void TrialNotification_Load(object sender, System.EventArgs e)
		{
			int daysLeft = JalviVio.BEL.License.GetDaysLeftInTrial();

			if (daysLeft > 0)
			{
				lblMessage.Text = "You have " + daysLeft + " day(s) left in your trial. During the trial, " + ConfigurationManager.Instance.ApplicationTitle + 
					" is started from Excel." + Environment.NewLine + Environment.NewLine + 
					"To start it on its own, click Activate and enter your Serial Number.";
			}
			else
			{
				lblMessage.Text = "Your trial period has expired." + Environment.NewLine + Environment.NewLine + 
					"To continue using " + ConfigurationManager.Instance.ApplicationTitle + ", click Activate and enter your Serial Number.";
			}
		}

		/// <summary>
		/// The main window opens only if a valid serial number is stored once Registration has
		/// closed. It hides this form and closes it when it is closed itself.
		/// </summary>
		private void btnActivate_Click(object sender, System.EventArgs e)
		{
			Registration registration = new Registration(this);
			registration.ShowDialog(this);
			registration.Dispose();

			if (SerialNumber.Validate())
			{
				DataNavigatorUserInterface mainForm = new DataNavigatorUserInterface(this, _args);
				mainForm.Show();
			}
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
