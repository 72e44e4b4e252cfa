/*
 * Merges the results of two saved queries, each run against its own data source, and places them
 * in Excel as a query or pivot table. The two browse buttons each load a query file into a field.
 * Merge runs both files through GetQueryData and merges the second table into the first. It then
 * writes the result to a temporary XML rowset with ConvertToRecordSet and hands that file to the
 * SetQueryTable or SetPivotTable command.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using JalviVio.BEL;
using JalviVio.BIExcelTools.Commands;
using JalviVio.BIExcelTools.Messages;
using ADODB;

namespace JalviVio.BIExcelTools.Forms
{
	/// <summary>
	/// Cross Database Merge: runs two saved queries, each against its own data source, merges
	/// their rows into one table (columns of the same name are one column) and writes the result
	/// to Excel at the active cell. Application must be set before Merge is clicked.
	/// </summary>
	public class DatabaseMerge : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.TextBox txtLeftQueryFile;
		private System.Windows.Forms.TextBox txtRightQueryFile;
		private System.Windows.Forms.Button btnBrowseLeft;
		private System.Windows.Forms.Button btnBrowseRight;
		private System.Windows.Forms.RadioButton chkPivotTableSelection;
		private System.Windows.Forms.RadioButton chkQueryTableSelection;
		private System.Windows.Forms.Button bMerge;
		private System.Windows.Forms.Button bCancel;

		private Microsoft.Office.Interop.Excel.Application _application = null;
		private ComReferenceHelper _comReferenceHelper = new ComReferenceHelper();
		private OpenFileDialog _openFileDialog = new OpenFileDialog();
		/// <summary>
		/// Null until a file loads, and set back to null whenever a browse ends without one,
		/// whether cancelled or failed; Merge refuses to run while either field is null.
		/// </summary>
		private QueryFile _leftQueryFile = null;
		private QueryFile _rightQueryFile = null;

		public DatabaseMerge()
		{
			InitializeComponent();

			// The handlers are wired here. Cancel needs none because its DialogResult closes the
			// form, and Enter clicks Merge because it is the accept button.
			this.btnBrowseLeft.Click += new EventHandler(this.btnBrowseLeft_Click);
			this.btnBrowseRight.Click += new EventHandler(this.btnBrowseRight_Click);
			this.bMerge.Click += new EventHandler(this.bMerge_Click);
		}

		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.txtLeftQueryFile = new System.Windows.Forms.TextBox();
			this.txtRightQueryFile = new System.Windows.Forms.TextBox();
			this.btnBrowseLeft = new System.Windows.Forms.Button();
			this.btnBrowseRight = new System.Windows.Forms.Button();
			this.chkPivotTableSelection = new System.Windows.Forms.RadioButton();
			this.chkQueryTableSelection = new System.Windows.Forms.RadioButton();
			this.bMerge = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnBrowseLeft);
			this.groupBox1.Controls.Add(this.txtLeftQueryFile);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(442, 60);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "First Query File";
			// 
			// txtLeftQueryFile
			// 
			this.txtLeftQueryFile.Location = new System.Drawing.Point(10, 24);
			this.txtLeftQueryFile.Name = "txtLeftQueryFile";
			this.txtLeftQueryFile.ReadOnly = true;
			this.txtLeftQueryFile.Size = new System.Drawing.Size(384, 22);
			this.txtLeftQueryFile.TabStop = false;
			// 
			// btnBrowseLeft
			// 
			this.btnBrowseLeft.Location = new System.Drawing.Point(403, 22);
			this.btnBrowseLeft.Name = "btnBrowseLeft";
			this.btnBrowseLeft.Size = new System.Drawing.Size(29, 26);
			this.btnBrowseLeft.TabIndex = 1;
			this.btnBrowseLeft.Text = "...";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnBrowseRight);
			this.groupBox2.Controls.Add(this.txtRightQueryFile);
			this.groupBox2.Location = new System.Drawing.Point(12, 80);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(442, 60);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Second Query File";
			// 
			// txtRightQueryFile
			// 
			this.txtRightQueryFile.Location = new System.Drawing.Point(10, 24);
			this.txtRightQueryFile.Name = "txtRightQueryFile";
			this.txtRightQueryFile.ReadOnly = true;
			this.txtRightQueryFile.Size = new System.Drawing.Size(384, 22);
			this.txtRightQueryFile.TabStop = false;
			// 
			// btnBrowseRight
			// 
			this.btnBrowseRight.Location = new System.Drawing.Point(403, 22);
			this.btnBrowseRight.Name = "btnBrowseRight";
			this.btnBrowseRight.Size = new System.Drawing.Size(29, 26);
			this.btnBrowseRight.TabIndex = 3;
			this.btnBrowseRight.Text = "...";
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.chkPivotTableSelection);
			this.groupBox4.Controls.Add(this.chkQueryTableSelection);
			this.groupBox4.Location = new System.Drawing.Point(12, 148);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(442, 84);
			this.groupBox4.TabIndex = 4;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Excel Table Type";
			// 
			// chkQueryTableSelection
			// 
			this.chkQueryTableSelection.Checked = true;
			this.chkQueryTableSelection.Location = new System.Drawing.Point(19, 22);
			this.chkQueryTableSelection.Name = "chkQueryTableSelection";
			this.chkQueryTableSelection.Size = new System.Drawing.Size(250, 26);
			this.chkQueryTableSelection.TabIndex = 5;
			this.chkQueryTableSelection.TabStop = true;
			this.chkQueryTableSelection.Text = "Export results to Excel &Query Table";
			// 
			// chkPivotTableSelection
			// 
			this.chkPivotTableSelection.Location = new System.Drawing.Point(19, 50);
			this.chkPivotTableSelection.Name = "chkPivotTableSelection";
			this.chkPivotTableSelection.Size = new System.Drawing.Size(250, 26);
			this.chkPivotTableSelection.TabIndex = 5;
			this.chkPivotTableSelection.Text = "Export results to Excel &Pivot Table";
			// 
			// bMerge
			// 
			this.bMerge.Location = new System.Drawing.Point(264, 244);
			this.bMerge.Name = "bMerge";
			this.bMerge.Size = new System.Drawing.Size(90, 26);
			this.bMerge.TabIndex = 6;
			this.bMerge.Text = "&Merge";
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(364, 244);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(90, 26);
			this.bCancel.TabIndex = 7;
			this.bCancel.Text = "&Cancel";
			// 
			// DatabaseMerge
			// 
			this.AcceptButton = this.bMerge;
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(466, 282);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.bMerge);
			this.Controls.Add(this.bCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DatabaseMerge";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Cross Database Merge";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void DisplayError(string message)
		{
			MessageBox.Show(this, message, "Cross Database Merge Error",
				MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Lets the user pick a query file and loads it; returns null when none was picked or it
		/// could not be loaded.
		/// </summary>
		private QueryFile BrowseQueryFile(TextBox textBox)
		{
			string filePath = QueryFile.BrowseForFile(_openFileDialog);
			// An empty path is taken to mean that no file was picked.
			if (filePath.Length == 0)
			{
				return null;
			}

			// Cleared first so that a failed load does not leave the old name showing beside a
			// null field.
			textBox.Text = string.Empty;
			try
			{
				QueryFile queryFile = new QueryFile();
				queryFile.Load(filePath);
				textBox.Text = System.IO.Path.GetFileName(filePath);
				return queryFile;
			}
			catch (QueryFileException exp)
			{
				this.DisplayError(exp.Message);
				return null;
			}
		}

		private void btnBrowseLeft_Click(object sender, EventArgs e)
		{
			_leftQueryFile = BrowseQueryFile(txtLeftQueryFile);
		}

		private void btnBrowseRight_Click(object sender, EventArgs e)
		{
			_rightQueryFile = BrowseQueryFile(txtRightQueryFile);
		}

		/// <summary>
		/// Runs the query file against its own data source and returns its rows.
		/// </summary>
		private static System.Data.DataTable GetQueryData(QueryFile queryFile)
		{
			OleDbDataAdapter dataAdapter = new OleDbDataAdapter();
			System.Data.DataTable dataTable = new System.Data.DataTable();
			Recordset recordset = null;
			Connection connection = null;

			try
			{
				connection = AdoUtility.OpenConnection(queryFile.DataSourceInfo.ConnectionString);
				recordset = AdoUtility.OpenRecordSet(connection, queryFile.BuildSql());
				// Fill reads the ADO recordset into the DataTable and creates its columns from the
				// recordset's fields.
				dataAdapter.Fill(dataTable, recordset);
			}
			finally
			{
				// Runs even when opening or filling throws, so either variable may still be null
				// here.
				AdoUtility.CloseRecordSet(recordset);
				AdoUtility.CloseConnection(connection);
			}
			return dataTable;
		}

		private void bMerge_Click(object sender, EventArgs e)
		{
			KeyValueTextMessage message = new KeyValueTextMessage();

			// Only the three exception types caught below are shown in this form; any other
			// exception leaves the handler after the finally block restores the cursors.
			try
			{
				if (_leftQueryFile == null || _rightQueryFile == null)
				{
					throw new QueryFileException("Please select two query files.");
				}

				this.Cursor = Cursors.WaitCursor;
				Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlWait;

				// Rows of the second query follow those of the first; a column only one query has
				// stays empty in the other query's rows.
				DataSet outputData = new DataSet("Merge");
				outputData.Locale = System.Globalization.CultureInfo.InvariantCulture;
				outputData.Tables.Add(GetQueryData(_leftQueryFile));
				// The table has no primary key, so rows are appended and never combined. For
				// columns A,B and B,C the result has A,B,C, with C null in the first query's rows
				// and A null in the second's.
				outputData.Tables[0].Merge(GetQueryData(_rightQueryFile), false, MissingSchemaAction.Add);

				ConvertToRecordSet converter = new ConvertToRecordSet();
				// GetTempFileName creates an empty file and returns its path, and GetAdoRecordSet
				// then overwrites that file.
				string xmlFile = System.IO.Path.GetTempFileName();
				converter.GetAdoRecordSet(outputData, 0, "Merge", xmlFile);

				// These three values tell the command to take its data from the XML file as
				// embedded data.
				message.AdoRecordSetFile = xmlFile;
				message.ReportDataType = ExcelUtility.ExcelReportDataType.EmbededData;
				message.EmbededDataSourceType = ExcelUtility.EmbededDataSourceType.XmlFile;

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
						// The command is null when its constructor threw; otherwise its COM
						// references are released even when Execute fails.
						if (command != null)
						{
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

				// Closes only after success; on a caught error the form stays open so that other
				// files can be chosen.
				this.Close();
			}
			catch (AdoUtilityException exp)
			{
				this.DisplayError(exp.Message);
			}
			catch (QueryFileException exp)
			{
				this.DisplayError(exp.Message);
			}
			catch (DataException exp)
			{
				// Two columns of the same name but of different types cannot be merged.
				this.DisplayError(exp.Message);
			}
			finally
			{
				// Also runs after Close, so both cursors are restored whatever happened.
				this.Cursor = Cursors.Default;
				this.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlDefault;
			}
		}

		/// <summary>
		/// The Excel application that receives the merged table.
		/// </summary>
		public Microsoft.Office.Interop.Excel.Application Application
		{
			get { return this._application; }
			set { _application = value; }
		}

		/// <summary>
		/// Holds the COM references the merge takes, released by the caller.
		/// </summary>
		public ComReferenceHelper ComReferenceHelper
		{
			get { return this._comReferenceHelper; }
		}
	}
}
