/*
 * Dialog for defining a join between two tables of the main form's current data source, built from
 * a left table and field, a comparison operator, a right table and field, and a join type. The
 * constructor wires the event handlers, and Load fills the left table list from every schema of
 * the data source. Picking a left table loads its fields and rebuilds the right table list.
 * Picking a right table loads the right fields, and each change rewrites the three join-type
 * captions. On OK the choices become a RelationshipInfo, which the caller reads through
 * Relationship once the dialog returns DialogResult.OK.
 */
using System;
using System.Data.OleDb;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Globalization;

using System.Windows.Forms;

using ADODB;

using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;

using JalviVio.ReportEngine;
using JalviVio.SchemaBuilder;
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;

namespace JalviVio.DataNavigatorInterface.Forms
{
	/// <summary>
	/// Summary description for RelationshipProperties.
	/// </summary>
	public class RelationshipProperties : System.Windows.Forms.Form
	{
		#region FormType enum 
		
		/// <summary>
		/// Chosen by the constructor used: Add starts with the first left table selected, and Edit
		/// preselects every control from an existing relationship and captions the commit button
		/// "&amp;OK".
		/// </summary>
		private enum FormType
		{
			Add,
			Edit
		}

		#endregion

		#region Windows Form Designer generated fields
		private Infragistics.Win.UltraWinTabControl.UltraTabControl ultraTabRelationshipProperties;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.GroupBox groupBoxLeft;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cbLeftTable;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cbLeftDataSource;
		private System.Windows.Forms.ComboBox cbLeftField;
		private System.Windows.Forms.GroupBox groupBoxOperator;
		private System.Windows.Forms.GroupBox groupBoxRight;
		private System.Windows.Forms.ComboBox cbRightField;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbRightTable;
		private System.Windows.Forms.ComboBox cbRightDataSource;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.GroupBox groupBoxRelationshipType;
		private System.Windows.Forms.RadioButton rbInnerJoin;
		private System.Windows.Forms.RadioButton rbLeftOuterJoin;
		private System.Windows.Forms.RadioButton rbRightOuterJoin;
		private System.Windows.Forms.Panel panelPropertiesPageButtons;
		private System.Windows.Forms.Button cmdPropertyCancel;
		private System.Windows.Forms.Panel panelWizardButtons;
		private System.Windows.Forms.Button cmdWizardFinish;
		private System.Windows.Forms.Button cmdWizardNext;
		private System.Windows.Forms.Button cmdWizardBack;
		private System.Windows.Forms.Button cmdWizardCancel;
		private System.Windows.Forms.Button cmdPropertyOk;
		private System.Windows.Forms.ComboBox cbOperator;
		private System.Windows.Forms.HelpProvider helpProvider1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The operator items added here are the strings that Load and cmdPropertyOk_Click match
		/// against the descriptions of the OperatorType values, so they must stay in step with
		/// those descriptions.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.UltraWinTabControl.UltraTab relationshipTab = new Infragistics.Win.UltraWinTabControl.UltraTab();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RelationshipProperties));
			this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupBoxRelationshipType = new System.Windows.Forms.GroupBox();
			this.rbRightOuterJoin = new System.Windows.Forms.RadioButton();
			this.rbLeftOuterJoin = new System.Windows.Forms.RadioButton();
			this.rbInnerJoin = new System.Windows.Forms.RadioButton();
			this.groupBoxRight = new System.Windows.Forms.GroupBox();
			this.cbRightField = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cbRightTable = new System.Windows.Forms.ComboBox();
			this.cbRightDataSource = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.groupBoxOperator = new System.Windows.Forms.GroupBox();
			this.cbOperator = new System.Windows.Forms.ComboBox();
			this.groupBoxLeft = new System.Windows.Forms.GroupBox();
			this.cbLeftField = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbLeftTable = new System.Windows.Forms.ComboBox();
			this.cbLeftDataSource = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.ultraTabRelationshipProperties = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.panelPropertiesPageButtons = new System.Windows.Forms.Panel();
			this.cmdPropertyCancel = new System.Windows.Forms.Button();
			this.cmdPropertyOk = new System.Windows.Forms.Button();
			this.panelWizardButtons = new System.Windows.Forms.Panel();
			this.cmdWizardFinish = new System.Windows.Forms.Button();
			this.cmdWizardNext = new System.Windows.Forms.Button();
			this.cmdWizardBack = new System.Windows.Forms.Button();
			this.cmdWizardCancel = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.ultraTabPageControl2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.groupBoxRelationshipType.SuspendLayout();
			this.groupBoxRight.SuspendLayout();
			this.groupBoxOperator.SuspendLayout();
			this.groupBoxLeft.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraTabRelationshipProperties)).BeginInit();
			this.ultraTabRelationshipProperties.SuspendLayout();
			this.panelPropertiesPageButtons.SuspendLayout();
			this.panelWizardButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// ultraTabPageControl2
			// 
			this.ultraTabPageControl2.Controls.Add(this.panel1);
			this.ultraTabPageControl2.Location = new System.Drawing.Point(1, 23);
			this.ultraTabPageControl2.Name = "ultraTabPageControl2";
			this.ultraTabPageControl2.Size = new System.Drawing.Size(614, 311);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.groupBoxRelationshipType);
			this.panel1.Controls.Add(this.groupBoxRight);
			this.panel1.Controls.Add(this.groupBoxOperator);
			this.panel1.Controls.Add(this.groupBoxLeft);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(616, 328);
			this.panel1.TabIndex = 2;
			// 
			// groupBoxRelationshipType
			// 
			this.groupBoxRelationshipType.Controls.Add(this.rbRightOuterJoin);
			this.groupBoxRelationshipType.Controls.Add(this.rbLeftOuterJoin);
			this.groupBoxRelationshipType.Controls.Add(this.rbInnerJoin);
			this.groupBoxRelationshipType.Location = new System.Drawing.Point(16, 136);
			this.groupBoxRelationshipType.Name = "groupBoxRelationshipType";
			this.groupBoxRelationshipType.Size = new System.Drawing.Size(584, 168);
			this.groupBoxRelationshipType.TabIndex = 5;
			this.groupBoxRelationshipType.TabStop = false;
			this.groupBoxRelationshipType.Text = "Relationship Type";
			// 
			// rbRightOuterJoin
			// 
			this.helpProvider1.SetHelpString(this.rbRightOuterJoin, "Select the type of table relationship.");
			this.rbRightOuterJoin.Location = new System.Drawing.Point(16, 120);
			this.rbRightOuterJoin.Name = "rbRightOuterJoin";
			this.helpProvider1.SetShowHelp(this.rbRightOuterJoin, true);
			this.rbRightOuterJoin.Size = new System.Drawing.Size(552, 40);
			this.rbRightOuterJoin.TabIndex = 2;
			this.rbRightOuterJoin.Text = "ALL records from Right Table and ONLY records from Left Table where Right Field " +
				"equals Left Field. (RIGHT OUTER JOIN)";
			// 
			// rbLeftOuterJoin
			// 
			this.helpProvider1.SetHelpString(this.rbLeftOuterJoin, "Select the type of table relationship.");
			this.rbLeftOuterJoin.Location = new System.Drawing.Point(16, 72);
			this.rbLeftOuterJoin.Name = "rbLeftOuterJoin";
			this.helpProvider1.SetShowHelp(this.rbLeftOuterJoin, true);
			this.rbLeftOuterJoin.Size = new System.Drawing.Size(552, 40);
			this.rbLeftOuterJoin.TabIndex = 1;
			this.rbLeftOuterJoin.Text = "ALL records from Left Table and ONLY records from Right Table where Left Field e" +
				"quals Right Field. (LEFT OUTER JOIN)";
			// 
			// rbInnerJoin
			// 
			this.rbInnerJoin.Checked = true;
			this.helpProvider1.SetHelpString(this.rbInnerJoin, "Select the type of table relationship.");
			this.rbInnerJoin.Location = new System.Drawing.Point(16, 24);
			this.rbInnerJoin.Name = "rbInnerJoin";
			this.helpProvider1.SetShowHelp(this.rbInnerJoin, true);
			this.rbInnerJoin.Size = new System.Drawing.Size(552, 40);
			this.rbInnerJoin.TabIndex = 0;
			this.rbInnerJoin.TabStop = true;
			this.rbInnerJoin.Text = "Only records where Left Field equals Right Field. (INNER JOIN)";
			// 
			// groupBoxRight
			// 
			this.groupBoxRight.Controls.Add(this.cbRightField);
			this.groupBoxRight.Controls.Add(this.label5);
			this.groupBoxRight.Controls.Add(this.cbRightTable);
			this.groupBoxRight.Controls.Add(this.cbRightDataSource);
			this.groupBoxRight.Controls.Add(this.label6);
			this.groupBoxRight.Controls.Add(this.label7);
			this.groupBoxRight.Location = new System.Drawing.Point(360, 8);
			this.groupBoxRight.Name = "groupBoxRight";
			this.groupBoxRight.Size = new System.Drawing.Size(240, 128);
			this.groupBoxRight.TabIndex = 4;
			this.groupBoxRight.TabStop = false;
			this.groupBoxRight.Text = "Right";
			// 
			// cbRightField
			// 
			this.cbRightField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider1.SetHelpString(this.cbRightField, "Select the Field desired from this list box.");
			this.cbRightField.Location = new System.Drawing.Point(72, 91);
			this.cbRightField.Name = "cbRightField";
			this.helpProvider1.SetShowHelp(this.cbRightField, true);
			this.cbRightField.Size = new System.Drawing.Size(160, 21);
			this.cbRightField.TabIndex = 5;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 94);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(80, 15);
			this.label5.TabIndex = 4;
			this.label5.Text = "Field";
			// 
			// cbRightTable
			// 
			this.cbRightTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider1.SetHelpString(this.cbRightTable, "Select the Table desired from this list box.");
			this.cbRightTable.Location = new System.Drawing.Point(72, 56);
			this.cbRightTable.Name = "cbRightTable";
			this.helpProvider1.SetShowHelp(this.cbRightTable, true);
			this.cbRightTable.Size = new System.Drawing.Size(160, 21);
			this.cbRightTable.TabIndex = 3;
			// 
			// cbRightDataSource
			// 
			this.cbRightDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
			this.cbRightDataSource.Enabled = false;
			this.helpProvider1.SetHelpString(this.cbRightDataSource, "This text box shows the name of the currently selected DataSource.");
			this.cbRightDataSource.ItemHeight = 13;
			this.cbRightDataSource.Location = new System.Drawing.Point(72, 21);
			this.cbRightDataSource.Name = "cbRightDataSource";
			this.helpProvider1.SetShowHelp(this.cbRightDataSource, true);
			this.cbRightDataSource.Size = new System.Drawing.Size(160, 21);
			this.cbRightDataSource.TabIndex = 2;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 59);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(80, 15);
			this.label6.TabIndex = 1;
			this.label6.Text = "Table";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 24);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(80, 15);
			this.label7.TabIndex = 0;
			this.label7.Text = "DataSource";
			// 
			// groupBoxOperator
			// 
			this.groupBoxOperator.Controls.Add(this.cbOperator);
			this.groupBoxOperator.Location = new System.Drawing.Point(264, 8);
			this.groupBoxOperator.Name = "groupBoxOperator";
			this.groupBoxOperator.Size = new System.Drawing.Size(88, 128);
			this.groupBoxOperator.TabIndex = 3;
			this.groupBoxOperator.TabStop = false;
			this.groupBoxOperator.Text = "Operator";
			// 
			// cbOperator
			// 
			this.cbOperator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider1.SetHelpString(this.cbOperator, "Select the operator that will be used to describe the relationship between the tw" +
				"o fields.");
			this.cbOperator.Items.AddRange(new object[] {
															"=",
															"<>",
															">",
															">=",
															"<",
															"<="});
			this.cbOperator.Location = new System.Drawing.Point(16, 56);
			this.cbOperator.Name = "cbOperator";
			this.helpProvider1.SetShowHelp(this.cbOperator, true);
			this.cbOperator.Size = new System.Drawing.Size(50, 21);
			this.cbOperator.TabIndex = 4;
			// 
			// groupBoxLeft
			// 
			this.groupBoxLeft.Controls.Add(this.cbLeftField);
			this.groupBoxLeft.Controls.Add(this.label4);
			this.groupBoxLeft.Controls.Add(this.cbLeftTable);
			this.groupBoxLeft.Controls.Add(this.cbLeftDataSource);
			this.groupBoxLeft.Controls.Add(this.label3);
			this.groupBoxLeft.Controls.Add(this.label2);
			this.groupBoxLeft.Location = new System.Drawing.Point(16, 8);
			this.groupBoxLeft.Name = "groupBoxLeft";
			this.groupBoxLeft.Size = new System.Drawing.Size(240, 128);
			this.groupBoxLeft.TabIndex = 2;
			this.groupBoxLeft.TabStop = false;
			this.groupBoxLeft.Text = "Left";
			// 
			// cbLeftField
			// 
			this.cbLeftField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider1.SetHelpString(this.cbLeftField, "Select the Field desired from this list box.");
			this.cbLeftField.Location = new System.Drawing.Point(72, 91);
			this.cbLeftField.Name = "cbLeftField";
			this.helpProvider1.SetShowHelp(this.cbLeftField, true);
			this.cbLeftField.Size = new System.Drawing.Size(160, 21);
			this.cbLeftField.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 94);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(80, 15);
			this.label4.TabIndex = 4;
			this.label4.Text = "Field";
			// 
			// cbLeftTable
			// 
			this.cbLeftTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.helpProvider1.SetHelpString(this.cbLeftTable, "Select the Table desired from this list box.");
			this.cbLeftTable.Location = new System.Drawing.Point(72, 56);
			this.cbLeftTable.Name = "cbLeftTable";
			this.helpProvider1.SetShowHelp(this.cbLeftTable, true);
			this.cbLeftTable.Size = new System.Drawing.Size(160, 21);
			this.cbLeftTable.TabIndex = 3;
			// 
			// cbLeftDataSource
			// 
			this.cbLeftDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
			this.cbLeftDataSource.Enabled = false;
			this.helpProvider1.SetHelpString(this.cbLeftDataSource, "This text box shows the name of the currently selected DataSource.");
			this.cbLeftDataSource.ItemHeight = 13;
			this.cbLeftDataSource.Location = new System.Drawing.Point(72, 21);
			this.cbLeftDataSource.Name = "cbLeftDataSource";
			this.helpProvider1.SetShowHelp(this.cbLeftDataSource, true);
			this.cbLeftDataSource.Size = new System.Drawing.Size(160, 21);
			this.cbLeftDataSource.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 59);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 15);
			this.label3.TabIndex = 1;
			this.label3.Text = "Table";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 15);
			this.label2.TabIndex = 0;
			this.label2.Text = "DataSource";
			// 
			// ultraTabRelationshipProperties
			// 
			this.ultraTabRelationshipProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.ultraTabRelationshipProperties.Controls.Add(this.ultraTabSharedControlsPage1);
			this.ultraTabRelationshipProperties.Controls.Add(this.ultraTabPageControl2);
			this.ultraTabRelationshipProperties.Location = new System.Drawing.Point(5, 5);
			this.ultraTabRelationshipProperties.Name = "ultraTabRelationshipProperties";
			this.ultraTabRelationshipProperties.SharedControlsPage = this.ultraTabSharedControlsPage1;
			this.ultraTabRelationshipProperties.Size = new System.Drawing.Size(618, 337);
			this.ultraTabRelationshipProperties.TabIndex = 0;
			relationshipTab.Key = "Relationship";
			relationshipTab.TabPage = this.ultraTabPageControl2;
			relationshipTab.Text = "Relationship";
			this.ultraTabRelationshipProperties.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
																													  relationshipTab});
			// 
			// ultraTabSharedControlsPage1
			// 
			this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
			this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(614, 311);
			// 
			// panelPropertiesPageButtons
			// 
			this.panelPropertiesPageButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelPropertiesPageButtons.Controls.Add(this.cmdPropertyCancel);
			this.panelPropertiesPageButtons.Controls.Add(this.cmdPropertyOk);
			this.panelPropertiesPageButtons.Location = new System.Drawing.Point(0, 333);
			this.panelPropertiesPageButtons.Name = "panelPropertiesPageButtons";
			this.panelPropertiesPageButtons.Size = new System.Drawing.Size(626, 52);
			this.panelPropertiesPageButtons.TabIndex = 1;
			// 
			// cmdPropertyCancel
			// 
			this.cmdPropertyCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdPropertyCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.helpProvider1.SetHelpString(this.cmdPropertyCancel, "Click this button to discard the changes made and exit the Relationship Propertie" +
				"s dialog.");
			this.cmdPropertyCancel.Location = new System.Drawing.Point(536, 18);
			this.cmdPropertyCancel.Name = "cmdPropertyCancel";
			this.helpProvider1.SetShowHelp(this.cmdPropertyCancel, true);
			this.cmdPropertyCancel.TabIndex = 1;
			this.cmdPropertyCancel.Text = "&Cancel";
			// 
			// cmdPropertyOk
			// 
			this.cmdPropertyOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.helpProvider1.SetHelpString(this.cmdPropertyOk, "Click this button to commit the changes made and exit the Relationship Properties" +
				" dialog.");
			this.cmdPropertyOk.Location = new System.Drawing.Point(448, 18);
			this.cmdPropertyOk.Name = "cmdPropertyOk";
			this.helpProvider1.SetShowHelp(this.cmdPropertyOk, true);
			this.cmdPropertyOk.TabIndex = 0;
			this.cmdPropertyOk.Text = "&Add";
			// 
			// panelWizardButtons
			// 
			this.panelWizardButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelWizardButtons.Controls.Add(this.cmdWizardFinish);
			this.panelWizardButtons.Controls.Add(this.cmdWizardNext);
			this.panelWizardButtons.Controls.Add(this.cmdWizardBack);
			this.panelWizardButtons.Controls.Add(this.cmdWizardCancel);
			this.panelWizardButtons.Location = new System.Drawing.Point(0, 333);
			this.panelWizardButtons.Name = "panelWizardButtons";
			this.panelWizardButtons.Size = new System.Drawing.Size(626, 50);
			this.panelWizardButtons.TabIndex = 2;
			this.panelWizardButtons.Visible = false;
			// 
			// cmdWizardFinish
			// 
			this.cmdWizardFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdWizardFinish.Location = new System.Drawing.Point(534, 16);
			this.cmdWizardFinish.Name = "cmdWizardFinish";
			this.cmdWizardFinish.TabIndex = 3;
			this.cmdWizardFinish.Text = "&Finish";
			// 
			// cmdWizardNext
			// 
			this.cmdWizardNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdWizardNext.Location = new System.Drawing.Point(446, 16);
			this.cmdWizardNext.Name = "cmdWizardNext";
			this.cmdWizardNext.TabIndex = 2;
			this.cmdWizardNext.Text = "&Next >>";
			// 
			// cmdWizardBack
			// 
			this.cmdWizardBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdWizardBack.Location = new System.Drawing.Point(358, 16);
			this.cmdWizardBack.Name = "cmdWizardBack";
			this.cmdWizardBack.TabIndex = 1;
			this.cmdWizardBack.Text = "<< &Back";
			// 
			// cmdWizardCancel
			// 
			this.cmdWizardCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdWizardCancel.Location = new System.Drawing.Point(270, 16);
			this.cmdWizardCancel.Name = "cmdWizardCancel";
			this.cmdWizardCancel.TabIndex = 0;
			this.cmdWizardCancel.Text = "&Cancel";
			// 
			// RelationshipProperties
			// 
			this.AcceptButton = this.cmdPropertyOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdPropertyCancel;
			this.ClientSize = new System.Drawing.Size(625, 384);
			this.Controls.Add(this.ultraTabRelationshipProperties);
			this.Controls.Add(this.panelPropertiesPageButtons);
			this.Controls.Add(this.panelWizardButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RelationshipProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Relationship Properties";
			this.ultraTabPageControl2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.groupBoxRelationshipType.ResumeLayout(false);
			this.groupBoxRight.ResumeLayout(false);
			this.groupBoxOperator.ResumeLayout(false);
			this.groupBoxLeft.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraTabRelationshipProperties)).EndInit();
			this.ultraTabRelationshipProperties.ResumeLayout(false);
			this.panelPropertiesPageButtons.ResumeLayout(false);
			this.panelWizardButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#region Class Constructors 

		/// <summary>
		/// Chains to the Add constructor first so the controls and handlers exist, then switches to
		/// Edit; the order matters because the chained constructor sets _formType to Add.
		/// </summary>
		public RelationshipProperties(DataNavigatorUserInterface mainForm, RelationshipInfo relationshipToEdit) : this(mainForm)
		{
			_relationshipToEdit = relationshipToEdit;
			_formType = FormType.Edit;
		}

		public RelationshipProperties(DataNavigatorUserInterface mainForm)
		{
			// Required for Windows Form Designer support
			this.InitializeComponent();

			// Event handlers (added after the fact)
			this.cmdPropertyCancel.Click += new EventHandler(this.cmdPropertyCancel_Click);
			// Handlers are attached before the operator index is set below, so that assignment
			// already raises cbOperator_SelectedIndexChanged; with no tables chosen yet,
			// UpdateJoinStrings fills the captions from the plain templates with "=".
			this.cbOperator.SelectedIndexChanged += new EventHandler(this.cbOperator_SelectedIndexChanged);
			this.cbLeftTable.SelectedIndexChanged += new EventHandler(this.cbLeftTable_SelectedIndexChanged);
			this.cbLeftField.SelectedIndexChanged += new EventHandler(this.cbLeftField_SelectedIndexChanged);
			this.cbRightTable.SelectedIndexChanged += new EventHandler(this.cbRightTable_SelectedIndexChanged);
			this.cbRightField.SelectedIndexChanged += new EventHandler(this.cbRightField_SelectedIndexChanged);
			this.cmdPropertyOk.Click += new EventHandler(this.cmdPropertyOk_Click);
			this.Load += new EventHandler(RelationshipProperties_Load);

			this.cbOperator.SelectedIndex = 0;

			_relationship = null;
			_mainForm = mainForm;
			_formType = FormType.Add;
		}

		#endregion

		#region Class Fields 

		/// <summary>
		/// Source of the Schema used to load table details and of the DataSourceInfo whose schemas
		/// supply the table lists.
		/// </summary>
		private DataNavigatorUserInterface _mainForm = null;

		/// <summary>
		/// Each collection is kept index-aligned with its combo box's items: entries are added to
		/// both in the same loop and cleared together, because handlers look tables up by the
		/// combo's SelectedIndex.
		/// </summary>
		private TablesCollection _leftTables = new TablesCollection();
		private TablesCollection _rightTables = new TablesCollection();

		/// <summary>
		/// Result of the dialog, assigned only in cmdPropertyOk_Click; stays null after Cancel.
		/// </summary>
		private RelationshipInfo _relationship = null;
		private RelationshipInfo _relationshipToEdit = null;

		private FormType _formType = FormType.Add;

		/// <summary>
		/// The plain templates take only the operator; the full templates take table and field
		/// names in the argument order used by UpdateJoinStrings.
		/// </summary>
		string innerJoinPlainText = "Only records where Left Field {0} Right Field." + Environment.NewLine + "(INNER JOIN)";
		string innerJoinText = "Only records where '{0}.{1}' {2} '{3}.{4}'." + Environment.NewLine + "(INNER JOIN)";

		string leftOuterJoinPlainText = "ALL records from Left Table and ONLY records from Right Table where Left Field {0} Right Field." + Environment.NewLine + "(LEFT OUTER JOIN)";
		string leftOuterJoinText = "ALL records from '{0}' and ONLY records from '{1}' where '{2}' {3} '{4}'." + Environment.NewLine + "(LEFT OUTER JOIN)";

		string rightOuterJoinPlainText = "ALL records from Right Table and ONLY records from Left Table where Right Field {0} Left Field." + Environment.NewLine + "(RIGHT OUTER JOIN)";
		string rightOuterJoinText = "ALL records from '{0}' and ONLY records from '{1}' where '{2}' {3} '{4}'." + Environment.NewLine + "(RIGHT OUTER JOIN)";

		#endregion

		#region Supporting Methods 

		/// <summary>
		/// Shows a warning whose text is a fixed two-line notice, a blank line, then the schema
		/// error's message.
		/// </summary>
		private void DisplayTableLoadSchemaError(string message)
		{
			CultureInfo invariantCulture = CultureInfo.InvariantCulture;

			string strText = string.Format(invariantCulture, @"Error occured when reading database schema.{0}Some or all table information will not be available.{1}{2}", Environment.NewLine, Environment.NewLine, message);
			MessageBox.Show(strText, @"Schema Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Uses the named templates only when all four table and field texts are non-empty,
		/// otherwise the generic ones. Example: Orders.CustomerId = Customers.Id gives "Only
		/// records where 'Orders.CustomerId' = 'Customers.Id'." for the inner join and "ALL records
		/// from 'Orders' and ONLY records from 'Customers' where 'CustomerId' = 'Id'." for the left
		/// outer join; the right outer text swaps the two sides.
		/// </summary>
		private void UpdateJoinStrings()
		{
			if ((this.cbLeftTable.Text.Length > 0) && (this.cbLeftField.Text.Length > 0)
				&& (this.cbRightTable.Text.Length > 0) && (this.cbRightField.Text.Length > 0))
			{
				CultureInfo invariantCulture = CultureInfo.InvariantCulture;

				//
				// N.B. The order of the parameters to be substituted is
				//		important here - the JOIN strings will not be correct
				//		unless the order is set up as below.
				//

				//
				// Inner Join
				//
				this.rbInnerJoin.Text = string.Format(invariantCulture, this.innerJoinText, this.cbLeftTable.Text, this.cbLeftField.Text, this.cbOperator.Text, this.cbRightTable.Text, this.cbRightField.Text);

				//
				// Left Outer Join
				//
				this.rbLeftOuterJoin.Text = string.Format(invariantCulture, this.leftOuterJoinText, this.cbLeftTable.Text, this.cbRightTable.Text, this.cbLeftField.Text, this.cbOperator.Text, this.cbRightField.Text);

				//
				// Right Outer Join
				//
				this.rbRightOuterJoin.Text = string.Format(invariantCulture, this.rightOuterJoinText, this.cbRightTable.Text, this.cbLeftTable.Text, this.cbRightField.Text, this.cbOperator.Text, this.cbLeftField.Text);
			}
			else
			{
				CultureInfo invariantCulture = CultureInfo.InvariantCulture;

				//
				// Inner Join
				//
				this.rbInnerJoin.Text = string.Format(invariantCulture, this.innerJoinPlainText, this.cbOperator.Text);

				//
				// Left Outer Join
				//
				this.rbLeftOuterJoin.Text = string.Format(invariantCulture, this.leftOuterJoinPlainText, this.cbOperator.Text);

				//
				// Right Outer Join
				//
				this.rbRightOuterJoin.Text = string.Format(invariantCulture, this.rightOuterJoinPlainText, this.cbOperator.Text);
			}
		}

		#endregion

		#region Event Handlers 

		/// <summary>
		/// The designer gives this button DialogResult.Cancel, so closing here leaves Relationship
		/// null.
		/// </summary>
		private void cmdPropertyCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Looks up the chosen table in _leftTables by combo index and calls schema.GetTableInfo on
		/// it before reading its Fields. Clearing a list resets its selection to -1, so each later
		/// assignment of index 0 raises that combo's handler again.
		/// </summary>
		private void cbLeftTable_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Schema schema = this._mainForm.Schema;
			TableInfo tableInfo = null;
			
			try
			{
				tableInfo = this._leftTables[this.cbLeftTable.SelectedIndex];

				schema.GetTableInfo(tableInfo);

				this.cbLeftField.Items.Clear();
				foreach (FieldInfo fieldInfo in tableInfo.Fields)
				{
					this.cbLeftField.Items.Add(fieldInfo.Name);
				}
				this.cbLeftField.SelectedIndex = 0;

				// The right list is rebuilt from every schema, leaving out tables whose TableName
				// equals the left one, so a table is never joined to itself here.
				this.cbRightTable.Items.Clear();
				this._rightTables.Clear();
				foreach (SchemaInfo schemaInfo in this._mainForm.DataSourceInfo.Database.Schemas)
				{
					foreach (TableInfo tableInfo2 in schemaInfo.Tables)
					{
						if (tableInfo2.TableName != tableInfo.TableName)
						{
							this.cbRightTable.Items.Add(tableInfo2.TableName.Name);
							this._rightTables.Add(tableInfo2);
						}
					}					
				}
				if (this.cbRightTable.Items.Count > 0)
				{
					// Raises cbRightTable_SelectedIndexChanged, which loads the right fields for
					// the new first entry.
					this.cbRightTable.SelectedIndex = 0;
				}

				this.UpdateJoinStrings();
			}
			catch (ServerException serverError)
			{
				// Server and schema errors are reported and the lists are left as filled so far;
				// other exceptions are not caught here.
				MessageBox.Show(serverError.Message, @"Database Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (SchemaErrorException schemaError)
			{
				this.DisplayTableLoadSchemaError(schemaError.Message);
			}	
		}

		/// <summary>
		/// Same steps as the left-table handler for the right side, without touching the left
		/// lists.
		/// </summary>
		private void cbRightTable_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Schema schema = this._mainForm.Schema;
			TableInfo tableInfo = null;
			
			try
			{
				tableInfo = this._rightTables[this.cbRightTable.SelectedIndex];

				schema.GetTableInfo(tableInfo);

				this.cbRightField.Items.Clear();
				foreach (FieldInfo fieldInfo in tableInfo.Fields)
				{
					this.cbRightField.Items.Add(fieldInfo.Name);
				}
				this.cbRightField.SelectedIndex = 0;

				this.UpdateJoinStrings();
			}
			catch (ServerException serverError)
			{
				MessageBox.Show(serverError.Message, @"Database Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (SchemaErrorException schemaError)
			{
				this.DisplayTableLoadSchemaError(schemaError.Message);
			}	
		}

		/// <summary>
		/// The ApplicationException thrown here leaves the Load handler when no data source is
		/// selected; the left list then receives every table of every schema in the data source, in
		/// schema order.
		/// </summary>
		private void RelationshipProperties_Load(object sender, System.EventArgs e)
		{
			if (this._mainForm.DataSourceInfo == null)
			{
				throw new ApplicationException("Select a DataSource prior to adding a relationship.");
			}

			this.cbLeftDataSource.Text = this._mainForm.DataSourceInfo.Name;
			this.cbRightDataSource.Text = this._mainForm.DataSourceInfo.Name;

			foreach (SchemaInfo schemaInfo in this._mainForm.DataSourceInfo.Database.Schemas)
			{
				foreach (TableInfo tableInfo in schemaInfo.Tables)
				{
					this.cbLeftTable.Items.Add(tableInfo.TableName.Name);
					this._leftTables.Add(tableInfo);
				}								
			}

			if (this._formType == FormType.Edit)
			{
				this.cmdPropertyOk.Text = "&OK";

				// The stored left table is found by name only; if it is absent the form refuses to
				// load.
				if (!this.cbLeftTable.Items.Contains(this._relationshipToEdit.PrimaryColumn.TableName.Name))
				{
					throw new ApplicationException("Table described by stored relationship does not exist.  Please delete this relationship and re-create or re-import.");
				}
				
				if (this._relationshipToEdit.JoinType == JoinType.InnerJoin)
				{
					this.rbInnerJoin.Checked = true;
				}
				else if (this._relationshipToEdit.JoinType == JoinType.LeftOuterJoin)
				{
					this.rbLeftOuterJoin.Checked = true;
				}
				else if (this._relationshipToEdit.JoinType == JoinType.RightOuterJoin)
				{
					this.rbRightOuterJoin.Checked = true;
				}

				// Selections are applied in cascade order: the left table first, because its
				// handler rebuilds the left fields and the whole right table list, then the left
				// field, then the right table, whose handler replaces the right fields, then the
				// right field. Setting a field before its table would be overwritten.
				this.cbOperator.SelectedItem = EnumUtility.GetDescription(this._relationshipToEdit.OperatorType);
				this.cbLeftTable.SelectedItem = this._relationshipToEdit.PrimaryColumn.TableName.Name;
				this.cbLeftField.SelectedItem = this._relationshipToEdit.PrimaryColumn.Name;
				this.cbRightTable.SelectedItem = this._relationshipToEdit.ForeignColumn.TableName.Name;
				this.cbRightField.SelectedItem = this._relationshipToEdit.ForeignColumn.Name;
			}
			else
			{
				// Raises cbLeftTable_SelectedIndexChanged, which selects the first field, the
				// first right table and, through it, the first right field.
				this.cbLeftTable.SelectedIndex = 0;
				this.cmdPropertyOk.Text = "&Add";
			}
		}

		private void cmdPropertyOk_Click(object sender, System.EventArgs e)
		{
			// Tables come from the index-aligned collections, so the combos and collections must
			// not have drifted apart.
			TableInfo sourceTableInfo = this._leftTables[this.cbLeftTable.SelectedIndex];
			TableInfo destinationTableInfo = this._rightTables[this.cbRightTable.SelectedIndex];

			// Every relationship built here is UserDefined; the join type defaults to inner and
			// the operator to Equals when nothing below matches.
			RelationshipType relationshipType = RelationshipType.UserDefined;

			OperatorType operatorType = OperatorType.Equals;
			JoinType joinType = JoinType.InnerJoin;

			if (this.rbInnerJoin.Checked)
			{
				joinType = JoinType.InnerJoin;
			}
			else if (this.rbLeftOuterJoin.Checked)
			{
				joinType = JoinType.LeftOuterJoin;
			}
			else if (this.rbRightOuterJoin.Checked)
			{
				joinType = JoinType.RightOuterJoin;
			}

			// Picks the first OperatorType whose description equals the selected operator text.
			foreach (Enum enumValue in Enum.GetValues(typeof(OperatorType)))
			{
				if (EnumUtility.GetDescription(enumValue) == this.cbOperator.SelectedItem.ToString())
				{
					operatorType = (OperatorType)enumValue;
					break;
				}
			}

			// Gets a fresh GUID string as its id each time; the left side is passed as the primary
			// column and the right side as the foreign column, matching how Load reads them back
			// in Edit mode.
			this._relationship = new RelationshipInfo(Guid.NewGuid().ToString(), 
				sourceTableInfo.TableName.Catalog, sourceTableInfo.TableName.Schema, sourceTableInfo.TableName.Name, this.cbLeftField.SelectedItem.ToString(),
				destinationTableInfo.TableName.Catalog, destinationTableInfo.TableName.Schema, destinationTableInfo.TableName.Name, this.cbRightField.SelectedItem.ToString(),
				relationshipType, joinType, operatorType);

			// Setting DialogResult before Close lets the caller tell a commit from a cancel.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#endregion

		#region Class Properties 

		/// <summary>
		/// Null until OK has been clicked.
		/// </summary>
		public RelationshipInfo Relationship
		{
			get { return this._relationship; }
		}
		
		#endregion

		/// <summary>
		/// Operator and field changes only refresh the join-type captions; no schema access happens
		/// here.
		/// </summary>
		private void cbOperator_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.UpdateJoinStrings();
		}

		private void cbLeftField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.UpdateJoinStrings();
		}

		private void cbRightField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.UpdateJoinStrings();
		}
	}
}
