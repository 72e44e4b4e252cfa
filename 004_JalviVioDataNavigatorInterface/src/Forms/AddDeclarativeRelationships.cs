/*
 * Dialog that lists the declarative relationships of the current data source and copies the rows
 * the user picks into the main form's report relationship table. On load it can ask the schema to
 * gather all declarative relationships first. It then fills a private RelationshipDataTable and
 * binds that table to the grid. The Add button maps each selected grid row back to a
 * RelationshipInfo by its row index. The main form given to the constructor supplies the data
 * source, schema, preferences and target table, so a data source must be selected before the form
 * loads.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using JalviVio.ReportEngine;
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Shared;
using Schema = JalviVio.SchemaBuilder.Schema;


namespace JalviVio.DataNavigatorInterface.Forms
{
	public class AddDeclarativeRelationships : System.Windows.Forms.Form
	{
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl utbDeclarativeRelationships;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
		private Infragistics.Win.UltraWinGrid.UltraGrid declarativeRelationships;
		private System.Windows.Forms.Button cmdExit;
		private System.Windows.Forms.Button cmdAdd;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Supplies the data source, schema, user preferences, status bar and destination report
		/// data set; set once in the constructor.
		/// </summary>
		private DataNavigatorUserInterface _mainForm = null;
		/// <summary>
		/// Built in the Load handler and bound to the grid; cmdAdd_Click reads its Relations by row
		/// index, so it must be filled before Add is used.
		/// </summary>
		private RelationshipDataTable _relationshipDataTable = null;
		private System.Windows.Forms.HelpProvider helpProvider1;

		public AddDeclarativeRelationships(DataNavigatorUserInterface mainForm)
		{
			InitializeComponent();

			this.cmdExit.Click += new EventHandler(cmdExit_Click);
			this.cmdAdd.Click += new EventHandler(cmdAdd_Click);
			this.Load += new EventHandler(AddDeclarativeRelationships_Load);
			// The grid raises InitializeLayout when it gets its DataSource in the Load handler, so
			// this handler must be attached before that assignment.
			this.declarativeRelationships.InitializeLayout += new InitializeLayoutEventHandler(declarativeRelationships_InitializeLayout);
			_mainForm = mainForm;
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
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddDeclarativeRelationships));
			this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.declarativeRelationships = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.utbDeclarativeRelationships = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.cmdExit = new System.Windows.Forms.Button();
			this.cmdAdd = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.ultraTabPageControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.declarativeRelationships)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.utbDeclarativeRelationships)).BeginInit();
			this.utbDeclarativeRelationships.SuspendLayout();
			this.ultraTabSharedControlsPage1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ultraTabPageControl1
			// 
			this.ultraTabPageControl1.Controls.Add(this.declarativeRelationships);
			this.ultraTabPageControl1.Location = new System.Drawing.Point(1, 24);
			this.ultraTabPageControl1.Name = "ultraTabPageControl1";
			this.ultraTabPageControl1.Size = new System.Drawing.Size(457, 276);
			// 
			// declarativeRelationships
			// 
			this.declarativeRelationships.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			appearance1.BackColor = System.Drawing.Color.White;
			this.declarativeRelationships.DisplayLayout.Appearance = appearance1;
			this.declarativeRelationships.DisplayLayout.MaxRowScrollRegions = 1;
			this.declarativeRelationships.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
			this.declarativeRelationships.DisplayLayout.Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.None;
			appearance2.BackColor = System.Drawing.Color.Silver;
			this.declarativeRelationships.DisplayLayout.Override.RowAlternateAppearance = appearance2;
			this.declarativeRelationships.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.declarativeRelationships.Location = new System.Drawing.Point(-1, -1);
			this.declarativeRelationships.Name = "declarativeRelationships";
			this.declarativeRelationships.Size = new System.Drawing.Size(457, 277);
			this.declarativeRelationships.TabIndex = 9;
			// 
			// utbDeclarativeRelationships
			// 
			this.utbDeclarativeRelationships.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			this.utbDeclarativeRelationships.Controls.Add(this.ultraTabSharedControlsPage1);
			this.utbDeclarativeRelationships.Controls.Add(this.ultraTabPageControl1);
			this.helpProvider1.SetHelpString(this.utbDeclarativeRelationships, "Select one or more of the Declarative Relationships found in this panel then cli" +
				"ck the Add button to add the chosen Declarative Relationships to the Relationshi" +
				"ps panel.  Adding Declarative Relationships can be used to relate two unrelated" +
				" tables via a third table related to both unrelated tables.");
			this.utbDeclarativeRelationships.Location = new System.Drawing.Point(6, 6);
			this.utbDeclarativeRelationships.Name = "utbDeclarativeRelationships";
			this.utbDeclarativeRelationships.SharedControls.AddRange(new System.Windows.Forms.Control[] {
																											this.declarativeRelationships});
			this.utbDeclarativeRelationships.SharedControlsPage = this.ultraTabSharedControlsPage1;
			this.helpProvider1.SetShowHelp(this.utbDeclarativeRelationships, true);
			this.utbDeclarativeRelationships.Size = new System.Drawing.Size(461, 303);
			this.utbDeclarativeRelationships.TabIndex = 1;
			ultraTab1.TabPage = this.ultraTabPageControl1;
			ultraTab1.Text = "Declarative Relationships";
			this.utbDeclarativeRelationships.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
																												  ultraTab1});
			// 
			// ultraTabSharedControlsPage1
			// 
			this.ultraTabSharedControlsPage1.Controls.Add(this.declarativeRelationships);
			this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
			this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(457, 276);
			// 
			// cmdExit
			// 
			this.cmdExit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.helpProvider1.SetHelpString(this.cmdExit, "Click this button to exit the Add Declarative Relationships dialog.");
			this.cmdExit.Location = new System.Drawing.Point(362, 318);
			this.cmdExit.Name = "cmdExit";
			this.helpProvider1.SetShowHelp(this.cmdExit, true);
			this.cmdExit.Size = new System.Drawing.Size(90, 27);
			this.cmdExit.TabIndex = 4;
			this.cmdExit.Text = "E&xit";
			// 
			// cmdAdd
			// 
			this.cmdAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.helpProvider1.SetHelpString(this.cmdAdd, "Click this button to add selected Relationships to the Relationships panel.");
			this.cmdAdd.Location = new System.Drawing.Point(257, 318);
			this.cmdAdd.Name = "cmdAdd";
			this.helpProvider1.SetShowHelp(this.cmdAdd, true);
			this.cmdAdd.Size = new System.Drawing.Size(90, 27);
			this.cmdAdd.TabIndex = 3;
			this.cmdAdd.Text = "&Add";
			// 
			// AddDeclarativeRelationships
			// 
			this.AcceptButton = this.cmdExit;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cmdExit;
			this.ClientSize = new System.Drawing.Size(470, 357);
			this.Controls.Add(this.cmdExit);
			this.Controls.Add(this.cmdAdd);
			this.Controls.Add(this.utbDeclarativeRelationships);
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 344);
			this.Name = "AddDeclarativeRelationships";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Declarative Relationships";
			this.ultraTabPageControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.declarativeRelationships)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.utbDeclarativeRelationships)).EndInit();
			this.utbDeclarativeRelationships.ResumeLayout(false);
			this.ultraTabSharedControlsPage1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private static void DisplayRelationshipWarning(string warning)
		{
			MessageBox.Show(warning, "Relationship Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void AddDeclarativeRelationships_Load(object sender, EventArgs e)
		{
			// Without a data source, loading stops with an exception instead of showing an empty
			// grid.
			if( _mainForm.DataSourceInfo == null )
			{
				throw new ApplicationException("Select a DataSource prior to adding a declarative relationships.");
			}

			DataSourceInfo dataSourceInfo = _mainForm.DataSourceInfo;
			Schema schema = _mainForm.Schema;
			string oldStatus = _mainForm.StatusBar.Panels["Status"].Text;

			try
			{
				// Gathering runs only when the preference asks for it; otherwise the grid shows
				// whatever DeclarativeRelations already holds.
				if( _mainForm.UserPreferences.ImportRelatedTables )
				{
					schema.GetAllDeclarativeRelationships();
				}
				
				_mainForm.StatusBar.Panels["Status"].Text = oldStatus;

				_relationshipDataTable = new RelationshipDataTable(_mainForm.UserPreferences);                

				// Painting is suspended while rows are added and resumed by EndUpdate below.
				declarativeRelationships.BeginUpdate();

				foreach( RelationshipInfo relationship in dataSourceInfo.DeclarativeRelations )
				{
					// A relationship already in the table throws
					// ReportDataRelationshipAlreadyPresentException; it is swallowed so each
					// relationship is listed once and loading continues.
					try
					{
						_relationshipDataTable.AddRow(relationship);
					}
					catch( ReportDataRelationshipAlreadyPresentException )
					{
					}
				}
				
				declarativeRelationships.EndUpdate();

				this.declarativeRelationships.DataSource = _relationshipDataTable;

			}
			catch( JalviVio.SchemaBuilder.ServerException ex )
			{
				// A server failure during gathering is reported as a connection error, and the
				// grid is left unbound.
				MessageBox.Show(ex.Message, "Database Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

		}

		private void cmdAdd_Click(object sender, EventArgs e)
		{
			SelectedRowsCollection selectedRows = this.declarativeRelationships.Selected.Rows;

			// With nothing selected, the click does nothing and shows no message.
			if( selectedRows.Count > 0 )
			{
				int relationshipCounter = 0;

				foreach( UltraGridRow selectedRow in selectedRows )
				{
					// This relies on the grid row index matching the relationship's position in
					// _relationshipDataTable.Relations.
					RelationshipInfo relationship = _relationshipDataTable.Relations[selectedRow.Index];

					// Each row is added on its own, and a duplicate warns without being counted.
					// For example, three selected rows with one duplicate give one warning, then
					// "2 relationship(s) added."
					try
					{
						_mainForm.ReportDataSet.RelationshipDataTable.AddRow(relationship);
						relationshipCounter++;
					}
					catch( ReportDataRelationshipAlreadyPresentException )
					{
						DisplayRelationshipWarning("Relationship has already been defined and will not be added a second time.");
					}
				}

				MessageBox.Show(string.Format(CultureInfo.InvariantCulture,"{0} relationship(s) added.",relationshipCounter),"Add Declarative Relationships");
				// Clearing the selection makes a second click without a new selection do nothing,
				// rather than warn about every row again.
				this.declarativeRelationships.Selected.Rows.Clear();
			}
		}

		private void cmdExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void declarativeRelationships_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			this.declarativeRelationships.DisplayLayout.AutoFitColumns = true;

			// Column positions come from converting RelationshipDataTableColumns values to int.
			// Four columns are reset to the default style, and JoinType is then hidden.
			this.declarativeRelationships.DisplayLayout.Bands[0].Columns[Convert.ToInt32(RelationshipDataTableColumns.PrimaryColumn,CultureInfo.InvariantCulture)].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Default;
			this.declarativeRelationships.DisplayLayout.Bands[0].Columns[Convert.ToInt32(RelationshipDataTableColumns.Operator,CultureInfo.InvariantCulture)].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Default;
			this.declarativeRelationships.DisplayLayout.Bands[0].Columns[Convert.ToInt32(RelationshipDataTableColumns.ForeignColumn,CultureInfo.InvariantCulture)].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Default;
			this.declarativeRelationships.DisplayLayout.Bands[0].Columns[Convert.ToInt32(RelationshipDataTableColumns.JoinType,CultureInfo.InvariantCulture)].Style = Infragistics.Win.UltraWinGrid.ColumnStyle.Default;

			this.declarativeRelationships.DisplayLayout.Bands[0].Columns[Convert.ToInt32(RelationshipDataTableColumns.JoinType,CultureInfo.InvariantCulture)].Hidden = true;

		}


	}
}
