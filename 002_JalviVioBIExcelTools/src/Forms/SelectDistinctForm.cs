/*
 * Lets the user pick a query file, lists the columns that query returns in a grid, and builds an
 * Excel query table or pivot table that keeps only rows with unique values in the checked column.
 * Browsing loads a QueryFile and refills the shared _dataTable, which is bound to the grid and
 * holds one row per visible selection column. The grid's cell handler keeps at most one column
 * checked. Create Table checks the input and runs the query's SQL into a DataTable. It then copies
 * the rows into a clone guarded by unique constraints so duplicates are dropped, writes the result
 * to a temporary XML recordset file and hands that file to an Excel command. The Application
 * property must be set before Create Table is clicked.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Globalization;
using JalviVio.BEL;
using JalviVio.BIExcelTools.Commands;
using JalviVio.BIExcelTools.Messages;
using JalviVio.ReportEngine;
using Infragistics.Win.UltraWinGrid;
using Microsoft.Office.Interop.Excel;
using ADODB;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace JalviVio.BIExcelTools.Forms
{
	/// <summary>
	/// A dialog whose state lives in _queryFile, _dataTable and _queryFilePath. The browse handler
	/// fills these fields and the create handler reads them.
	/// </summary>
	public class SelectDistinctForm : System.Windows.Forms.Form
	{
		#region Enumerations
		#region XML Comments
		/// <summary>
		/// SelectDistinctColumn enumeration for columns in the grid
		/// </summary>
		#endregion
		private enum SelectDistinctColumn : int
		{
			/// <summary>
			/// The ordinal 0 is used as this column's index in both the data table and the grid
			/// band, and the Description becomes the column's name and header.
			/// </summary>
			[System.ComponentModel.Description("Column Name")]ColumnName, 
			/// <summary>
			/// The ordinal 1 is the index of the checkbox column; ugColumns_CellChange tests for
			/// index 1 directly, so this must stay second.
			/// </summary>
			[System.ComponentModel.Description("Distinct Value")]Distinct
		}
		#endregion

		#region Class Variables
		#region Windows Designer Variables
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox txtLeftQueryFile;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.GroupBox groupBox1;
		private Infragistics.Win.UltraWinGrid.UltraGrid ugColumns;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.RadioButton chkPivotTableSelection;
		private System.Windows.Forms.RadioButton chkQueryTableSelection;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button bCreateTable;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// Excel instance used for the wait cursor and passed to the table commands. It stays null
		/// until a caller sets the Application property.
		/// </summary>
		private Microsoft.Office.Interop.Excel.Application _application = null;
		private ComReferenceHelper _comReferenceHelper = new ComReferenceHelper();
		/// <summary>
		/// Built once in CreateDataTable on Load and bound to ugColumns, so the grid and the create
		/// logic always read the same rows.
		/// </summary>
		private System.Data.DataTable _dataTable = null;
		/// <summary>
		/// Stays empty until a query file loads without error, and SetToolTips only adds a tooltip
		/// when it is non-empty.
		/// </summary>
		private string _queryFilePath = String.Empty;
		private OpenFileDialog _openFileDialog = new OpenFileDialog();
		private QueryFile _queryFile = null;
		#endregion

		#region Constructors
		/// <summary>
		/// The designer wires bCreateTable's click, and the remaining handlers are attached here
		/// after the controls exist. Load runs before any button can be clicked, so _dataTable
		/// already exists when btnBrowse_Click clears its rows.
		/// </summary>
		public SelectDistinctForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Load += new EventHandler(this.SelectDistinctForm_Load);
			this.Closed += new EventHandler(this.SelectDistinctForm_Closed);
			this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
			this.ugColumns.InitializeLayout += new InitializeLayoutEventHandler(this.ugColumns_InitializeLayout);
			this.ugColumns.CellChange +=new CellEventHandler(this.ugColumns_CellChange);
		}
		#endregion

		#region Methods
		#region Standard methods
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only on an explicit Dispose are the designer components, such as the tooltip and
			// image list, released; the finalizer path skips managed objects.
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectDistinctForm));
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.txtLeftQueryFile = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.ugColumns = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.chkPivotTableSelection = new System.Windows.Forms.RadioButton();
			this.chkQueryTableSelection = new System.Windows.Forms.RadioButton();
			this.bCreateTable = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ugColumns)).BeginInit();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnBrowse);
			this.groupBox2.Controls.Add(this.txtLeftQueryFile);
			this.groupBox2.Location = new System.Drawing.Point(19, 92);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(442, 65);
			this.groupBox2.TabIndex = 68;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Source Query File";
			// 
			// btnBrowse
			// 
			this.helpProvider.SetHelpString(this.btnBrowse, "Click here to browse for and select the Query File to be used as the data source." +
				"");
			this.btnBrowse.ImageIndex = 0;
			this.btnBrowse.ImageList = this.imageList;
			this.btnBrowse.Location = new System.Drawing.Point(403, 27);
			this.btnBrowse.Name = "btnBrowse";
			this.helpProvider.SetShowHelp(this.btnBrowse, true);
			this.btnBrowse.Size = new System.Drawing.Size(29, 26);
			this.btnBrowse.TabIndex = 1;
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.White;
			// 
			// txtLeftQueryFile
			// 
			this.helpProvider.SetHelpString(this.txtLeftQueryFile, "Displays the name of the Query File to be used as the data source.");
			this.txtLeftQueryFile.Location = new System.Drawing.Point(10, 28);
			this.txtLeftQueryFile.Name = "txtLeftQueryFile";
			this.txtLeftQueryFile.ReadOnly = true;
			this.helpProvider.SetShowHelp(this.txtLeftQueryFile, true);
			this.txtLeftQueryFile.Size = new System.Drawing.Size(384, 22);
			this.txtLeftQueryFile.TabIndex = 0;
			this.txtLeftQueryFile.TabStop = false;
			this.txtLeftQueryFile.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(19, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(451, 65);
			this.label1.TabIndex = 67;
			this.label1.Text = "Select Distinct allows you to build an Excel table that has unique values for the " +
				"specified Column.";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.ugColumns);
			this.groupBox1.Location = new System.Drawing.Point(19, 166);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(442, 268);
			this.groupBox1.TabIndex = 69;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Distinct Column";
			// 
			// ugColumns
			// 
			this.ugColumns.AllowDrop = true;
			this.ugColumns.Anchor = System.Windows.Forms.AnchorStyles.Right;
			appearance1.BackColor = System.Drawing.Color.White;
			this.ugColumns.DisplayLayout.Appearance = appearance1;
			this.ugColumns.DisplayLayout.AutoFitColumns = true;
			this.ugColumns.DisplayLayout.MaxRowScrollRegions = 1;
			this.ugColumns.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
			this.ugColumns.DisplayLayout.Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.None;
			appearance2.BackColor = System.Drawing.Color.Silver;
			this.ugColumns.DisplayLayout.Override.RowAlternateAppearance = appearance2;
			this.ugColumns.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.SingleAutoDrag;
			this.ugColumns.Enabled = false;
			this.ugColumns.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.helpProvider.SetHelpString(this.ugColumns, "Select the column that should be contrained to unique values in this grid.  Only " +
				"one column at a time can be selected.");
			this.ugColumns.Location = new System.Drawing.Point(19, 23);
			this.ugColumns.Name = "ugColumns";
			this.helpProvider.SetShowHelp(this.ugColumns, true);
			this.ugColumns.Size = new System.Drawing.Size(403, 231);
			this.ugColumns.TabIndex = 2;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.chkPivotTableSelection);
			this.groupBox4.Controls.Add(this.chkQueryTableSelection);
			this.groupBox4.Location = new System.Drawing.Point(19, 443);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(442, 92);
			this.groupBox4.TabIndex = 81;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Excel Table Type";
			// 
			// chkPivotTableSelection
			// 
			this.helpProvider.SetHelpString(this.chkPivotTableSelection, "Select this radio button to export the results to a Pivot Table.");
			this.chkPivotTableSelection.Location = new System.Drawing.Point(19, 55);
			this.chkPivotTableSelection.Name = "chkPivotTableSelection";
			this.helpProvider.SetShowHelp(this.chkPivotTableSelection, true);
			this.chkPivotTableSelection.Size = new System.Drawing.Size(250, 28);
			this.chkPivotTableSelection.TabIndex = 3;
			this.chkPivotTableSelection.Text = "Export results to Excel &Pivot Table";
			// 
			// chkQueryTableSelection
			// 
			this.chkQueryTableSelection.Checked = true;
			this.helpProvider.SetHelpString(this.chkQueryTableSelection, "Select this radio button to export the results to a Query Table.");
			this.chkQueryTableSelection.Location = new System.Drawing.Point(19, 25);
			this.chkQueryTableSelection.Name = "chkQueryTableSelection";
			this.helpProvider.SetShowHelp(this.chkQueryTableSelection, true);
			this.chkQueryTableSelection.Size = new System.Drawing.Size(250, 28);
			this.chkQueryTableSelection.TabIndex = 3;
			this.chkQueryTableSelection.TabStop = true;
			this.chkQueryTableSelection.Text = "Export results to Excel &Query Table";
			// 
			// bCreateTable
			// 
			this.bCreateTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bCreateTable.Location = new System.Drawing.Point(221, 547);
			this.bCreateTable.Name = "bCreateTable";
			this.bCreateTable.Size = new System.Drawing.Size(115, 26);
			this.bCreateTable.TabIndex = 4;
			this.bCreateTable.Text = "&Create Table";
			this.bCreateTable.Click += new System.EventHandler(this.bCreateTable_Click);
			// 
			// bCancel
			// 
			this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(355, 547);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(90, 26);
			this.bCancel.TabIndex = 5;
			this.bCancel.Text = "&Cancel";
			// 
			// SelectDistinctForm
			// 
			this.AcceptButton = this.bCreateTable;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(478, 590);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bCreateTable);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectDistinctForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Distinct";
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ugColumns)).EndInit();
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Business Methods
		#region XML Comments
		/// <summary>
		/// Methods displays an error message box.
		/// </summary>
		/// <param name="message"></param>
		#endregion
		private void DisplayError(string message)
		{
			// Owned by this form, so the message box is modal over the dialog and not over Excel.
			MessageBox.Show(this, message, "Select Distinct Error",
				MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
		}

		#region XML Comments
		/// <summary>
		/// Creates the data table in the function
		/// </summary>
		#endregion
		private void CreateDataTable()
		{
			DataColumn dataColumn = null;

			// The null guard makes the method idempotent, so the schema and grid binding are set
			// up once and later loads only replace rows.
			if (_dataTable == null)
			{
				_dataTable = new System.Data.DataTable("Select Distinct");
				_dataTable.Locale = CultureInfo.InvariantCulture;

				// The column is created under the enum member name and then renamed to its
				// description, so "Column Name" is both the real name and the header.
				dataColumn = new DataColumn(SelectDistinctForm.SelectDistinctColumn.ColumnName.ToString());
				dataColumn.DataType = System.Type.GetType("System.String");
				dataColumn.ColumnName = EnumUtility.GetDescription(SelectDistinctForm.SelectDistinctColumn.ColumnName);
				dataColumn.Caption = EnumUtility.GetDescription(SelectDistinctForm.SelectDistinctColumn.ColumnName);
				dataColumn.ReadOnly=true;
				_dataTable.Columns.Add(dataColumn);

				dataColumn = new DataColumn(SelectDistinctForm.SelectDistinctColumn.Distinct.ToString());
				// A Boolean column lets the grid show it as a checkbox, which
				// ugColumns_InitializeLayout sets; it is the only editable column.
				dataColumn.DataType = typeof(System.Boolean);
				dataColumn.ColumnName = EnumUtility.GetDescription(SelectDistinctForm.SelectDistinctColumn.Distinct);
				dataColumn.Caption = EnumUtility.GetDescription(SelectDistinctForm.SelectDistinctColumn.Distinct);
				dataColumn.ReadOnly=false;
				// Rows added by btnBrowse_Click set this to false explicitly, so columns start
				// unchecked despite this default.
				dataColumn.DefaultValue = true;
				_dataTable.Columns.Add(dataColumn);

				//
				//	Bind the data table to the data grid
				//
				ugColumns.DataSource = _dataTable;
			}
		}

		#region XML Comments
		/// <summary>
		/// Method sets the tooltips for the textfields.
		/// </summary>
		#endregion
		private void SetToolTips()
		{
			//
			//	Remove the current tooltips
			//
			this.toolTip.RemoveAll();

			// A path of length zero means no file is loaded yet, so no tooltip is set and the text
			// box keeps none.
			if (_queryFilePath.Length > 0)
			{
				toolTip.SetToolTip(this.txtLeftQueryFile, _queryFilePath);
			}
		}
		#endregion

		#region Events
		private void SelectDistinctForm_Load(object sender, EventArgs e)
		{
			CreateDataTable();
			// Focus starts on the browse button because nothing else is useful until a query file
			// is loaded.
			this.ActiveControl = this.btnBrowse;

			//
			// set up the tool tips.
			//
			SetToolTips();
		}

		private void SelectDistinctForm_Closed(object sender, EventArgs e)
		{
		}

		private void ugColumns_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			UltraGrid grid = (UltraGrid)sender;

			// Theming is off, and the two columns are styled by position in band 0 using the enum
			// ordinals, so column order in CreateDataTable has to match the enum.
			grid.SupportThemes = false;
			grid.DisplayLayout.AutoFitColumns=true;
			grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectDistinctForm.SelectDistinctColumn.ColumnName, CultureInfo.InvariantCulture)].Style = ColumnStyle.Default;
			grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectDistinctForm.SelectDistinctColumn.Distinct, CultureInfo.InvariantCulture)].Style = ColumnStyle.CheckBox;
		}


		#region XML Comments
		/// <summary>
		/// Method displays the file dialog and displays the data for the process.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		#endregion
		private void btnBrowse_Click(object sender, EventArgs e)
		{
			// Reuses one OpenFileDialog field, so the dialog can keep its state between browses.
			string filePath = QueryFile.BrowseForFile(_openFileDialog);

			//
			//	Make sure we selected a file.
			//
			if (filePath.Length != 0)
			{
				// The old query and rows are discarded first. If Load or the loop throws
				// QueryFileException, the grid is left disabled and empty, and an error is shown.
				try
				{
					//
					//	Make sure the query file isn't null, since this may not be the first time we've selected a file to open.
					//
					_queryFile = null;

					//
					//	clear the data table
					//
					_dataTable.Rows.Clear();

					//
					//	Reset the tool tips
					//
					this.toolTip.RemoveAll();

					//
					//	Disable the left grid since we're loading new data in
					//
					ugColumns.Enabled=false;

					//
					//	Create and Load the query statistics file.
					//
					_queryFile = new QueryFile();
					_queryFile.Load(filePath);

					//
					//	Loop through the query file and setup the available columns.
					//
					DataRow dataRow;
					string formula;

					#region foreach Statment
					// Each visible selection row becomes one grid row; hidden selection rows are
					// skipped, so grid row positions follow only the returned columns.
					foreach (DataRow row in _queryFile.ReportDataSet.SelectionDataTable.Rows)
					{
						// Only the columns the query returns are offered as distinct candidates, in
						// the order of the result columns.
						if (Convert.ToBoolean(row[Convert.ToInt32(SelectionDataTableColumns.Visible, CultureInfo.InvariantCulture)].ToString(), CultureInfo.InvariantCulture))
						{
							dataRow = null;

							//
							//	Determine the formula for the column.
							//
							formula = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", 
								row[Convert.ToInt32(SelectionDataTableColumns.Table, CultureInfo.InvariantCulture)].ToString(), row[Convert.ToInt32(SelectionDataTableColumns.Field, CultureInfo.InvariantCulture)].ToString());

							//
							//	Add the new row to the table
							//
							dataRow = _dataTable.NewRow();
							dataRow[Convert.ToInt32(SelectDistinctColumn.ColumnName, CultureInfo.InvariantCulture)] = formula;
							// Every column starts unchecked, so the user must tick one before
							// Create Table passes its check.
							dataRow[Convert.ToInt32(SelectDistinctColumn.Distinct, CultureInfo.InvariantCulture)] = false;
							_dataTable.Rows.Add(dataRow);
						}
					}
					#endregion

					//
					//	Update the statistics file path
					//
					this.txtLeftQueryFile.Text = System.IO.Path.GetFileName(filePath);
					// The full path is kept for the tooltip, while the text box shows only the
					// file name.
					_queryFilePath = filePath;

					//
					//	Set the tool tips for the form
					//
					SetToolTips();

					//
					//	Enable the left grid since we're loading new data in
					//
					ugColumns.Enabled=true;
					
				}
				catch (QueryFileException exp)
				{
					this.DisplayError(exp.Message);
				}	
			}
		}

		#region XML Comments
		/// <summary>
		/// Creates the Excel file with the data including converting the rollup columns.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		#endregion
		private void bCreateTable_Click(object sender, EventArgs e)
		{
			KeyValueTextMessage message = new KeyValueTextMessage();

			#region try block
			try
			{
				#region Make sure a query file has been selected
				// Text is set only after a successful load, so an empty box means no query file
				// was ever loaded.
				if (txtLeftQueryFile.Text.Length == 0)
				{
					throw new QueryFileException("Please select a query file."); 
				}
				#endregion

				#region Make sure there's at least one unique constraint
				DataRow dataRow = null;
				bool unique = false;

				// Stops at the first checked row; the check only needs to know that one exists.
				for (int i=0; i < _dataTable.Rows.Count; i++)
				{
					dataRow = _dataTable.Rows[i];

					if (Convert.ToBoolean(dataRow[Convert.ToInt32(SelectDistinctColumn.Distinct, CultureInfo.InvariantCulture)],CultureInfo.InvariantCulture))
					{
						unique = true;
						break;
					}
				}

				if (!unique)
				{
					throw new QueryFileException("Please select a column to constrain to unique values.");
				}
				#endregion
				//
				// set both forms cursors to the hourglass cursor to show that we are working on the 
				// document.
				//
				this.Cursor = Cursors.WaitCursor;
				// Both this dialog and Excel show a wait cursor, and the outer finally block
				// resets both whatever happens.
				Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlWait;

				#region Get the source query file data

				OleDbDataAdapter dataAdpater = new OleDbDataAdapter();
				Recordset recordset = null;
				Connection connection = null;

				// create the new dataset.
				DataSet sourceDataSet = new DataSet("Source");
				// Adds an unnamed table to the source DataSet to receive the query rows.
				System.Data.DataTable sourceDataTable = sourceDataSet.Tables.Add();

				try
				{
					// The finally below closes the recordset and connection even if the open or
					// Fill throws, and the ADO recordset is copied into sourceDataTable by the
					// adapter's Fill overload for ADO objects.
					connection = AdoUtility.OpenConnection(_queryFile.DataSourceInfo.ConnectionString);
					recordset = AdoUtility.OpenRecordSet(connection, _queryFile.BuildSql());
					dataAdpater.Fill(sourceDataTable, recordset);
				}
				finally
				{
					AdoUtility.CloseRecordSet(recordset);
					recordset = null;
					AdoUtility.CloseConnection(connection);
					connection = null;
				}
				#endregion

				//
				//	Create a new table out of the original query data with only the unique constraints.
				//
				System.Data.DataTable distinctColumns = null;
				DataSet outputData = null;
				ArrayList list = new ArrayList();
				UniqueConstraint unqKey = null;

				#region Build the distinct data
				//
				//	Iterate through the rows of the output.
				//
				System.Threading.Thread thread = null;
				JalviVio.BEL.Forms.ShowStatusDialogThreadFunction threadFunction = null;
				// ElementCount mode with the maximum set to the source row count lets the progress
				// bar advance once per imported row.
				JalviVio.BEL.Forms.StatusDialog statusForm = new JalviVio.BEL.Forms.StatusDialog(JalviVio.BEL.Forms.StatusDialogType.ElementCount);
				try
				{
					statusForm.Owner = this;
					statusForm.SetMaximum(sourceDataTable.Rows.Count);
					statusForm.Description = "Creating Distinct Data Set...";

					threadFunction = new JalviVio.BEL.Forms.ShowStatusDialogThreadFunction(statusForm);
					thread = new Thread(new ThreadStart(threadFunction.ThreadFunction));

					thread.Start();
					// The status dialog runs on its own thread; this spin waits until it has
					// loaded before its Canceled flag and progress bar are used from this thread.
					while (!statusForm.Loaded)
					{
						Thread.Sleep(0);
					}

					//
					// create the new dataset.
					//
					outputData = new System.Data.DataSet("Distinct");
					outputData.Locale = System.Globalization.CultureInfo.InvariantCulture;
					// Clone copies the source schema but not its rows, so the output table has the
					// same columns in the same order before any constraints are added.
					outputData.Tables.Add(sourceDataTable.Clone());
					distinctColumns = outputData.Tables[0];

					//
					//	Gather the columns that have been checked for uniqueness
					//
					for (int i=0; i < _dataTable.Rows.Count;i++)
					{
						dataRow = _dataTable.Rows[i];
						if (Convert.ToBoolean(dataRow[Convert.ToInt32(SelectDistinctColumn.Distinct, CultureInfo.InvariantCulture)],CultureInfo.InvariantCulture))
						{
							// The grid row index is used as the column index in the query result;
							// the grid lists the returned columns in result order.
							list.Add(i);
						}
					}
					
					/*
					 *	Add a unique constraint on each checked column of the output table.
					 */
					DataColumn[] keys = new DataColumn[list.Count];
					for (int i=0; i < list.Count; i++)
					{
						// Constraints are added before any row is imported, so each later import
						// is checked against the rows already kept.
						unqKey = new UniqueConstraint(distinctColumns.Columns[Convert.ToInt32(list[i], CultureInfo.InvariantCulture) ]);
						distinctColumns.Constraints.Add(unqKey);
					}

					//
					// populate the new dataset with data.
					//
					for (int i=0; i < sourceDataTable.Rows.Count; i++)
					{
						//
						//	Make sure the user didn't cancel the operation
						//
						if(statusForm.Canceled)
						{
							// Cancelling is checked once per row; the exception goes to the outer
							// catch, which shows it, while the finally below still closes the
							// status dialog.
							throw new SelectDistinctException("Select Distinct canceled by user.");
						}

						try
						{
							// When a row repeats a value in a constrained column, ImportRow throws
							// ConstraintException and the row is skipped. For example, source
							// values A, B, A give two output rows, A and B, with the first
							// occurrence kept.
							distinctColumns.ImportRow(sourceDataTable.Rows[i]);
						}
						catch (ConstraintException)
						{
						}

						//
						//	Increment the progress bar
						//
						statusForm.IncrementProgressBar(i);
					}

					//
					//	Accept changes and indicate that we are done with the status form.
					//
					outputData.AcceptChanges();
					// The dialog is marked complete and closed, and Join blocks until its thread
					// ends before the result is used.
					statusForm.SetStatusComplete();
					statusForm.Close();
					thread.Join();
				}
				finally
				{
					//
					//	Close the status form
					//
					statusForm.Close();
					statusForm = null;
					threadFunction = null;
					thread = null;
				}
				#endregion

				#region make distinct data adorecordset and command
				//
				//	Connvert the data set to a recordset
				//
				ConvertToRecordSet _converter = new ConvertToRecordSet();
				// GetTempFileName creates a new empty file with a unique name, and the converter
				// then writes table 0 of outputData, the only table, into it as an ADO recordset
				// named "Distinct".
				string _xmlFile = System.IO.Path.GetTempFileName();
				_converter.GetAdoRecordSet(outputData, 0, "Distinct", _xmlFile);

				//
				//	Create the command
				//
				message.AdoRecordSetFile = _xmlFile;
				message.ReportDataType = ExcelUtility.ExcelReportDataType.EmbededData;
				message.EmbededDataSourceType = ExcelUtility.EmbededDataSourceType.XmlFile;				

				// The radio buttons are exclusive, and the query table option is checked by
				// default, so this branch runs unless Pivot Table is chosen.
				if (this.chkQueryTableSelection.Checked)
				{
					SetQueryTable command = null;
					try
					{
						message.CommandType = JalviVio.BIExcelTools.Commands.CommandType.SetQueryTable;
						command = new SetQueryTable(this.Application, message);
						command.Execute();	
					}
					finally
					{
						if (command != null)
						{
							// COM references held by the command are released even if Execute
							// throws, so Excel objects are not kept alive by this form.
							command.ComReferences.ReleaseAll();
						}
					}
				}
				else
				{
					SetPivotTable command = null;
					try
					{
						message.CommandType = JalviVio.BIExcelTools.Commands.CommandType.SetPivotTable;
						command = new SetPivotTable(this.Application, message);
						command.Execute();
					}
					finally
					{
						if (command != null)
						{
							command.ComReferences.ReleaseAll();
						}
					}

				}
				#endregion

				// close the current from
				this.Close();
			}
			#endregion

			#region Catch Statements
			catch (AdoUtilityException exp)
			{
				// Only these three exception types become message boxes; any other exception
				// passes to the caller after the finally block resets the cursors.
				this.DisplayError(exp.Message);
			}
			catch (QueryFileException exp)
			{
				this.DisplayError(exp.Message);
			}		
			catch (SelectDistinctException exp)
			{
				this.DisplayError(exp.Message);
			}		
			#endregion

			#region finally block
			finally
			{
				// clean up message
				message = null;

				// Sets the Cursor back to default
				this.Cursor = Cursors.Default;
				// This runs on every path, including errors during validation before the wait
				// cursor was set.
				this.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;
			}
			#endregion			
		}


		/// <summary>
		/// Update commits the edited cell to its DataRow first, so the new checkbox value is in
		/// _dataTable before the other rows are changed.
		/// </summary>
		private void ugColumns_CellChange(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
		{
			//
			//	Commit the change to the cell
			//
			e.Cell.Row.Update();

			//
			//	Make sure there is only one constraint set.
			//
			if (e.Cell.Column.Index == 1)
			{
				//
				//	Uncheck all rows except the current row.
				//
				for (int r=0;r < _dataTable.Rows.Count;r++)
				{
					if (r != e.Cell.Row.Index)
					{
						_dataTable.Rows[r][Convert.ToInt32(SelectDistinctColumn.Distinct, CultureInfo.InvariantCulture)] = false;
					}
				}
			}
		}
		#endregion
		#endregion

		#region Accessor/Modifier Methods
		#region XML Comments
		/// <summary>
		/// Excel application variables.
		/// </summary>
		#endregion
		public Microsoft.Office.Interop.Excel.Application Application
		{
			// bCreateTable_Click reads this for the cursor and passes it to the Excel commands, so
			// the caller must set it before the dialog is used.
			get{return this._application;}
			set{_application = value;}
		}

		#region XML Comments
		/// <summary>
		/// Handy class to maintain com references
		/// </summary>
		#endregion
		public ComReferenceHelper ComReferenceHelper
		{
			// Read-only, and the instance is created with the form and never replaced.
			get{return this._comReferenceHelper;}
		}

		#endregion
	}


	#region Exception definition
	#region XML Comments
	/// <summary>
	/// Define the exception.
	/// </summary>
	#endregion
	[Serializable]
	public class SelectDistinctException : ApplicationException
	{
		/// <summary>
		/// Thrown when the user cancels the distinct build; bCreateTable_Click catches it and shows
		/// its message.
		/// </summary>
		public SelectDistinctException() : base()
		{
		}

		public SelectDistinctException(string message):base(message)
		{
		}

		public SelectDistinctException(string message, Exception innerException):base(message, innerException)
		{
		}

		/// <summary>
		/// Serialization constructor needed by [Serializable] so the exception can be rebuilt from
		/// serialized data.
		/// </summary>
		protected SelectDistinctException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
	#endregion
}
