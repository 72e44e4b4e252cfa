/*
 * Lets the user change how the main form's criteria rows are grouped with parentheses, in a grid
 * bound directly to the main form's live CriteriaDataTable, and shows a read-only preview of the
 * generated WHERE clause. Load takes a copy of the table; each grid edit enables Apply and
 * rebuilds the preview, where parentheses and field names are highlighted line by line. OK and
 * Apply both validate through ValidateReport, and the user can keep invalid criteria by answering
 * Yes to a warning. Apply also replaces the saved copy. Any close that does not end with
 * DialogResult.OK clears the live table and merges the saved copy back, so that copy is the only
 * undo for edits written straight into the shared table.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Globalization;
using System.Linq;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using JalviVio.ReportEngine;
using JalviVio.DataNavigatorInterface.Controls;
using JalviVio.SQLBuilder;

namespace JalviVio.DataNavigatorInterface.Forms
{
	//-----------------------------------------------------------------------
	/// <summary>
	/// This dialog allows you to apply grouping to the Criteria used
	/// on the and_or_dialog.
	/// </summary>
	//-----------------------------------------------------------------------
	public class CriteriaGrouping : System.Windows.Forms.Form
	{
		private UltraTabControl utbCriteria;
		private UltraTabSharedControlsPage ultraTabSharedControlsPage5;
		private UltraTabPageControl ultraTabPageControl7;
		/// <summary>
		/// The grid's DataSource is the main form's live criteria table, set in Load.
		/// DisplayCriteria assumes that grid row j is table row j.
		/// </summary>
		private UltraGrid _criteriaGrid;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdCancel;
		/// <summary>
		/// DisplayCriteria expects this text to hold one criterion per line, in the same order as
		/// the table rows.
		/// </summary>
		private System.Windows.Forms.RichTextBox criteriaPreview;
		private System.Windows.Forms.HelpProvider helpProvider1;
		/// <summary>
		/// Apply is disabled by the designer and again in Load. Grid edit events enable it, and a
		/// successful apply disables it again.
		/// </summary>
		private System.Windows.Forms.Button cmdApply;
		/// <summary>
		/// InitializeComponent never assigns this container, which is why Dispose checks it for
		/// null.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//-----------------------------------------------------------------------
		// Class Level Fields
		//-----------------------------------------------------------------------
		private DataNavigatorInterface.Forms.DataNavigatorUserInterface _mainForm = null;
		/// <summary>
		/// Holds the undo copy of the criteria table. Load takes it, Apply replaces it, and Closing
		/// merges it back when the dialog does not end with OK.
		/// </summary>
		private System.Data.DataTable _originalCriteriaDataTable = null;

		//-----------------------------------------------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		/// <parm name="mainForm">parent form</parm>
		//-----------------------------------------------------------------------
		public CriteriaGrouping(DataNavigatorInterface.Forms.DataNavigatorUserInterface mainForm)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Add event handlers here
			//
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// OK and Apply run the same validation and Yes/No override. OK then closes the dialog,
			// while Apply only takes a new undo copy.
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			this.cmdApply.Click += new EventHandler(cmdApply_Click);
			// Closing runs for every way out of the dialog: the Cancel button, Escape through
			// CancelButton, the window's close box, and OK. It decides from DialogResult alone
			// whether to roll back.
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CriteriaGrouping_Closing);
			// Load must run before any editing, because it takes the undo copy and binds the grid.
			this.Load += new EventHandler(CriteriaGrouping_Load);
			this._criteriaGrid.InitializeLayout += new InitializeLayoutEventHandler(this._criteriaGrid_InitializeLayout);
			// AfterCellUpdate and AfterExitEditMode both enable Apply and rebuild the preview, so
			// one edit can refresh the preview twice.
			this._criteriaGrid.AfterCellUpdate += new Infragistics.Win.UltraWinGrid.CellEventHandler(_criteriaGrid_AfterCellUpdate);
			this._criteriaGrid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(this._criteriaGrid_CellChange);
			this._criteriaGrid.ClickCellButton += new Infragistics.Win.UltraWinGrid.CellEventHandler(this._criteriaGrid_ClickCellButton);
			this._criteriaGrid.AfterExitEditMode += new EventHandler(this._criteriaGrid_AfterExitEditMode);

			// Every handler uses _mainForm. The grid has no data source until Load, so no grid
			// event depends on this field before it is set.
			_mainForm = mainForm;
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <parm name="disposing"></parm>
		//-----------------------------------------------------------------------
		protected override void Dispose( bool disposing )
		{
			//
			// Clean up any resources
			//
			if (disposing)
			{
				// The null check covers the case where the designer never created a component
				// container.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		//-----------------------------------------------------------------------
		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CriteriaGrouping));
			this.ultraTabPageControl7 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.criteriaPreview = new System.Windows.Forms.RichTextBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this._criteriaGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.utbCriteria = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			this.ultraTabSharedControlsPage5 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.cmdApply = new System.Windows.Forms.Button();
			this.ultraTabPageControl7.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._criteriaGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.utbCriteria)).BeginInit();
			this.utbCriteria.SuspendLayout();
			this.SuspendLayout();
			// 
			// ultraTabPageControl7
			// 
			this.ultraTabPageControl7.Controls.Add(this.criteriaPreview);
			this.ultraTabPageControl7.Controls.Add(this.splitter1);
			this.ultraTabPageControl7.Controls.Add(this._criteriaGrid);
			this.ultraTabPageControl7.Location = new System.Drawing.Point(1, 24);
			this.ultraTabPageControl7.Name = "ultraTabPageControl7";
			this.ultraTabPageControl7.Size = new System.Drawing.Size(534, 379);
			// 
			// criteriaPreview
			// 
			this.criteriaPreview.Dock = System.Windows.Forms.DockStyle.Top;
			this.helpProvider1.SetHelpString(this.criteriaPreview, "This text window displays a preview of the Criteria after they have been grouped." +
				"");
			this.criteriaPreview.Location = new System.Drawing.Point(0, 0);
			this.criteriaPreview.Name = "criteriaPreview";
			this.criteriaPreview.ReadOnly = true;
			this.helpProvider1.SetShowHelp(this.criteriaPreview, true);
			this.criteriaPreview.Size = new System.Drawing.Size(534, 197);
			this.criteriaPreview.TabIndex = 0;
			this.criteriaPreview.Text = "";
			// 
			// splitter1
			// 
			this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 197);
			this.splitter1.MinExtra = 100;
			this.splitter1.MinSize = 100;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(534, 9);
			this.splitter1.TabIndex = 12;
			this.splitter1.TabStop = false;
			// 
			// _criteriaGrid
			// 
			this._criteriaGrid.AllowDrop = true;
			this._criteriaGrid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinBand;
			this._criteriaGrid.DisplayLayout.Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.None;
			this._criteriaGrid.DisplayLayout.Override.MaxSelectedRows = 1;
			appearance1.BackColor = System.Drawing.Color.Silver;
			this._criteriaGrid.DisplayLayout.Override.RowAlternateAppearance = appearance1;
			this._criteriaGrid.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._criteriaGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.helpProvider1.SetHelpString(this._criteriaGrid, "This panel shows all added Criteria and allow you to manipulate the how the Criter" +
				"ia are grouped together.  Use the “(“ and “)” field drop down list boxes to select" +
				" where you want the parenthesis to be placed.");
			this._criteriaGrid.Location = new System.Drawing.Point(0, 206);
			this._criteriaGrid.Name = "_criteriaGrid";
			this.helpProvider1.SetShowHelp(this._criteriaGrid, true);
			this._criteriaGrid.Size = new System.Drawing.Size(534, 173);
			this._criteriaGrid.TabIndex = 1;
			// 
			// utbCriteria
			// 
			this.utbCriteria.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			appearance2.BackColor = System.Drawing.Color.White;
			this.utbCriteria.Appearance = appearance2;
			this.utbCriteria.Controls.Add(this.ultraTabSharedControlsPage5);
			this.utbCriteria.Controls.Add(this.ultraTabPageControl7);
			this.helpProvider1.SetHelpString(this.utbCriteria, "Use the Criteria Grouping dialog to group together individual Criteria.  This allo" +
				"ws you to form Criteria expressions like: (A AND B) OR C.");
			this.utbCriteria.Location = new System.Drawing.Point(10, 9);
			this.utbCriteria.Name = "utbCriteria";
			this.utbCriteria.SharedControlsPage = this.ultraTabSharedControlsPage5;
			this.helpProvider1.SetShowHelp(this.utbCriteria, true);
			this.utbCriteria.Size = new System.Drawing.Size(538, 406);
			this.utbCriteria.TabIndex = 20;
			ultraTab1.TabPage = this.ultraTabPageControl7;
			ultraTab1.Text = "Criteria Grouping";
			this.utbCriteria.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
																								  ultraTab1});
			// 
			// ultraTabSharedControlsPage5
			// 
			this.ultraTabSharedControlsPage5.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabSharedControlsPage5.Name = "ultraTabSharedControlsPage5";
			this.ultraTabSharedControlsPage5.Size = new System.Drawing.Size(534, 379);
			// 
			// cmdOk
			// 
			this.cmdOk.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.helpProvider1.SetHelpString(this.cmdOk, "Click this button to commit the changes made and exit the Criteria Grouping dialo" +
				"g.");
			this.cmdOk.Location = new System.Drawing.Point(230, 434);
			this.cmdOk.Name = "cmdOk";
			this.helpProvider1.SetShowHelp(this.cmdOk, true);
			this.cmdOk.Size = new System.Drawing.Size(90, 26);
			this.cmdOk.TabIndex = 2;
			this.cmdOk.Text = "&OK";
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.helpProvider1.SetHelpString(this.cmdCancel, "Click this button to discard the changes made and exit the Criteria Grouping dial" +
				"og.");
			this.cmdCancel.Location = new System.Drawing.Point(336, 434);
			this.cmdCancel.Name = "cmdCancel";
			this.helpProvider1.SetShowHelp(this.cmdCancel, true);
			this.cmdCancel.Size = new System.Drawing.Size(90, 26);
			this.cmdCancel.TabIndex = 3;
			this.cmdCancel.Text = "&Cancel";
			// 
			// cmdApply
			// 
			this.cmdApply.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cmdApply.Enabled = false;
			this.helpProvider1.SetHelpString(this.cmdApply, "Click this button to commit the changes made. ");
			this.cmdApply.Location = new System.Drawing.Point(442, 434);
			this.cmdApply.Name = "cmdApply";
			this.helpProvider1.SetShowHelp(this.cmdApply, true);
			this.cmdApply.Size = new System.Drawing.Size(90, 26);
			this.cmdApply.TabIndex = 4;
			this.cmdApply.Text = "&Apply";
			// 
			// CriteriaGrouping
			// 
			this.AcceptButton = this.cmdOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(556, 477);
			this.Controls.Add(this.cmdApply);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdOk);
			this.Controls.Add(this.utbCriteria);
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(472, 448);
			this.Name = "CriteriaGrouping";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Criteria Grouping";
			this.ultraTabPageControl7.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._criteriaGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.utbCriteria)).EndInit();
			this.utbCriteria.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Display Criteria
		/// </summary>
		//-----------------------------------------------------------------------
		private void DisplayCriteria()
		{
			// Used only to look up each row's Criteria text. Every row's text must resolve through
			// Find, because the result's CriteriaType is read directly.
			Criterias criterias = new Criterias();
			ISqlBuilderBase SqlBuilder = null;
			// begin and maxLength mark the first character and the end (the newline index, or the
			// last character) of the preview line for the current row. last is scratch space for
			// backward searches.
			int begin = -1;
			int maxLength = -1;
			int last = -1;

			// The builder is chosen from the main form's data source, so the preview uses the same
			// SQL flavour as the report.
			SqlBuilder = SqlBuilderFactory.GetSqlBuilder(_mainForm.DataSourceInfo);

			//------------------------------------------------------------------
			//add a new-line after each criteria
			//------------------------------------------------------------------
			SqlBuilder.AddNewLineAfterCriteria = true;

			//------------------------------------------------------------------
			//disable error displays
			//------------------------------------------------------------------
			SqlBuilder.DisplayErrors = false;

			// Builds SQL from the whole report dataset, but the preview shows only the WHERE part.
			SqlBuilder.BuildSQL(_mainForm.ReportDataSet, _mainForm.DataSourceInfo);
			criteriaPreview.Text = SqlBuilder.SqlParts.Where;
			
			//------------------------------------------------------------------
			//create some new fonts to format the criteria
			//------------------------------------------------------------------
			Font currentFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// Shared by the parenthesis and field-name highlights. Parentheses are also coloured
			// blue, and field names stay black.
			Font boldFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

			//------------------------------------------------------------------
			//start at the beginning
			//------------------------------------------------------------------
			criteriaPreview.SelectAll();
			// Resets the whole text to regular black before the per-line highlighting is applied.
			criteriaPreview.SelectionFont = currentFont;
			criteriaPreview.SelectionColor = Color.Black;

			//------------------------------------------------------------------
			//build the sql
			//------------------------------------------------------------------

			criteriaPreview.Text = SqlBuilder.SqlParts.Where;
			// For example, with the text "(A = 1\nAND B = 2)", begin is 0 and maxLength is 6, the
			// index of the first newline. With no newline, maxLength is the last character's
			// index.
			begin = 0;
			maxLength = criteriaPreview.Text.IndexOf("\n");
			if(maxLength == -1)
			{
				maxLength = criteriaPreview.Text.Length - 1;
			}


			//------------------------------------------------------------------
			//walk the list of criteria and bold the parens
			//------------------------------------------------------------------
			for(int j = 0; j < _mainForm.ReportDataSet.CriteriaDataTable.Rows.Count; j++)
			{
				//--------------------------------------------------------------
				//get the row
				//--------------------------------------------------------------
				DataRow row = _mainForm.ReportDataSet.CriteriaDataTable.Rows[j];
				// Relies on the grid rows, the table rows and the preview lines all having the
				// same count and order.
				UltraGridRow criteriaRow = this._criteriaGrid.Rows[j];

				//--------------------------------------------------------------
				//hide the value column if it is a subreport
				//--------------------------------------------------------------
				Criteria criteria = null;
				// Looks up the criterion by the operator text stored in the row's Criteria column.
				criteria = criterias.Find(row[Convert.ToInt32(CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)].ToString());
				// Null comparisons get their Value cell hidden, and every other criterion type has
				// it shown again. Hidden state does not follow data changes, so it is reapplied on
				// every refresh.
				if (criteria.CriteriaType ==CriteriaType.NullComparison)
				{
					// hide it
					criteriaRow.Cells[Convert.ToInt32(CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].Hidden = true;
				}
				else
				{
					// reshow it
					if(criteriaRow.Cells[Convert.ToInt32(CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].Hidden)
					{
						// The cell is shown again only if it is hidden, so cells already visible
						// are left untouched.
						criteriaRow.Cells[Convert.ToInt32(CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].Hidden = false;
					}
				}

				//--------------------------------------------------------------
				//first parms
				//--------------------------------------------------------------
				if(row[Convert.ToInt32(CriteriaDataTableColumns.LeftParenthesis, CultureInfo.InvariantCulture)].ToString().Length != 0)
				{
					// Assumes the line starts with '(' at begin and counts the following '('
					// characters. For the line "((A = 1", Text[1] is '(' so the count becomes 2,
					// and Text[2] is 'A', which stops the loop.
					int parensCount = 1;
					while(criteriaPreview.Text[begin + parensCount] == '(')
					{
						//------------------------------------------------------
						//just to cycle
						//------------------------------------------------------
						parensCount += 1;
					}
					// Selects the whole run of opening parentheses so they can be formatted
					// together.
					this.criteriaPreview.Select(begin, parensCount);
					criteriaPreview.SelectionFont = boldFont;
					criteriaPreview.SelectionColor = Color.Blue;
				}

				//--------------------------------------------------------------
				//end parens
				//--------------------------------------------------------------
				if(row[Convert.ToInt32(CriteriaDataTableColumns.RightParenthesis, CultureInfo.InvariantCulture)].ToString().Length != 0)
				{
					int parensCount = 1;
					// Searches backward from maxLength over maxLength - begin characters, which
					// covers indices begin+1 through maxLength. For "A = 1))\n", with begin 0 and
					// maxLength 7, last is 6. This relies on the line containing a ')'.
					last = criteriaPreview.Text.LastIndexOf(')', maxLength, maxLength - begin);
					// Walks left through adjacent ')' characters. In the example, Text[5] is ')'
					// so the count becomes 2, and Text[4] is '1', which stops the loop.
					while(criteriaPreview.Text[last - parensCount] == ')')
					{
						//------------------------------------------------------
						//just to cycle
						//------------------------------------------------------
						parensCount += 1;
					}
					// Starts the selection at the leftmost closing parenthesis. In the example
					// that is 6 - 2 + 1 = 5, with a length of 2, which covers indices 5 and 6.
					this.criteriaPreview.Select(last - parensCount + 1, parensCount);
					criteriaPreview.SelectionFont = boldFont;
					criteriaPreview.SelectionColor = Color.Blue;
				}

				//--------------------------------------------------------------
				//bold the field name for any specified criteria
				//--------------------------------------------------------------
				if(row[Convert.ToInt32(CriteriaDataTableColumns.Field, CultureInfo.InvariantCulture)].ToString().Length != 0)
				{
					string fieldName = "";

					fieldName = row[Convert.ToInt32(CriteriaDataTableColumns.Field, CultureInfo.InvariantCulture)].ToString();
					// Uses the same backward range as the closing-parenthesis search, so only the
					// last occurrence of the field name on this line is matched.
					last = criteriaPreview.Text.LastIndexOf(fieldName, maxLength, maxLength - begin);
					// A field name that does not appear on the line is skipped without formatting.
					if(last != -1)
					{
						this.criteriaPreview.Select(last, fieldName.Length);
						criteriaPreview.SelectionFont = boldFont;
						criteriaPreview.SelectionColor = Color.Black;
					}
				}

				//--------------------------------------------------------------
				//set up the next iteration
				//--------------------------------------------------------------
				begin = maxLength + 1;
				// Moves begin past the current newline. If the text is used up, begin and
				// maxLength are both set to -1.
				if(begin < criteriaPreview.Text.Length)
				{
					// The next line ends at the next newline, or at the last character if there is
					// none.
					maxLength = criteriaPreview.Text.IndexOf("\n", begin);
					if(maxLength == -1)
					{
						maxLength = criteriaPreview.Text.Length - 1;
					}
				}
				else
				{
					//----------------------------------------------------------
					//no more parts
					//----------------------------------------------------------
					begin = -1;
					maxLength = -1;
				}
			}
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Display a message when there is an error with grouping or the
		/// and_or_repository tables.
		/// </summary>
		/// <parm name="message">The message to display</parm>
		//-----------------------------------------------------------------------
		private DialogResult DisplayCriteriaMessage(string message)
		{
			//--------------------------------------------------------------
			//build a message box
			//--------------------------------------------------------------
			string temp = "The following error with the query criteria was detected:" + 
				Environment.NewLine + Environment.NewLine + message + 
				Environment.NewLine + Environment.NewLine + "Do you wish to continue and preserve these changes?";
			
			// Button2 (No) is the default, so pressing Enter discards the override. Callers keep
			// the changes only on Yes.
			DialogResult result = System.Windows.Forms.MessageBox.Show(temp,
				"Criteria Grouping",
				System.Windows.Forms.MessageBoxButtons.YesNo,
				System.Windows.Forms.MessageBoxIcon.Warning,
				System.Windows.Forms.MessageBoxDefaultButton.Button2);

			//--------------------------------------------------------------
			//return value
			//--------------------------------------------------------------
			return result;
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Cancel functionality
		/// Any change made to the grid will undone.
		/// </summary>
		/// <parm name="sender"></parm>
		/// <parm name="e"></parm>
		//-----------------------------------------------------------------------
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			//--------------------------------------------------------------
			//changes have been undone in the closing event
			//--------------------------------------------------------------
			this.Close();
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Ok functionality
		/// </summary>
		/// <parm name="sender"></parm>
		/// <parm name="e"></parm>
		//-----------------------------------------------------------------------
		private void cmdOk_Click(object sender, System.EventArgs e)
		{
			//--------------------------------------------------------------
			//validate before closing
			//--------------------------------------------------------------
			try
			{
				// Validation reports problems by throwing ValidateReportException. Any other
				// exception type passes through this handler.
				ValidateReport.ValidateReportCriteria(this._mainForm);
				// DialogResult is set before Close so that Closing sees OK and skips the rollback.
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch(ValidateReportException error)
			{
				//------------------------------------------------------
				//display the error
				//------------------------------------------------------
				if (DisplayCriteriaMessage(error.Message) == DialogResult.Yes)
				{
					// The user chose to keep invalid criteria. Answering No leaves the dialog open
					// with the edits still in the live table.
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
			}
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Apply functionality
		/// </summary>
		/// <parm name="sender"></parm>
		/// <parm name="e"></parm>
		//-----------------------------------------------------------------------
		private void cmdApply_Click(object sender, EventArgs e)
		{

			//--------------------------------------------------------------
			//changes are already applied as you go along.  Just save some things
			//for changes
			//--------------------------------------------------------------
			bool success = false;
			//--------------------------------------------------------------
			//validate before closing
			//--------------------------------------------------------------
			try
			{
				// Reaching the next line means the criteria passed validation.
				ValidateReport.ValidateReportCriteria(this._mainForm);
				success = true;
			}
			catch(ValidateReportException error)
			{
				//------------------------------------------------------
				//display the error
				//------------------------------------------------------
				if (DisplayCriteriaMessage(error.Message) == DialogResult.Yes)
				{
					// The user accepted the warning, so the apply continues as if validation had
					// passed.
					success = true;
				}
			}

			// On failure with No, the edits stay in the table, the undo copy is unchanged, and
			// Apply stays enabled.
			if(success)
			{
				// Shows a wait cursor on the main form while the table is copied.
				_mainForm.CursorState(Cursors.WaitCursor);
				_originalCriteriaDataTable = null;
				// A later cancel now rolls back only to this applied state, not to the state when
				// the dialog opened.
				_originalCriteriaDataTable = _mainForm.ReportDataSet.CriteriaDataTable.Copy();
				// Stays disabled until the next grid edit enables it.
				this.cmdApply.Enabled = false;

				//--------------------------------------------------------------
				//restore the cursor
				//--------------------------------------------------------------
				_mainForm.CursorState(Cursors.Default);

				//--------------------------------------------------------------
				//set dirty flag
				//--------------------------------------------------------------
				_mainForm.ReportDataSet.CriteriaDataTable.Dirty = true;
			}
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Load the form
		/// </summary>
		/// <parm name="sender"></parm>
		/// <parm name="e"></parm>
		//-----------------------------------------------------------------------
		private void CriteriaGrouping_Load(object sender, EventArgs e)
		{
			//--------------------------------------------------------------
			//save a copy of the original
			//--------------------------------------------------------------
			_originalCriteriaDataTable = _mainForm.ReportDataSet.CriteriaDataTable.Copy();

			//--------------------------------------------------------------
			//set up the grids data source
			//--------------------------------------------------------------
			this._criteriaGrid.DataSource = this._mainForm.ReportDataSet.CriteriaDataTable;
			// Apply starts disabled, so cancelling straight away has nothing pending.
			cmdApply.Enabled = false;
			// Must run after DataSource is set, because DisplayCriteria indexes _criteriaGrid.Rows
			// by table row position.
			DisplayCriteria();
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// The form is being closed
		/// </summary>
		/// <parm name="sender"></parm>
		/// <parm name="e"></parm>
		//-----------------------------------------------------------------------
		private void CriteriaGrouping_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			//--------------------------------------------------------------
			//if user cancels out, undo the changes
			//--------------------------------------------------------------
			if(this.DialogResult != DialogResult.OK)
			{
				// Used to look up criteria types so the main form's grid can hide or show Value
				// cells after the restore.
				Criterias criterias = new Criterias();
				// Shows a wait cursor while the table is restored.
				this._mainForm.CursorState(Cursors.WaitCursor);
				// Clearing first means the merge leaves only the rows from the saved copy, not a
				// mix of those and the edited rows.
				this._mainForm.ReportDataSet.CriteriaDataTable.Rows.Clear();
				// Merges the saved copy into the dataset's table of the same name, which is the
				// table the main form's grid shows.
				this._mainForm.ReportDataSet.Merge(_originalCriteriaDataTable);
				this._mainForm.ReportDataSet.CriteriaDataTable.Dirty = false; //reset to false since we are restoring the original copy
				// The loop is bounded by UniqueFields.Count, and it indexes both the main form's
				// CriteriaGrid rows and the table rows by j, so those counts must line up.
				for(int j = 0; j < this._mainForm.ReportDataSet.CriteriaDataTable.UniqueFields.Count; j++)
				{
					//--------------------------------------------------------------
					//get the row
					//--------------------------------------------------------------
					UltraGridRow criteriaRow = _mainForm.CriteriaGrid.Rows[j];
					// Reads the restored row at the same position as the main form's grid row.
					DataRow row = _mainForm.ReportDataSet.CriteriaDataTable.Rows[j];

					//--------------------------------------------------------------
					//hide the value column if it is a subreport
					//--------------------------------------------------------------
					Criteria criteria = null;
					// This is the same hide rule as in DisplayCriteria, applied to the main form's
					// grid because the restored rows come back with default cell visibility there.
					criteria = criterias.Find(row[Convert.ToInt32(CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)].ToString());
					// Null comparisons have their Value cell hidden, and every other criterion
					// type has it shown.
					if (criteria.CriteriaType ==CriteriaType.NullComparison)
					{
						// hide it
						criteriaRow.Cells[Convert.ToInt32(CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].Hidden = true;
					}
					else
					{
						// reshow it
						if(criteriaRow.Cells[Convert.ToInt32(CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].Hidden)
						{
							criteriaRow.Cells[Convert.ToInt32(CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].Hidden = false;
						}
					}
				}
				// Restores the cursor, since the rollback has finished.
				this._mainForm.CursorState(Cursors.Default);
			}
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Capture when a cell value is changed.  Update the criteria preview
		/// </summary>
		/// <parm name="sender">event launcher</parm>
		/// <parm name="e">event arguments</parm>
		//-----------------------------------------------------------------------
		private void _criteriaGrid_AfterCellUpdate(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
		{
			// Any committed cell value marks pending changes for Apply and rebuilds the preview
			// from the updated table.
			cmdApply.Enabled = true;
			DisplayCriteria();
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Capture when the grid leaves edit mode.  Update the criteria preview
		/// </summary>
		/// <parm name="sender"></parm>
		/// <parm name="e"></parm>
		//-----------------------------------------------------------------------
		private void _criteriaGrid_AfterExitEditMode(object sender, EventArgs e)
		{
			// Leaving edit mode also refreshes the preview, which covers edits that do not raise
			// AfterCellUpdate.
			cmdApply.Enabled = true;
			DisplayCriteria();
		}
		//-----------------------------------------------------------------------
		/// <summary>
		/// Capture when a value was change in one of the cells.  Automatically
		/// update the value to the underlying dataset if the cell isn't the
		/// value portion.  The value portion has multiple cells for separators
		/// </summary>
		/// <parm name="sender">event launcher</parm>
		/// <parm name="e">event arguments</parm>
		//-----------------------------------------------------------------------
		private void _criteriaGrid_CellChange(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
		{
			//--------------------------------------------------------------
			//Auto update the value of the row.  We can't do this from the
			//value because the value has many cells for data blocks and separators
			//--------------------------------------------------------------
			if(e.Cell.Column.Index != Convert.ToInt32(CriteriaDataTableColumns.Value))
			{
				// Row.Update commits the row's pending edits to the bound DataRow in the shared
				// table. Any preview rebuilt afterwards therefore sees the new parenthesis even
				// though the user has not left the row.
				e.Cell.Row.Update();
			}
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Set up the initial ultragrid values
		/// </summary>
		/// <parm name="sender"></parm>
		/// <parm name="e"></parm>
		//-----------------------------------------------------------------------
		private void _criteriaGrid_InitializeLayout(object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
		{
			// The sender is always _criteriaGrid, the only grid this handler is attached to.
			UltraGrid grid = (UltraGrid)sender;
			// The image list is set before the shared initializer runs, so column settings that
			// use icons can resolve them.
			grid.ImageList = this._mainForm.DataGridIconsImageList;

			//--------------------------------------------------------------
			//call the default full initialization routine for the grid
			//--------------------------------------------------------------
			CriteriaUltraGrid.CriteriaUltraGrid_FullInitializeLayout(sender, e);
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Launch the criteria value on dialog
		/// </summary>
		/// <parm name="sender"></parm>
		/// <parm name="e"></parm>
		//-----------------------------------------------------------------------
		private void _criteriaGrid_ClickCellButton(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
		{
			// The sender is _criteriaGrid, the only grid wired to this handler.
			UltraGrid u = (UltraGrid)sender;
			// Opens the value dialog for the clicked row, identified by its index in this grid,
			// which matches its index in the bound table.
			CriteriaUltraGrid.LaunchCriteriaValueDialog(u, this._mainForm, e.Cell.Row.Index);
		}
	}
}
