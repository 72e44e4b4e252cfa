/*
 * Shows a fixed-size dialog naming the configured application title; Enter and Escape both close
 * it through OK.
 */
using JalviVio.BEL;

namespace JalviVio.DataNavigatorInterface.Forms
{
	/// <summary>
	/// Reminder shown modally before the main window when the program runs as the limited
	/// edition.
	/// </summary>
	public class Nag : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnOK;

		public Nag()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(16, 16);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(296, 56);
			this.lblMessage.Text = "You are using " + ConfigurationManager.Instance.ApplicationTitle + 
				". Some features are available only in the full edition.";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(237, 80);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			// 
			// Nag
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(328, 114);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Nag";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = ConfigurationManager.Instance.ApplicationTitle;
			this.ResumeLayout(false);
		}
	}
}
