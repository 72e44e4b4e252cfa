/*
 * A modal SQL editor. OK and Cancel carry DialogResult values, so ShowDialog returns OK or Cancel
 * and closes the form without any handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalviVio.BIExcelTools.Forms
{
	/// <summary>
	/// Lets the user edit the SQL statement of an Excel query or pivot table. OK hands the edited
	/// text back through SQLCommand; Cancel leaves the table as it is.
	/// </summary>
	public class CreateExcelReportUsingQuery : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtSql;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;

		public CreateExcelReportUsingQuery()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.txtSql = new System.Windows.Forms.TextBox();
			this.bOK = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtSql
			// 
			this.txtSql.AcceptsReturn = true;
			this.txtSql.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtSql.Location = new System.Drawing.Point(8, 8);
			this.txtSql.Multiline = true;
			this.txtSql.Name = "txtSql";
			this.txtSql.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtSql.Size = new System.Drawing.Size(464, 280);
			this.txtSql.TabIndex = 0;
			this.txtSql.WordWrap = false;
			// 
			// bOK
			// 
			this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOK.Location = new System.Drawing.Point(304, 298);
			this.bOK.Name = "bOK";
			this.bOK.Size = new System.Drawing.Size(80, 26);
			this.bOK.TabIndex = 1;
			this.bOK.Text = "&OK";
			// 
			// bCancel
			// 
			this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(392, 298);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(80, 26);
			this.bCancel.TabIndex = 2;
			this.bCancel.Text = "&Cancel";
			// 
			// CreateExcelReportUsingQuery
			// 
			this.AcceptButton = this.bOK;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(480, 332);
			this.Controls.Add(this.txtSql);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bCancel);
			this.MinimizeBox = false;
			this.Name = "CreateExcelReportUsingQuery";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Edit SQL Statement";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The SQL statement shown for editing.
		/// </summary>
		public string SQLCommand
		{
			// Reads the text box directly, so the caller gets the edited text after ShowDialog
			// returns and before the form is disposed.
			get { return txtSql.Text; }
			set { txtSql.Text = value; }
		}
	}
}
