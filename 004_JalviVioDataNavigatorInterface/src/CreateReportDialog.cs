/*
 * Collects Excel export choices (Query Table or Pivot Table, refreshable link or embedded data,
 * whether to launch the report wizard, destination workbook) and passes the query's SQL to
 * ExcelUtility to build the report. Before the dialog loads, the caller sets Form to the
 * DataNavigatorUserInterface that owns the query, plus SqlSource and, if needed, UserDefinedSql.
 * On load the dialog fills the workbook list, builds or takes the SQL, and counts its rows. At
 * 65,535 rows or more it disables Query Table export. _previousWorkBookName is shared by the list
 * refresh, the combo selection handler, opening a workbook and exporting, so the last chosen or
 * created workbook stays selected when the list is rebuilt.
 */
using System;
using System.Drawing;
using System.Data.OleDb;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;
using Infragistics.Win.UltraWinGrid;
using JalviVio.BIExcelTools;
using JalviVio.BEL;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface
{
	public class CreateReportDialog : System.Windows.Forms.Form
	{
		#region Constants

		/// <summary>
		/// Always inserted at index 0 of the destination combo. When it is selected at export time,
		/// a new workbook is created instead of writing into a running one.
		/// </summary>
		private const string ITEM_NEW_WORKBOOK = "<New Workbook>";
		#endregion

		#region Windows Designer Fields
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnCreateReport;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton chkPivotSelection;
		private System.Windows.Forms.RadioButton chkQueryTableSelection;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ComboBox cbDestinationWorkbook;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox chkRefreshable;
		private System.Windows.Forms.CheckBox chkLaunchReportWizard;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.Button btnOpenWorkbook;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Fields

		/// <summary>
		/// Chooses whether Load and export use _userDefinedSql as given, or validate the navigator
		/// form and build SQL from it.
		/// </summary>
		private SqlSource _sqlSource = SqlSource.Generated; // Default to user generated SQL
		private string _userDefinedSql = string.Empty;
		/// <summary>
		/// Cast to DataNavigatorUserInterface in Load and in the export handler, so it must be set
		/// to that type before the dialog loads.
		/// </summary>
		private System.Windows.Forms.Form _form = null;
		/// <summary>
		/// Name to reselect when the workbook list is rebuilt. An empty value, or a name no longer
		/// running, makes the list fall back to index 0.
		/// </summary>
		private string _previousWorkBookName = string.Empty;
		#endregion

		#region Constructors
		public CreateReportDialog()
		{
			InitializeComponent();
			//
			// Add Callback Handlers
			//
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.btnCreateReport.Click += new System.EventHandler(this.btnCreateReport_Click);
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			this.btnOpenWorkbook.Click += new System.EventHandler(this.btnOpenWorkbook_Click);
			this.cbDestinationWorkbook.SelectedIndexChanged += new System.EventHandler(this.cbDestinationWorkbook_SelectedIndexChanged);
			this.Load += new System.EventHandler(this.CreateReportDialog_Load);

            // With the user unable to tick this box, GetReportDataType returns EmbededData instead
            // of a data-source link.
            if (ConfigurationManager.Instance.Ltd == true)
            {
                chkRefreshable.Checked = false;
                chkRefreshable.Enabled = false;
            }
		}
		#endregion

		#region Class Initialization and Destruction
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Windows Designer Generated Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CreateReportDialog));
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnCreateReport = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkPivotSelection = new System.Windows.Forms.RadioButton();
			this.chkQueryTableSelection = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnOpenWorkbook = new System.Windows.Forms.Button();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cbDestinationWorkbook = new System.Windows.Forms.ComboBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.chkRefreshable = new System.Windows.Forms.CheckBox();
			this.chkLaunchReportWizard = new System.Windows.Forms.CheckBox();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.helpProvider1.SetHelpString(this.btnCancel, "Click here to cancel the export of your query\'s results to Excel.");
			this.btnCancel.Location = new System.Drawing.Point(202, 397);
			this.btnCancel.Name = "btnCancel";
			this.helpProvider1.SetShowHelp(this.btnCancel, true);
			this.btnCancel.Size = new System.Drawing.Size(153, 26);
			this.btnCancel.TabIndex = 12;
			this.btnCancel.Text = "&Cancel";
			// 
			// btnCreateReport
			// 
			this.helpProvider1.SetHelpString(this.btnCreateReport, "Click here to Export your query\'s results to Excel.");
			this.btnCreateReport.Location = new System.Drawing.Point(29, 397);
			this.btnCreateReport.Name = "btnCreateReport";
			this.helpProvider1.SetShowHelp(this.btnCreateReport, true);
			this.btnCreateReport.Size = new System.Drawing.Size(153, 26);
			this.btnCreateReport.TabIndex = 11;
			this.btnCreateReport.Text = "&Export Query Results";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkPivotSelection);
			this.groupBox1.Controls.Add(this.chkQueryTableSelection);
			this.groupBox1.Location = new System.Drawing.Point(19, 18);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(346, 111);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Excel Table Type";
			// 
			// chkPivotSelection
			// 
			this.helpProvider1.SetHelpString(this.chkPivotSelection, "Select this radio button to export your query\'s results to an Excel Pivot Table." +
				"");
			this.chkPivotSelection.Location = new System.Drawing.Point(14, 65);
			this.chkPivotSelection.Name = "chkPivotSelection";
			this.helpProvider1.SetShowHelp(this.chkPivotSelection, true);
			this.chkPivotSelection.Size = new System.Drawing.Size(288, 27);
			this.chkPivotSelection.TabIndex = 2;
			this.chkPivotSelection.Text = "Export Query Results to Excel Pivot Table";
			// 
			// chkQueryTableSelection
			// 
			this.chkQueryTableSelection.Checked = true;
			this.helpProvider1.SetHelpString(this.chkQueryTableSelection, "Select this radio button to export your query\'s results to an Excel Query Table.")
				;
			this.chkQueryTableSelection.Location = new System.Drawing.Point(14, 28);
			this.chkQueryTableSelection.Name = "chkQueryTableSelection";
			this.helpProvider1.SetShowHelp(this.chkQueryTableSelection, true);
			this.chkQueryTableSelection.Size = new System.Drawing.Size(288, 27);
			this.chkQueryTableSelection.TabIndex = 1;
			this.chkQueryTableSelection.TabStop = true;
			this.chkQueryTableSelection.Text = "Export Query Results to Excel Query Table";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnOpenWorkbook);
			this.groupBox2.Controls.Add(this.btnRefresh);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.cbDestinationWorkbook);
			this.groupBox2.Location = new System.Drawing.Point(19, 249);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(346, 129);
			this.groupBox2.TabIndex = 6;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Destination Excel Workbook";
			// 
			// btnOpenWorkbook
			// 
			this.helpProvider1.SetHelpString(this.btnOpenWorkbook, "Click this button to browse to and open an Excel workbook.");
			this.btnOpenWorkbook.Location = new System.Drawing.Point(182, 92);
			this.btnOpenWorkbook.Name = "btnOpenWorkbook";
			this.helpProvider1.SetShowHelp(this.btnOpenWorkbook, true);
			this.btnOpenWorkbook.Size = new System.Drawing.Size(125, 27);
			this.btnOpenWorkbook.TabIndex = 10;
			this.btnOpenWorkbook.Text = "&Open Workbook";
			// 
			// btnRefresh
			// 
			this.helpProvider1.SetHelpString(this.btnRefresh, "Click this button check for new running Excel Workbooks.");
			this.btnRefresh.Location = new System.Drawing.Point(38, 92);
			this.btnRefresh.Name = "btnRefresh";
			this.helpProvider1.SetShowHelp(this.btnRefresh, true);
			this.btnRefresh.Size = new System.Drawing.Size(125, 27);
			this.btnRefresh.TabIndex = 9;
			this.btnRefresh.Text = "&Refresh List";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(14, 28);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(317, 18);
			this.label1.TabIndex = 7;
			this.label1.Text = "Select the Excel Workbook to export Query to:";
			// 
			// cbDestinationWorkbook
			// 
			this.cbDestinationWorkbook.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider1.SetHelpString(this.cbDestinationWorkbook, "Select the destination Excel Workbook from this combo box.  If you wish to expor" +
				"t your query to an Excel Workbook that does not appear in this list, use the Ope" +
				"n Workbook button to browse to and open the desired workbook.");
			this.cbDestinationWorkbook.Location = new System.Drawing.Point(14, 55);
			this.cbDestinationWorkbook.Name = "cbDestinationWorkbook";
			this.helpProvider1.SetShowHelp(this.cbDestinationWorkbook, true);
			this.cbDestinationWorkbook.Size = new System.Drawing.Size(317, 24);
			this.cbDestinationWorkbook.TabIndex = 8;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.chkRefreshable);
			this.groupBox3.Controls.Add(this.chkLaunchReportWizard);
			this.groupBox3.Location = new System.Drawing.Point(19, 138);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(346, 102);
			this.groupBox3.TabIndex = 3;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Export Options";
			// 
			// chkRefreshable
			// 
			this.chkRefreshable.Checked = true;
			this.chkRefreshable.CheckState = System.Windows.Forms.CheckState.Checked;
			this.helpProvider1.SetHelpString(this.chkRefreshable, "Check this checkbox to create an Excel Table that can reload it\'s source data dire" +
				"ctly from in Excel.");
			this.chkRefreshable.Location = new System.Drawing.Point(14, 55);
			this.chkRefreshable.Name = "chkRefreshable";
			this.helpProvider1.SetShowHelp(this.chkRefreshable, true);
			this.chkRefreshable.Size = new System.Drawing.Size(298, 28);
			this.chkRefreshable.TabIndex = 5;
			this.chkRefreshable.Text = "Build Re&freshable Data Table";
			// 
			// chkLaunchReportWizard
			// 
			this.helpProvider1.SetHelpString(this.chkLaunchReportWizard, "Check this checkbox to have the Excel Add-In launch the Report Wizard after the q" +
				"uery has been exported.");
			this.chkLaunchReportWizard.Location = new System.Drawing.Point(14, 28);
			this.chkLaunchReportWizard.Name = "chkLaunchReportWizard";
			this.helpProvider1.SetShowHelp(this.chkLaunchReportWizard, true);
			this.chkLaunchReportWizard.Size = new System.Drawing.Size(269, 27);
			this.chkLaunchReportWizard.TabIndex = 4;
			this.chkLaunchReportWizard.Text = "Use Report Wizard to build worksheet";
			// 
			// CreateReportDialog
			// 
			this.AcceptButton = this.btnCreateReport;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 433);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnCreateReport);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateReportDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Export Query Results to Excel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Supporting Methods

		/// <summary>
		/// Pivot Table wins when its radio is checked. Query Table is returned otherwise, including
		/// when neither radio is checked.
		/// </summary>
		private ExcelUtility.ExcelTableType GetReportType()
		{
			ExcelUtility.ExcelTableType reportType = ExcelUtility.ExcelTableType.QueryTable;

			if(this.chkPivotSelection.Checked == true)
			{
				reportType = ExcelUtility.ExcelTableType.PivotTable;
			}
			else if(this.chkQueryTableSelection.Checked == true)
			{
				reportType = ExcelUtility.ExcelTableType.QueryTable;
			}
			return reportType;
		}

		/// <summary>
		/// A ticked Refreshable box keeps the DataSourceLink default, so Excel can reload from the
		/// source. Unticked gives EmbededData.
		/// </summary>
		private ExcelUtility.ExcelReportDataType GetReportDataType()
		{
			ExcelUtility.ExcelReportDataType dataType = ExcelUtility.ExcelReportDataType.DataSourceLink;

			if(this.chkRefreshable.Checked == false)
			{
				dataType = ExcelUtility.ExcelReportDataType.EmbededData;
			}

			return dataType;
		}

		/// <summary>
		/// Rebuilds the list as the new-workbook item followed by running workbook names in the
		/// order ExcelUtility returns them, then restores the previous choice if present. Setting
		/// SelectedIndex fires cbDestinationWorkbook_SelectedIndexChanged, which writes the
		/// selected text back to _previousWorkBookName. A fallback to index 0 therefore records
		/// ITEM_NEW_WORKBOOK. The finally block restores the cursor even if listing workbooks
		/// throws.
		/// </summary>
		private void PopulateDestinationWorkbookListBox()
		{
			try
			{
				// Update the Cursor to show wait cursor
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

				this.cbDestinationWorkbook.Items.Clear(); // Remove existing workbook names
				this.cbDestinationWorkbook.Items.Add(ITEM_NEW_WORKBOOK);// default first item used to create a new workbook
				ArrayList workbookNames = ExcelUtility.GetRunningWorkbookNames();
				foreach(string workbookName in workbookNames)
				{
					this.cbDestinationWorkbook.Items.Add(workbookName);
				}

				if(_previousWorkBookName.Length > 0 && this.cbDestinationWorkbook.Items.Contains(_previousWorkBookName))
				{
					this.cbDestinationWorkbook.SelectedIndex = this.cbDestinationWorkbook.Items.IndexOf(_previousWorkBookName);
				}
				else
				{
					this.cbDestinationWorkbook.SelectedIndex = 0;
				}
			}
			finally
			{
				// Update the Cursor to show normal cursor
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}
		#endregion

		#region Event Handling Methods
		/// <summary>
		/// Fills the workbook list first so a selection exists before any export. A validation
		/// failure or empty user SQL leaves sql empty, and the dialog then closes itself.
		/// </summary>
		private void CreateReportDialog_Load(object sender, System.EventArgs e)
		{
			int rowCount;
			string sql = string.Empty;
			DataNavigatorUserInterface dni = (DataNavigatorUserInterface)_form;

			PopulateDestinationWorkbookListBox();
			this.chkQueryTableSelection.Enabled = true;
			if(this._sqlSource == SqlSource.UserDefined)
			{
				sql = _userDefinedSql;
			}
			else
			{
				try 
				{
					ValidateReport.Validate(dni);
					// This SQL is only used to count rows, so a ValidateReportException is
					// swallowed and results in the empty-SQL close below.
					sql = dni.BuildSqlStatement(false, true, true);
				}
				catch(ValidateReportException)
				{
				}
			}

			if(sql.Length > 0)
			{
				// A count of -1 skips the limit check. Example: 70,000 rows with MaxNumberOfRows
				// at 0 disables Query Table and forces Pivot Table. With MaxNumberOfRows nonzero,
				// no check is made.
				rowCount = SqlUtility.CountRows(dni.DataSourceInfo.ConnectionString, sql);
				if(rowCount != -1 && rowCount >= 65535 && dni.UserPreferences.MaxNumberOfRows == 0)		
				{
					MessageBox.Show(this,
						"This query will result in a data table with more than 65,535 rows." + Environment.NewLine + "Since an Excel Query Table is limited to 65,535 rows, exporting to an Excel Query Table will be disabled.",
						"Export Message", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
					this.chkQueryTableSelection.Enabled = false;
					this.chkPivotSelection.Checked = true; // Set it to the safe option (Pivot Table)
				}
			}
			else
			{
				this.Close();
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
            this.Close();
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			PopulateDestinationWorkbookListBox();
		}

		/// <summary>
		/// Opens the chosen file in Excel and remembers its returned name so the rebuilt list
		/// selects it if it appears among the running workbooks. The owning form is then brought
		/// back to the foreground. ExcelException is swallowed, and the list stays as it was.
		/// </summary>
		private void btnOpenWorkbook_Click(object sender, System.EventArgs e)
		{
			DialogResult result;
			OpenFileDialog openFileDlg = new OpenFileDialog();
			openFileDlg.Filter = "Workbooks (*.xls)|*.xls|All Files (*.*)|*.*";
			openFileDlg.Title = "Open an Excel Workbook";
			result = openFileDlg.ShowDialog();

			if(result == DialogResult.OK)
			{
				if(openFileDlg.FileName.Length > 0)
				{
					Cursor = System.Windows.Forms.Cursors.WaitCursor;
					try
					{
						string fullWorkbookName = string.Empty;
						fullWorkbookName = ExcelUtility.OpenExcelWorkbook(openFileDlg.FileName);
						if(fullWorkbookName.Length > 0)
						{
							this._previousWorkBookName = fullWorkbookName;
						}

						PopulateDestinationWorkbookListBox();

						//Show the Form
						Win32ApiHelper.SetForegroundWindow(this._form.Handle);
					}
					catch(ExcelException)
					{
					}
					finally
					{
						Cursor = System.Windows.Forms.Cursors.Default;
					}
				}
			}
		}

		/// <summary>
		/// Validation and SQL building happen before the dialog closes, so a
		/// ValidateReportException leaves the dialog open for correction.
		/// </summary>
		private void btnCreateReport_Click(object sender, System.EventArgs e)
		{
			// Check and Supress exceptions to keep running
			try
			{
				// Update the Cursor to show wait cursor
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				DataNavigatorUserInterface dni = (DataNavigatorUserInterface)_form;
				string sql = string.Empty;
				string excelConnectionString = string.Empty;
				string queryFilename = string.Empty;
				string destinationWorkbookName;
				string queryParams = string.Empty;
				ExcelUtility.ExcelTableType reportType;
				ExcelUtility.ExcelReportDataType reportDataType;
				bool excelHasFocus = false;

				// Check to see if the report can be created.
				bool useRuntimeParams = false;
				try 
				{					
					// Initialize the parameters
					reportType = GetReportType();
					if(this._sqlSource == SqlSource.UserDefined)
					{
						sql = _userDefinedSql;
					}
					else
					{
						ValidateReport.Validate(dni);
						// For a Query Table with parameter rows, the values are flattened into
						// queryParams and SQL is built without runtime parameters. A Pivot Table,
						// or a query with no parameter rows, asks for runtime parameters instead.
						// User-defined SQL skips all of this and leaves queryParams empty.
						if(reportType == ExcelUtility.ExcelTableType.QueryTable)
						{
							// Get Parameters from the Query
							QueryTableParameters parm = new QueryTableParameters();
							if(dni.ReportDataSet.ParameterDataTable.Rows.Count > 0)
							{
								parm.Set(dni.ReportDataSet.ParameterDataTable);
								useRuntimeParams = false;
								queryParams = parm.FlattenToString();
							}
							else
							{
								useRuntimeParams = true;
							}
						}
						else
						{
							useRuntimeParams = true;
						}
						sql = dni.BuildSqlStatement(false, true, useRuntimeParams);
					}

					// Create the report
					if(sql.Length > 0)
					{
						// All the information has been gathered.  Excel calls may require the focus on the Excel application
						// so fire off the call and close the dialog
						try
						{
							// Process the information
							// Also close the Dialog and leave all of the other GUI stuff to Excel
							this.Close();
							reportDataType = GetReportDataType();
							excelConnectionString = ExcelConnectionStringFactory.GetConnectionString(dni.DataSourceInfo.Provider, dni.DataSourceInfo.ConnectionString);
							queryFilename = dni.QueryFileName;
							// SelectedIndex is valid here because
							// PopulateDestinationWorkbookListBox always sets a selection, at least
							// index 0.
							destinationWorkbookName = this.cbDestinationWorkbook.Items[this.cbDestinationWorkbook.SelectedIndex].ToString();
							// The report wizard choice is passed to ExcelUtility as the flag for
							// whether Excel keeps focus.
							excelHasFocus = this.chkLaunchReportWizard.Checked; 

							// Do the Excel operations
							if(destinationWorkbookName == ITEM_NEW_WORKBOOK) 
							{
								// The new workbook's returned name replaces the sentinel so it can
								// be reselected next time. An empty return leaves
								// _previousWorkBookName unchanged.
								destinationWorkbookName = ExcelUtility.ExportQueryToNewWorkbook(excelConnectionString, sql, queryFilename, reportType, reportDataType, excelHasFocus, queryParams);
							}
							else
							{
								ExcelUtility.ExportQueryToRunningWorkbook(destinationWorkbookName, excelConnectionString, sql, queryFilename, reportType, reportDataType, excelHasFocus, queryParams);
							}
							if(destinationWorkbookName.Length > 0)
							{
								this._previousWorkBookName = destinationWorkbookName;
							}
						}
						catch(ExcelException ex)
						{
							// The catches are ordered from specific to general: ExcelException
							// first, then COM failures, then reflection-wrapped errors, then
							// anything else. Each is reported in a message box, and the export
							// stops.
							MessageBox.Show(this, "Error exporting the query results to Excel." + Environment.NewLine + ex.Message, "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						catch(System.Runtime.InteropServices.COMException)
						{
							MessageBox.Show(this, "Error occured while exporting the query results to Excel.", "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						catch(System.Reflection.TargetInvocationException tex)
						{
							// Errors from late-bound Excel calls arrive wrapped in
							// TargetInvocationException, so this message adds the hint about
							// overlapping tables.
							MessageBox.Show(this, "Error occured while exporting the query results to Excel." + Environment.NewLine + "Make sure that the selected cell is not a part of another table." + Environment.NewLine + tex.Message, "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						catch(System.Exception ex)
						{
							MessageBox.Show(this, "Error occured while exporting the query results to Excel." + Environment.NewLine + ex.Message, "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
				catch(ValidateReportException vrex)
				{
					// Shows the validation message. The dialog was not closed because Close runs
					// only after validation passes.
					ValidateReport.DisplayReportError(vrex.Message);
				}
			}
			catch(ApplicationException)
			{
				// Report was not created because the user cancelled any of the error dialogs
			}
			finally 
			{
				// Update the Cursor to show normal cursor
				Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// Fires on user selection and during PopulateDestinationWorkbookListBox, keeping
		/// _previousWorkBookName in step with the combo.
		/// </summary>
		private void cbDestinationWorkbook_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this._previousWorkBookName = this.cbDestinationWorkbook.Items[this.cbDestinationWorkbook.SelectedIndex].ToString();
		}
		#endregion

		#region Public Methods and Properties

		/// <summary>
		/// UserDefined bypasses ValidateReport and the Query Table parameter handling in both Load
		/// and export.
		/// </summary>
		public SqlSource SqlSource
		{
			get
			{
				return _sqlSource;
			}
			set
			{
				_sqlSource = value;
			}
		}

		/// <summary>
		/// Used only when SqlSource is UserDefined. An empty value makes the dialog close during
		/// Load.
		/// </summary>
		public string UserDefinedSql
		{
			get
			{
				return _userDefinedSql;
			}
			set
			{
				_userDefinedSql = value;
			}
		}

		/// <summary>
		/// Also provides the window handle brought to the foreground after a workbook is opened.
		/// </summary>
		public System.Windows.Forms.Form Form
		{
			get
			{
				return this._form;
			}
			set
			{
				this._form = value;
			}
		}
		#endregion
	}
}
