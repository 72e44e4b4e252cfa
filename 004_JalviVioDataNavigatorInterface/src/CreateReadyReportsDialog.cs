/*
 * A dialog that lets the user choose where to export the owning navigator form's query: a new
 * workbook made from the ReadyReports template, or one of the workbooks already running in Excel.
 * The destination combo box is rebuilt from the running workbooks when the dialog loads, on every
 * drop-down and after Browse opens a file. _previousWorkBookName carries the last chosen or opened
 * name across these rebuilds, so the selection survives them. The Form property must be set to a
 * DataNavigatorUserInterface before Browse or export is used, because both handlers rely on it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using JalviVio.BIExcelTools;
using JalviVio.BEL;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface
{
	/// <summary>
	/// Summary description for CreateReadyReportsDialog.
	/// </summary>
	public class CreateReadyReportsDialog : System.Windows.Forms.Form
	{
        private const string ITEM_NEW_WORKBOOK="<New Workbook>";
        /// <summary>
        /// Sentinel kept at index 0 of the combo box; choosing it makes export open a fresh copy of
        /// ReadyReports.xlt instead of using a running workbook.
        /// </summary>
        private const string ITEM_NEW_READYREPORTS="<ReadyReports>";
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button btnOpenWorkbook;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbDestinationWorkbook;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnExportSettings;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// Owning form; export casts it to DataNavigatorUserInterface and Browse uses its handle,
        /// so it must be set before either runs.
        /// </summary>
        private Form _form = null;
        /// <summary>
        /// Name to reselect after the list is rebuilt; empty means fall back to the sentinel at
        /// index 0.
        /// </summary>
        private string _previousWorkBookName=string.Empty;
		public CreateReadyReportsDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The combo box DropDown event is wired in InitializeComponent; the remaining handlers
			// are wired here.
			btnCancel.Click+=new EventHandler(btnCancel_Click);
            btnExportSettings.Click +=new EventHandler(btnExportSettings_Click);
            btnOpenWorkbook.Click += new EventHandler(btnOpenWorkbook_Click);
            cbDestinationWorkbook.SelectedIndexChanged+=new EventHandler(cbDestinationWorkbook_SelectedIndexChanged);
            Load += new EventHandler(CreateReportDialog_Load);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnOpenWorkbook = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cbDestinationWorkbook = new System.Windows.Forms.ComboBox();
			this.btnExportSettings = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnOpenWorkbook);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.cbDestinationWorkbook);
			this.groupBox2.Location = new System.Drawing.Point(8, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(304, 88);
			this.groupBox2.TabIndex = 7;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Destination ReadyReports Workbook";
			// 
			// btnOpenWorkbook
			// 
			this.btnOpenWorkbook.Location = new System.Drawing.Point(248, 48);
			this.btnOpenWorkbook.Name = "btnOpenWorkbook";
			this.btnOpenWorkbook.Size = new System.Drawing.Size(51, 21);
			this.btnOpenWorkbook.TabIndex = 10;
			this.btnOpenWorkbook.Text = "&Browse";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(290, 16);
			this.label1.TabIndex = 7;
			this.label1.Text = "Select existing ReadyReports (Optional)";
			// 
			// cbDestinationWorkbook
			// 
			this.cbDestinationWorkbook.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDestinationWorkbook.Location = new System.Drawing.Point(8, 48);
			this.cbDestinationWorkbook.Name = "cbDestinationWorkbook";
			this.cbDestinationWorkbook.Size = new System.Drawing.Size(232, 21);
			this.cbDestinationWorkbook.TabIndex = 8;
			this.cbDestinationWorkbook.DropDown += new System.EventHandler(this.cbDestinationWorkbook_DropDown);
			// 
			// btnExportSettings
			// 
			this.btnExportSettings.Location = new System.Drawing.Point(32, 112);
			this.btnExportSettings.Name = "btnExportSettings";
			this.btnExportSettings.Size = new System.Drawing.Size(104, 32);
			this.btnExportSettings.TabIndex = 13;
			this.btnExportSettings.Text = "Create &ReadyReports";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(184, 112);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(104, 32);
			this.btnCancel.TabIndex = 14;
			this.btnCancel.Text = "&Cancel";
			// 
			// CreateReadyReportsDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 158);
			this.Controls.Add(this.btnExportSettings);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.groupBox2);
			this.Name = "CreateReadyReportsDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text="Export Settings To ReadyReports";
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region Private Methods
        /// <summary>
        /// Rebuilds the items as the sentinel followed by the running workbook names, then
        /// reselects the remembered name if it is still open. For example, with Book1 and Book2
        /// running and Book2 remembered, the items are &lt;ReadyReports&gt;, Book1, Book2 and index
        /// 2 is selected; once Book2 is closed, index 0 is selected instead.
        /// </summary>
        private void PopulateDestinationWorkbookListBox()
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                cbDestinationWorkbook.Items.Clear();
                cbDestinationWorkbook.Items.Add(ITEM_NEW_READYREPORTS);
                ArrayList runningWorkbooks = ExcelUtility.GetRunningWorkbookNames();
                foreach (string workBook in runningWorkbooks)
                {
                    cbDestinationWorkbook.Items.Add(workBook);
                }
                // Setting SelectedIndex raises SelectedIndexChanged, which overwrites
                // _previousWorkBookName with the selected item, even when that item is the
                // sentinel.
                if (_previousWorkBookName.Length != 0 && cbDestinationWorkbook.Items.Contains(_previousWorkBookName))
                {
                    cbDestinationWorkbook.SelectedIndex = cbDestinationWorkbook.Items.IndexOf(_previousWorkBookName);
                }
                else
                {
                    cbDestinationWorkbook.SelectedIndex = 0;
                }
            }
            finally
            {
                // Restores the cursor even if reading the running workbooks throws.
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion
        #region Event Handlers
        private void CreateReportDialog_Load(object sender,EventArgs e)
        {
            PopulateDestinationWorkbookListBox();
        }
		private void btnCancel_Click(object sender,EventArgs e)
		{	
			Close();
		}
        /// <summary>
        /// Opens a chosen file in Excel, remembers the returned workbook name and rebuilds the list
        /// so that name becomes the selection.
        /// </summary>
        private void btnOpenWorkbook_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.DialogResult result;
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Template files are the default filter, with all files as the fallback.
            openFileDialog.Filter = "Workbooks (*.xlt)|*.xlt|All Files (*.*)|*.*";
            openFileDialog.Title = "Open an existing ReadyReports";
            result = openFileDialog.ShowDialog();

            if (result == DialogResult.OK && openFileDialog.FileName.Length != 0)
            {
                Cursor = System.Windows.Forms.Cursors.WaitCursor;
                try
                {
                    string workbookName = ExcelUtility.OpenExcelWorkbook(openFileDialog.FileName);
                    // An empty returned name leaves the previous choice in place.
                    if (workbookName.Length != 0)
                    {
                        _previousWorkBookName = workbookName;
                    }

                    PopulateDestinationWorkbookListBox();
                    // Brings the owning form back to the front after Excel opens; this fails if
                    // _form was never set.
                    Win32ApiHelper.SetForegroundWindow(_form.Handle);
                }
                catch (ExcelException)
                {
                }
                finally
                {
                    Cursor = System.Windows.Forms.Cursors.Default;
                }
            }
        }
        /// <summary>
        /// Gathers the query text, connection string and FROM and WHERE clauses from the owning
        /// form, closes the dialog and exports to the chosen workbook. Only ExcelException is
        /// caught, so other errors, such as a failed file read, propagate to the caller.
        /// </summary>
        private void btnExportSettings_Click(object sender, System.EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            string sqlFilePath = string.Empty;
            BIExcelTools.ExcelUtility.ExcelReportDataType outputMode;
            string workbookName = string.Empty;

            try
            {
                string queryFileName = string.Empty;
                string excelConnectionString = string.Empty;
                string sqlFormClause = string.Empty;
                string sqlWhereClause = string.Empty;

                // A null _form makes the Dirty check throw, and a form of another type makes the
                // cast throw.
                DataNavigatorUserInterface form = (DataNavigatorUserInterface)_form;
                if (form.Dirty)
                {
                    // Unsaved changes are saved first, and the saved DSF XML becomes the query
                    // text; if the form is clean and has no query file, the query text stays
                    // empty.
                    Commands.SaveReportCommand saveReport = new Commands.SaveReportCommand(form);
                    saveReport.Execute();
                    sqlFilePath = saveReport.DsfXmlString;
                }
                // Make sure the query file name has been saved...
                queryFileName = form.QueryFileName;
                // An unchanged query is the text of its saved file.
                if (sqlFilePath.Length == 0 && queryFileName.Length != 0)
                    sqlFilePath = System.IO.File.ReadAllText(queryFileName);

                // Set output data options
                outputMode = ExcelUtility.ExcelReportDataType.EmbededData;

                // Get the destination workbook name...
                workbookName = cbDestinationWorkbook.Items[cbDestinationWorkbook.SelectedIndex].ToString();

                // Get the excel connection string...
                excelConnectionString = ExcelConnectionStringFactory.GetConnectionString(form.DataSourceInfo.Provider, form.DataSourceInfo.ConnectionString);

                // Build query strings...
                sqlFormClause = form.BuildFormClause();
                sqlWhereClause = form.BuildWhereClause();

                // The sentinel opens the template from the application's startup folder, and the
                // name Excel returns becomes the export target.
                if (workbookName == ITEM_NEW_READYREPORTS) // <ReadyReports>
                {
                    // Both branches close the dialog before exporting, so an export error is shown
                    // after the dialog has gone.
                    this.Close();

                    // Create a new ready report...
                    workbookName = ExcelUtility.OpenExcelWorkbook(Application.StartupPath + @"\ReadyReports.xlt");
                    ExcelUtility.ExportQueryToReadyReports(
                        excelConnectionString,
                        workbookName,
                        sqlFilePath,
                        queryFileName,
                        outputMode,
                        sqlFormClause,
                        sqlWhereClause);
                }
                else
                {
                    this.Close();

                    // Look for an existing WorkBook...
                    ExcelUtility.ExportQueryToReadyReports(
                        excelConnectionString,
                        workbookName,
                        sqlFilePath,
                        queryFileName,
                        outputMode,
                        sqlFormClause,
                        sqlWhereClause);
                }
                // Remember the previous workbook name...
                if (workbookName.Length != 0)
                {
                    // Kept for a later rebuild of the list in this dialog instance.
                    _previousWorkBookName = workbookName;
                }
            }
            catch (ExcelException ex)
            {
                // Export and template-open failures are reported here rather than rethrown.
                MessageBox.Show(ex.Message, "Open ReadyReports Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        private void cbDestinationWorkbook_SelectedIndexChanged(object sender,EventArgs e)
        {
            // Also fires when PopulateDestinationWorkbookListBox sets the index, so every
            // selection made in code is remembered too.
            _previousWorkBookName = cbDestinationWorkbook.Items[cbDestinationWorkbook.SelectedIndex].ToString();
        }
        private void cbDestinationWorkbook_DropDown(object sender, EventArgs e)
        {
            // Refreshes on each drop-down so workbooks opened or closed in Excel since the last
            // rebuild appear or disappear.
            PopulateDestinationWorkbookListBox();
        }
		#endregion
		#region Private Properties
		#endregion
		#region Public Properties
        /// <summary>
        /// Set by the caller before showing the dialog; it is read by both the Browse and export
        /// handlers.
        /// </summary>
        public Form Form
        {
            get { return _form; }
            set { _form = value; }
        }
		#endregion
	}
}
