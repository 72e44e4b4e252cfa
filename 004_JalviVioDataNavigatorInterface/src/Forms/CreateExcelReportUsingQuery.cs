/*
 * Collects free-text SQL for the main form's current datasource and hands it to the report dialog
 * held in CreateReportCommand, switched to user-defined SQL mode. The dialog reads the main form,
 * the mode and the trimmed SQL from properties set just before it is shown modally over this form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JalviVio.DataNavigatorInterface.Commands;

namespace JalviVio.DataNavigatorInterface.Forms
{
	/// <summary>
	/// Lets the user type SQL for the selected datasource and export its results to Excel through
	/// the shared report dialog in user-defined-SQL mode.
	/// </summary>
	public class CreateExcelReportUsingQuery : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblDataSource;
		private System.Windows.Forms.TextBox txtSQL;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.Button btnClose;
		private DataNavigatorUserInterface _mainForm = null;

		public CreateExcelReportUsingQuery(DataNavigatorUserInterface mainForm)
		{
			_mainForm = mainForm;
			InitializeComponent();
			// The name is read once here, so the label does not follow a later change of
			// datasource in the main form.
			this.lblDataSource.Text = "Enter the SQL to run against DataSource '" + _mainForm.DataSourceInfo.Name + "':";
		}

		private void InitializeComponent()
		{
			this.lblDataSource = new Label();
			this.txtSQL = new TextBox();
			this.btnExport = new Button();
			this.btnClose = new Button();
			this.SuspendLayout();
			// 
			// lblDataSource
			// 
			this.lblDataSource.Location = new Point(8, 8);
			this.lblDataSource.Name = "lblDataSource";
			this.lblDataSource.Size = new Size(496, 18);
			// 
			// txtSQL
			// 
			this.txtSQL.AcceptsReturn = true;
			this.txtSQL.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.txtSQL.Location = new Point(8, 30);
			this.txtSQL.Multiline = true;
			this.txtSQL.Name = "txtSQL";
			this.txtSQL.ScrollBars = ScrollBars.Both;
			this.txtSQL.Size = new Size(496, 195);
			this.txtSQL.TabIndex = 0;
			// 
			// btnExport
			// 
			this.btnExport.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnExport.Location = new Point(257, 233);
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new Size(120, 24);
			this.btnExport.TabIndex = 1;
			this.btnExport.Text = "&Export to Excel...";
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnClose.DialogResult = DialogResult.Cancel;
			this.btnClose.Location = new Point(384, 233);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(120, 24);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "&Close";
			// 
			// CreateExcelReportUsingQuery
			// 
			this.CancelButton = this.btnClose;
			this.ClientSize = new Size(512, 262);
			this.Controls.Add(this.lblDataSource);
			this.Controls.Add(this.txtSQL);
			this.Controls.Add(this.btnExport);
			this.Controls.Add(this.btnClose);
			this.MinimizeBox = false;
			this.MinimumSize = new Size(520, 296);
			this.Name = "CreateExcelReportUsingQuery";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Create Excel Report Using SQL";
			this.ResumeLayout(false);
		}

		private void btnExport_Click(object sender, EventArgs e)
		{
			// The shared report dialog closes itself on load when the SQL is empty; the next
			// generated-SQL report resets both properties.
			CreateReportDialog createReportDialog = CreateReportCommand.theCreateReportDialog;
			createReportDialog.Form = _mainForm;
			createReportDialog.SqlSource = SqlSource.UserDefined;
			// Trimming turns whitespace-only input into empty SQL, which the dialog treats as no
			// SQL.
			createReportDialog.UserDefinedSql = this.txtSQL.Text.Trim();
			createReportDialog.ShowDialog(this);
		}
	}
}
