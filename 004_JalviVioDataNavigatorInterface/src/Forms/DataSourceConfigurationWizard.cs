/*
 * Runs a three-page modal wizard that collects a data source's name, database server type and
 * connection string, and returns them as a new DataSourceInfo. The tab control holds the
 * properties page, the connection-method page and the connection-string page. Next checks the
 * current page before moving on, Back moves without checks, and the window title follows the
 * active tab index. The connection string comes either from a free-text box or from a data link
 * dialog. The data link result is kept unmasked in _dataLinkConnectionString and shown with
 * password values masked. Finish and Test Connection both build through CreateDataSourceInfo, and
 * when an existing DataSourceInfo is passed in, Load prefills every field and opens on the last
 * page.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTree;
using JalviVio.BEL;
using JalviVio.ReportEngine;
using JalviVio.DataNavigatorInterface.Controls;
using System.Globalization;
using ADODB;
using MSDASC;
using JalviVio.SchemaBuilder;


namespace JalviVio.DataNavigatorInterface.Forms
{
	public class DataSourceConfigurationWizard : System.Windows.Forms.Form
	{
        /// <summary>
        /// Tab indices compared against ActiveTab.Index; the values must match the order in which
        /// InitializeComponent adds the three tabs, or validation and group-box switching act on
        /// the wrong page.
        /// </summary>
        private enum Tabs
        {
            Properties = 0,
            ConnectionStringType = 1,
            ConnectionString = 2
        }

		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage2;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl utcDataSourceInfo;
		private System.Windows.Forms.Button bFinish;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bNext;
		private System.Windows.Forms.Button bBack;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cbDataSourceProvider;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbDataSourceName;
		private System.Windows.Forms.Label label1;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl3;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.RadioButton rbUseDataLinkWizard;
		private System.Windows.Forms.RadioButton rbUserConnectionString;
        private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label12;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl4;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.TextBox tbDataLinkConnectionString;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Button bLaunchDataLinkWizard;
		private System.Windows.Forms.GroupBox gbDataLinkConnectionString;
		private System.Windows.Forms.GroupBox gbUserConnectionString;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button bTestConnection;
		private System.Windows.Forms.TextBox tbConnectionString;
		private System.Windows.Forms.Button bEditSqlDelimiters;
		private System.Windows.Forms.Button bEditSqlDelimiters2;
		private System.Windows.Forms.CheckBox chkPureODBC;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Main window; supplies the current DataSourceInfo used to preselect a provider and the
		/// data source tree scanned for duplicate names.
		/// </summary>
		private DataNavigatorUserInterface _mainForm = null;
        /// <summary>
        /// Unmasked string from the last accepted data link dialog; the text box only shows a
        /// masked copy, so this field is what gets validated and saved. Empty means no data link
        /// has been built yet.
        /// </summary>
        private string _dataLinkConnectionString = string.Empty;
        /// <summary>
        /// Assigned only by a successful Finish, so it stays null when the dialog is cancelled or
        /// closed otherwise.
        /// </summary>
        private JalviVio.BEL.DataSourceInfo _updatedDataSourceInfo = null;
        /// <summary>
        /// Null in create mode; in edit mode it is the source being edited, used to prefill the
        /// fields, seed the delimiter editor and exclude itself from the duplicate-name check.
        /// </summary>
        private JalviVio.BEL.DataSourceInfo _originalDataSourceInfo = null;
        /// <summary>
        /// Delimiters loaded from the edited source or chosen in the editor; while null,
        /// CreateDataSourceInfo fills in the provider defaults.
        /// </summary>
        private JalviVio.BEL.SqlDelimiters _sqlDelimiters = null; 

        /// <summary>
        /// Indexed by ActiveTab.Index, so it needs one entry per tab in tab order.
        /// </summary>
        private string[] _wizardPanelFormTitle = { "DataSource Configuration Wizard - Step 1 of 3", 
                                                   "DataSource Configuration Wizard - Step 2 of 3",
                                                   "DataSource Configuration Wizard - Step 3 of 3"};
      
		/// <summary>
		/// Only creates and wires the controls; nothing is filled in until the Load handler runs.
		/// </summary>
		public DataSourceConfigurationWizard(DataNavigatorUserInterface mainForm, JalviVio.BEL.DataSourceInfo originalDataSourceInfo)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_mainForm = mainForm;
            _originalDataSourceInfo = originalDataSourceInfo;

            this.bBack.Click += new System.EventHandler(this.bBack_Click);
            this.bNext.Click += new System.EventHandler(this.bNext_Click);
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            this.bFinish.Click += new System.EventHandler(this.bFinish_Click);
            this.bTestConnection.Click += new System.EventHandler(this.bTestConnection_Click);
            this.bLaunchDataLinkWizard.Click += new System.EventHandler(this.bLaunchDataLinkWizard_Click);
            this.Load += new System.EventHandler(this.DataSourceConfiguration_Load);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released, and only when called from Dispose rather than
			// a finalizer.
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
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DataSourceConfigurationWizard));
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cbDataSourceProvider = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbDataSourceName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ultraTabPageControl3 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.rbUserConnectionString = new System.Windows.Forms.RadioButton();
            this.rbUseDataLinkWizard = new System.Windows.Forms.RadioButton();
            this.label11 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.ultraTabPageControl4 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.gbDataLinkConnectionString = new System.Windows.Forms.GroupBox();
            this.bEditSqlDelimiters = new System.Windows.Forms.Button();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.tbDataLinkConnectionString = new System.Windows.Forms.TextBox();
            this.bLaunchDataLinkWizard = new System.Windows.Forms.Button();
            this.gbUserConnectionString = new System.Windows.Forms.GroupBox();
            this.chkPureODBC = new System.Windows.Forms.CheckBox();
            this.bEditSqlDelimiters2 = new System.Windows.Forms.Button();
            this.label18 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.bTestConnection = new System.Windows.Forms.Button();
            this.tbConnectionString = new System.Windows.Forms.TextBox();
            this.bFinish = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.bNext = new System.Windows.Forms.Button();
            this.bBack = new System.Windows.Forms.Button();
            this.utcDataSourceInfo = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage2 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.ultraTabPageControl1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.ultraTabPageControl3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.ultraTabPageControl4.SuspendLayout();
            this.gbDataLinkConnectionString.SuspendLayout();
            this.gbUserConnectionString.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utcDataSourceInfo)).BeginInit();
            this.utcDataSourceInfo.SuspendLayout();
            this.ultraTabSharedControlsPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Controls.Add(this.groupBox1);
            this.ultraTabPageControl1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(463, 365);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.cbDataSourceProvider);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbDataSourceName);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(16, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(432, 296);
            this.groupBox1.TabIndex = 21;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "DataSource Properties";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(13, 240);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(393, 40);
            this.label12.TabIndex = 27;
            this.label12.Text = "Note: To see additional information about a configuration option on this panel, " +
                "click on the question mark icon in the upper right hand corner then click on con" +
                "figuration option text.";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(13, 24);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(412, 40);
            this.label7.TabIndex = 22;
            this.label7.Text = "SolmeTra needs to be given some information about your DataSource. On this pane" +
                "l, please enter a name that will be used to identify the DataSource you are crea" +
                "ting. Also, enter the type of Database Server you will be connecting to.";
            // 
            // label6
            // 
            this.helpProvider1.SetHelpString(this.label6, "Database Server Type gives a hint to SolmeTra about what type of Database it is c" +
                    "onnecting to.  This will be used to take advantage of database specific functiona" +
                    "lity.  If you do not see your Database Server listed below, you can select Gener" +
                    "ic.  Generic will allow to connect to your Database Server, but will not provide" +
                    " additional functionality.");
            this.label6.Location = new System.Drawing.Point(13, 160);
            this.label6.Name = "label6";
            this.helpProvider1.SetShowHelp(this.label6, true);
            this.label6.Size = new System.Drawing.Size(368, 16);
            this.label6.TabIndex = 25;
            this.label6.Text = "What type of database server do you wish to use to generate reports?";
            // 
            // label5
            // 
            this.helpProvider1.SetHelpString(this.label5, "Enter the name of your DataSource in this text box.");
            this.label5.Location = new System.Drawing.Point(13, 96);
            this.label5.Name = "label5";
            this.helpProvider1.SetShowHelp(this.label5, true);
            this.label5.Size = new System.Drawing.Size(280, 16);
            this.label5.TabIndex = 23;
            this.label5.Text = "What do you want your DataSource to be called?";
            // 
            // cbDataSourceProvider
            // 
            this.cbDataSourceProvider.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.helpProvider1.SetHelpString(this.cbDataSourceProvider, @"Database Server Type gives a hint to SolmeTra about what type of Database it is connecting to.  This will be used to take advantage of database specific functionality.  If you do not see your Database Server listed below, you can select Generic.  Generic will allow to connect to your Database Server, but will not provide additional functionality.");
            this.cbDataSourceProvider.Location = new System.Drawing.Point(144, 184);
            this.cbDataSourceProvider.Name = "cbDataSourceProvider";
            this.helpProvider1.SetShowHelp(this.cbDataSourceProvider, true);
            this.cbDataSourceProvider.Size = new System.Drawing.Size(240, 21);
            this.cbDataSourceProvider.TabIndex = 1;
            // 
            // label2
            // 
            this.helpProvider1.SetHelpString(this.label2, "Database Server Type gives a hint to SolmeTra about what type of Database it is c" +
                    "onnecting to.  This will be used to take advantage of database specific functiona" +
                    "lity.  If you do not see your Database Server listed below, you can select Gener" +
                    "ic.  Generic will allow to connect to your Database Server, but will not provide" +
                    " additional functionality.");
            this.label2.Location = new System.Drawing.Point(13, 187);
            this.label2.Name = "label2";
            this.helpProvider1.SetShowHelp(this.label2, true);
            this.label2.Size = new System.Drawing.Size(120, 16);
            this.label2.TabIndex = 26;
            this.label2.Text = "Database Server Type";
            // 
            // tbDataSourceName
            // 
            this.helpProvider1.SetHelpString(this.tbDataSourceName, "Enter the name of your DataSource in this text box.");
            this.tbDataSourceName.Location = new System.Drawing.Point(144, 120);
            this.tbDataSourceName.MaxLength = 256;
            this.tbDataSourceName.Name = "tbDataSourceName";
            this.helpProvider1.SetShowHelp(this.tbDataSourceName, true);
            this.tbDataSourceName.Size = new System.Drawing.Size(240, 20);
            this.tbDataSourceName.TabIndex = 0;
            this.tbDataSourceName.Text = "";
            // 
            // label1
            // 
            this.helpProvider1.SetHelpString(this.label1, "Enter the name of your DataSource in this text box.");
            this.label1.Location = new System.Drawing.Point(13, 120);
            this.label1.Name = "label1";
            this.helpProvider1.SetShowHelp(this.label1, true);
            this.label1.Size = new System.Drawing.Size(112, 16);
            this.label1.TabIndex = 24;
            this.label1.Text = "DataSource Name";
            // 
            // ultraTabPageControl3
            // 
            this.ultraTabPageControl3.Controls.Add(this.groupBox3);
            this.ultraTabPageControl3.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl3.Name = "ultraTabPageControl3";
            this.ultraTabPageControl3.Size = new System.Drawing.Size(463, 365);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.rbUserConnectionString);
            this.groupBox3.Controls.Add(this.rbUseDataLinkWizard);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Location = new System.Drawing.Point(16, 16);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(432, 296);
            this.groupBox3.TabIndex = 31;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Connection String Type";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(16, 240);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(392, 40);
            this.label10.TabIndex = 35;
            this.label10.Text = "Note: To see additional information about a configuration option on this panel, " +
                "click on the question mark icon in the upper right hand corner then click on con" +
                "figuration option text.";
            // 
            // rbUserConnectionString
            // 
            this.helpProvider1.SetHelpString(this.rbUserConnectionString, "If you already know your Connection String, you can provide that Connection Strin" +
                    "g directly to SolmeTra.");
            this.rbUserConnectionString.Location = new System.Drawing.Point(16, 176);
            this.rbUserConnectionString.Name = "rbUserConnectionString";
            this.helpProvider1.SetShowHelp(this.rbUserConnectionString, true);
            this.rbUserConnectionString.Size = new System.Drawing.Size(240, 32);
            this.rbUserConnectionString.TabIndex = 1;
            this.rbUserConnectionString.Text = "Use a user generated connection string.  (Advanced Configuration)";
            // 
            // rbUseDataLinkWizard
            // 
            this.rbUseDataLinkWizard.Checked = true;
            this.helpProvider1.SetHelpString(this.rbUseDataLinkWizard, "SolmeTra can use the SolmeTra wizard to help you create a Connection String.  Th" +
                    "is wizard will guide you through entering information about where your Database " +
                    "Server resides and how you want to connect to the Server.  Once you have complet" +
                    "ed the wizard, the Connection String that has been built will be used by SolmeTra.");
            this.rbUseDataLinkWizard.Location = new System.Drawing.Point(16, 136);
            this.rbUseDataLinkWizard.Name = "rbUseDataLinkWizard";
            this.helpProvider1.SetShowHelp(this.rbUseDataLinkWizard, true);
            this.rbUseDataLinkWizard.Size = new System.Drawing.Size(320, 40);
            this.rbUseDataLinkWizard.TabIndex = 0;
            this.rbUseDataLinkWizard.TabStop = true;
            this.rbUseDataLinkWizard.Text = "Use the &Data Link wizard to generate a connection string.  (Recommended Configura" +
                "tion)";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(16, 104);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(408, 32);
            this.label11.TabIndex = 34;
            this.label11.Text = "Which method would you like to use to provide SolmeTra with a Connection String" +
                "?";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(24, 54);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(384, 26);
            this.label9.TabIndex = 33;
            this.label9.Text = "A Connection String is a list of parameters that tells SolmeTra how to connect t" +
                "o your Database Server.";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(16, 24);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(408, 32);
            this.label8.TabIndex = 32;
            this.label8.Text = "SolmeTra must be provided with a Connection String.  On this panel, please choo" +
                "se what method you will use to provide a Connection String.";
            // 
            // ultraTabPageControl4
            // 
            this.ultraTabPageControl4.Controls.Add(this.gbDataLinkConnectionString);
            this.ultraTabPageControl4.Controls.Add(this.gbUserConnectionString);
            this.ultraTabPageControl4.Controls.Add(this.bFinish);
            this.ultraTabPageControl4.Controls.Add(this.bCancel);
            this.ultraTabPageControl4.Controls.Add(this.bNext);
            this.ultraTabPageControl4.Controls.Add(this.bBack);
            this.ultraTabPageControl4.Location = new System.Drawing.Point(0, 0);
            this.ultraTabPageControl4.Name = "ultraTabPageControl4";
            this.ultraTabPageControl4.Size = new System.Drawing.Size(463, 365);
            // 
            // gbDataLinkConnectionString
            // 
            this.gbDataLinkConnectionString.Controls.Add(this.bEditSqlDelimiters);
            this.gbDataLinkConnectionString.Controls.Add(this.label17);
            this.gbDataLinkConnectionString.Controls.Add(this.label16);
            this.gbDataLinkConnectionString.Controls.Add(this.label15);
            this.gbDataLinkConnectionString.Controls.Add(this.label14);
            this.gbDataLinkConnectionString.Controls.Add(this.label13);
            this.gbDataLinkConnectionString.Controls.Add(this.tbDataLinkConnectionString);
            this.gbDataLinkConnectionString.Controls.Add(this.bLaunchDataLinkWizard);
            this.gbDataLinkConnectionString.Location = new System.Drawing.Point(16, 16);
            this.gbDataLinkConnectionString.Name = "gbDataLinkConnectionString";
            this.gbDataLinkConnectionString.Size = new System.Drawing.Size(432, 296);
            this.gbDataLinkConnectionString.TabIndex = 45;
            this.gbDataLinkConnectionString.TabStop = false;
            this.gbDataLinkConnectionString.Text = "DataSource Connection String";
            // 
            // bEditSqlDelimiters
            // 
            this.helpProvider1.SetHelpString(this.bEditSqlDelimiters, "Click on this button to edit the delimiters used to generate the SQL statements.");
            this.bEditSqlDelimiters.Location = new System.Drawing.Point(240, 144);
            this.bEditSqlDelimiters.Name = "bEditSqlDelimiters";
            this.helpProvider1.SetShowHelp(this.bEditSqlDelimiters, true);
            this.bEditSqlDelimiters.Size = new System.Drawing.Size(168, 24);
            this.bEditSqlDelimiters.TabIndex = 3;
            this.bEditSqlDelimiters.Text = "&Edit SQL Delimiters...";
            this.bEditSqlDelimiters.Click += new System.EventHandler(this.bEditSqlDelimiters_Click);
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(24, 44);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(392, 52);
            this.label17.TabIndex = 47;
            this.label17.Text = "The Data Link wizard will guide you through entering information about where you" +
                "r Database Server resides and how you want to connect to the Server.  Once you ha" +
                "ve completed the wizard it will generate a Connection String which will be used " +
                "by your DataSource.";
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(16, 240);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(392, 40);
            this.label16.TabIndex = 50;
            this.label16.Text = "Note: To see additional information about a configuration option on this panel, " +
                "click on the question mark icon in the upper right hand corner then click on con" +
                "figuration option.";
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(16, 104);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(408, 32);
            this.label15.TabIndex = 48;
            this.label15.Text = "Click the Launch Data Link wizard button to create (or edit) your connection stri" +
                "ng.";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(8, 24);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(416, 24);
            this.label14.TabIndex = 46;
            this.label14.Text = "On this panel, use the Data Link wizard to create (or edit) your connection strin" +
                "g.";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(24, 184);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(264, 16);
            this.label13.TabIndex = 49;
            this.label13.Text = "Connection string generated by Data Link wizard:";
            // 
            // tbDataLinkConnectionString
            // 
            this.helpProvider1.SetHelpString(this.tbDataLinkConnectionString, "This text box displays the Connection String generated by the Data Link wizard.  " +
                    "If you have chosen to specify your password it will be not be shown in plaintext" +
                    ".  When you save this DataSource, the entire Connection String will be encrypted" +
                    ".");
            this.tbDataLinkConnectionString.Location = new System.Drawing.Point(24, 200);
            this.tbDataLinkConnectionString.Name = "tbDataLinkConnectionString";
            this.tbDataLinkConnectionString.ReadOnly = true;
            this.helpProvider1.SetShowHelp(this.tbDataLinkConnectionString, true);
            this.tbDataLinkConnectionString.Size = new System.Drawing.Size(384, 20);
            this.tbDataLinkConnectionString.TabIndex = 3;
            this.tbDataLinkConnectionString.TabStop = false;
            this.tbDataLinkConnectionString.Text = "";
            // 
            // bLaunchDataLinkWizard
            // 
            this.helpProvider1.SetHelpString(this.bLaunchDataLinkWizard, "Click on this button to launch the Data Link Wizard and create (or edit) your Con" +
                    "nection String.");
            this.bLaunchDataLinkWizard.Location = new System.Drawing.Point(24, 144);
            this.bLaunchDataLinkWizard.Name = "bLaunchDataLinkWizard";
            this.helpProvider1.SetShowHelp(this.bLaunchDataLinkWizard, true);
            this.bLaunchDataLinkWizard.Size = new System.Drawing.Size(168, 24);
            this.bLaunchDataLinkWizard.TabIndex = 2;
            this.bLaunchDataLinkWizard.Text = "&Launch Data Link wizard...";
            // 
            // gbUserConnectionString
            // 
            this.gbUserConnectionString.Controls.Add(this.chkPureODBC);
            this.gbUserConnectionString.Controls.Add(this.bEditSqlDelimiters2);
            this.gbUserConnectionString.Controls.Add(this.label18);
            this.gbUserConnectionString.Controls.Add(this.label3);
            this.gbUserConnectionString.Controls.Add(this.label4);
            this.gbUserConnectionString.Controls.Add(this.bTestConnection);
            this.gbUserConnectionString.Controls.Add(this.tbConnectionString);
            this.gbUserConnectionString.Location = new System.Drawing.Point(16, 16);
            this.gbUserConnectionString.Name = "gbUserConnectionString";
            this.gbUserConnectionString.Size = new System.Drawing.Size(432, 296);
            this.gbUserConnectionString.TabIndex = 41;
            this.gbUserConnectionString.TabStop = false;
            this.gbUserConnectionString.Text = "DataSource Connection String";
            // 
            // chkPureODBC
            // 
            this.chkPureODBC.Location = new System.Drawing.Point(24, 168);
            this.chkPureODBC.Name = "chkPureODBC";
            this.chkPureODBC.TabIndex = 3;
            this.chkPureODBC.Text = "Use ODBC";
            // 
            // bEditSqlDelimiters2
            // 
            this.helpProvider1.SetHelpString(this.bEditSqlDelimiters2, "Click on this button to edit the delimiters used to generate the SQL statements.");
            this.bEditSqlDelimiters2.Location = new System.Drawing.Point(240, 136);
            this.bEditSqlDelimiters2.Name = "bEditSqlDelimiters2";
            this.helpProvider1.SetShowHelp(this.bEditSqlDelimiters2, true);
            this.bEditSqlDelimiters2.Size = new System.Drawing.Size(168, 24);
            this.bEditSqlDelimiters2.TabIndex = 2;
            this.bEditSqlDelimiters2.Text = "&Edit SQL Delimiters...";
            this.bEditSqlDelimiters2.Click += new System.EventHandler(this.bEditSqlDelimiters2_Click);
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(8, 24);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(408, 24);
            this.label18.TabIndex = 42;
            this.label18.Text = "On this panel, please enter your User generated Connection String.";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 240);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(392, 40);
            this.label3.TabIndex = 44;
            this.label3.Text = "Note: To see additional information about a configuration option on this panel, " +
                "click on the question mark icon in the upper right hand corner then click on con" +
                "figuration option text.";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(24, 80);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(208, 16);
            this.label4.TabIndex = 43;
            this.label4.Text = "Enter User generated Connection String";
            // 
            // bTestConnection
            // 
            this.helpProvider1.SetHelpString(this.bTestConnection, "Click on this button to test your Connection String.  Testing the Connection Stri" +
                    "ng will confirm that the User generated Connection String has been built correct" +
                    "ly and is supplying SolmeTra with sufficient information to connect to your Dat" +
                    "abase Server.");
            this.bTestConnection.Location = new System.Drawing.Point(24, 136);
            this.bTestConnection.Name = "bTestConnection";
            this.helpProvider1.SetShowHelp(this.bTestConnection, true);
            this.bTestConnection.Size = new System.Drawing.Size(168, 23);
            this.bTestConnection.TabIndex = 1;
            this.bTestConnection.Text = "&Test Connection";
            // 
            // tbConnectionString
            // 
            this.helpProvider1.SetHelpString(this.tbConnectionString, "Enter your User generated Connection String in this text box.");
            this.tbConnectionString.Location = new System.Drawing.Point(24, 104);
            this.tbConnectionString.MaxLength = 512;
            this.tbConnectionString.Name = "tbConnectionString";
            this.helpProvider1.SetShowHelp(this.tbConnectionString, true);
            this.tbConnectionString.Size = new System.Drawing.Size(384, 20);
            this.tbConnectionString.TabIndex = 0;
            this.tbConnectionString.Text = "";
            // 
            // bFinish
            // 
            this.bFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bFinish.Location = new System.Drawing.Point(374, 327);
            this.bFinish.Name = "bFinish";
            this.bFinish.Size = new System.Drawing.Size(80, 27);
            this.bFinish.TabIndex = 13;
            this.bFinish.Text = "&Finish";
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(111, 327);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(79, 27);
            this.bCancel.TabIndex = 10;
            this.bCancel.Text = "&Cancel";
            // 
            // bNext
            // 
            this.bNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bNext.Location = new System.Drawing.Point(287, 327);
            this.bNext.Name = "bNext";
            this.bNext.Size = new System.Drawing.Size(78, 27);
            this.bNext.TabIndex = 12;
            this.bNext.Text = "&Next >";
            this.bNext.Click += new System.EventHandler(this.bNext_Click_1);
            // 
            // bBack
            // 
            this.bBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bBack.Location = new System.Drawing.Point(199, 327);
            this.bBack.Name = "bBack";
            this.bBack.Size = new System.Drawing.Size(78, 27);
            this.bBack.TabIndex = 11;
            this.bBack.Text = "< &Back";
            // 
            // utcDataSourceInfo
            // 
            this.utcDataSourceInfo.Controls.Add(this.ultraTabSharedControlsPage2);
            this.utcDataSourceInfo.Controls.Add(this.ultraTabPageControl1);
            this.utcDataSourceInfo.Controls.Add(this.ultraTabPageControl3);
            this.utcDataSourceInfo.Controls.Add(this.ultraTabPageControl4);
            this.utcDataSourceInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.utcDataSourceInfo.Location = new System.Drawing.Point(0, 0);
            this.utcDataSourceInfo.Name = "utcDataSourceInfo";
            this.utcDataSourceInfo.SharedControls.AddRange(new System.Windows.Forms.Control[] {
                                                                                                   this.bFinish,
                                                                                                   this.bCancel,
                                                                                                   this.bNext,
                                                                                                   this.bBack});
            this.utcDataSourceInfo.SharedControlsPage = this.ultraTabSharedControlsPage2;
            this.utcDataSourceInfo.Size = new System.Drawing.Size(463, 365);
            this.utcDataSourceInfo.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.VisualStudio2003;
            this.utcDataSourceInfo.TabIndex = 1;
            ultraTab1.Key = "Properties";
            ultraTab1.TabPage = this.ultraTabPageControl1;
            ultraTab1.Text = "Properties";
            ultraTab2.Key = "ConnectionStringType";
            ultraTab2.TabPage = this.ultraTabPageControl3;
            ultraTab2.Text = "Connection String Type";
            ultraTab3.Key = "ConnectionString";
            ultraTab3.TabPage = this.ultraTabPageControl4;
            ultraTab3.Text = "ConnectionString";
            this.utcDataSourceInfo.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
                                                                                                        ultraTab1,
                                                                                                        ultraTab2,
                                                                                                        ultraTab3});
            this.utcDataSourceInfo.TabStop = false;
            // 
            // ultraTabSharedControlsPage2
            // 
            this.ultraTabSharedControlsPage2.Controls.Add(this.bFinish);
            this.ultraTabSharedControlsPage2.Controls.Add(this.bCancel);
            this.ultraTabSharedControlsPage2.Controls.Add(this.bNext);
            this.ultraTabSharedControlsPage2.Controls.Add(this.bBack);
            this.ultraTabSharedControlsPage2.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage2.Name = "ultraTabSharedControlsPage2";
            this.ultraTabSharedControlsPage2.Size = new System.Drawing.Size(463, 365);
            // 
            // DataSourceConfigurationWizard
            // 
            this.AcceptButton = this.bFinish;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(463, 365);
            this.Controls.Add(this.utcDataSourceInfo);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataSourceConfigurationWizard";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DataSource Configuration";
            this.ultraTabPageControl1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ultraTabPageControl3.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ultraTabPageControl4.ResumeLayout(false);
            this.gbDataLinkConnectionString.ResumeLayout(false);
            this.gbUserConnectionString.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.utcDataSourceInfo)).EndInit();
            this.utcDataSourceInfo.ResumeLayout(false);
            this.ultraTabSharedControlsPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		
        /// <summary>
        /// Adds the description of each enum value that the utility reports as supported, in enum
        /// order. While adding, it remembers the position of the main form's current provider; with
        /// no current data source, or an unsupported provider, the first item stays selected.
        /// </summary>
        private void InitializeDataSourceProviders()
        {
            int selectedIndex = 0;

            foreach (JalviVio.BEL.DataSourceProvider dataSourceProvider in Enum.GetValues(typeof(JalviVio.BEL.DataSourceProvider)))
            {
                if (JalviVio.BEL.DataSourceProviderUtility.IsDataSourceSupported(dataSourceProvider) == true)
                {
                    this.cbDataSourceProvider.Items.Add(EnumUtility.GetDescription(dataSourceProvider));

                    if (this._mainForm.DataSourceInfo != null && this._mainForm.DataSourceInfo.Provider == dataSourceProvider)
                    {
                        // Count - 1 is the index of the item just added; if the third supported
                        // provider matches, selectedIndex becomes 2.
                        selectedIndex = this.cbDataSourceProvider.Items.Count - 1;
                    }
                }

            }

            this.cbDataSourceProvider.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Throws DataSourceConfigurationException when the chosen method has no string. The data
        /// link path checks the stored field rather than the display box; the user text is not
        /// trimmed, so whitespace counts as content.
        /// </summary>
        private void ValidateConnectionString()
        {
            if (this.rbUseDataLinkWizard.Checked == true)
            {
                if (_dataLinkConnectionString.Length == 0)
                {
                    throw new DataSourceConfigurationException("Please use the Data Link wizard to create (or edit) a Connection String.");
                }
            }
            else
            {
                if (this.tbConnectionString.Text.Length == 0)
                {
                    throw new DataSourceConfigurationException("Please enter a User generated Connection String.");
                }
            }
        }

        /// <summary>
        /// Rejects a name that is blank after trimming, a missing provider, and a name already used
        /// under the same provider. Each top-level node of the main form's tree is expected to
        /// carry a DataSourceProvider in its Tag, and each child node a DataSourceNode. Names are
        /// compared case-insensitively with the invariant culture, so "Sales" and "SALES" clash,
        /// while the same name under a different provider is accepted.
        /// </summary>
        private void ValidateProperties()
        {
            if (this.tbDataSourceName.Text.Trim().Length == 0)
            {
                throw new DataSourceConfigurationException("Please enter a DataSource Name.");
            }

            if (this.cbDataSourceProvider.SelectedItem == null)
            {
                throw new DataSourceConfigurationException("Please select a Database Server Type.");
            }

            // Turns the displayed description back into the enum value, so each supported provider
            // needs a distinct description.
            DataSourceProvider dataSourceProvider = DataSourceProviderUtility.GetDatabaseProviderType(this.cbDataSourceProvider.Items[this.cbDataSourceProvider.SelectedIndex].ToString());

            foreach (UltraTreeNode connectionTypesNode in _mainForm.DataSourcesTreeView.Nodes)
            {
                DataSourceProvider connectionTypesNodeProviderType = (DataSourceProvider)connectionTypesNode.Tag;

                if (connectionTypesNodeProviderType == dataSourceProvider)
                {
                    foreach (UltraTreeNode dataSourceNode in connectionTypesNode.Nodes)
                    {
                        DataSourceNode dsNode = (DataSourceNode)dataSourceNode.Tag;

                        // In edit mode, the node holding the edited source is skipped by reference
                        // so that saving without renaming is not flagged as a duplicate of itself.
                        if (_originalDataSourceInfo == null || _originalDataSourceInfo != dsNode.NodeDataSourceInfo)
                        {
                            if (String.Compare(dsNode.NodeDataSourceInfo.Name, this.tbDataSourceName.Text, true, CultureInfo.InvariantCulture) == 0)
                            {
                                throw new DataSourceConfigurationException("The DataSource name entered is a duplicate of an existing DataSource name.  Please enter a unique DataSource name.");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks only the page now shown; the middle page, where one of two radio buttons is
        /// picked, has no check of its own.
        /// </summary>
        private void ValidateConfiguration()
        {
            if (this.utcDataSourceInfo.ActiveTab.Index == Convert.ToInt32(Tabs.Properties, CultureInfo.InvariantCulture))
            {
                ValidateProperties();
            }

            if (this.utcDataSourceInfo.ActiveTab.Index == Convert.ToInt32(Tabs.ConnectionString, CultureInfo.InvariantCulture))
            {
                ValidateConnectionString();
            }
        }

        /// <summary>
        /// All configuration errors share this modal error box; the caller's dialog stays open
        /// afterwards.
        /// </summary>
        private void DisplayConfigurationError(string message)
        {
            System.Windows.Forms.MessageBox.Show(message,
                                                 "DataSource Configuration Error",
                                                 System.Windows.Forms.MessageBoxButtons.OK,
                                                 System.Windows.Forms.MessageBoxIcon.Error,
                                                 System.Windows.Forms.MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Shows the string in the read-only box with each password value replaced by one asterisk
        /// per character. Each part is split on ';' and then '='; keys other than "password" in any
        /// case are copied unchanged. Every part is re-emitted with a trailing semicolon, so
        /// "User=a;Password=xyz" displays as "User=a;Password=***;". Null or empty input clears the
        /// box.
        /// </summary>
        private void DisplayBuiltConnectionString(string connectionString)
        {
            string builtConnectionString = connectionString;
            string displayConnectionString = "";

            if (connectionString != null && connectionString.Length != 0)
            {
                foreach (string attribute in builtConnectionString.Split(new char[] { ';' }))
                {
                    string displayAttribute = "";
                    string[] attributeParts = attribute.Split(new char[] { '=' });

                    if (String.Compare(attributeParts[0], "password", true, CultureInfo.InvariantCulture) == 0)
                    {
                        displayAttribute = attributeParts[0] + "=";

                        for (int i = 0; i < attributeParts[1].Length; i++)
                        {
                            displayAttribute = displayAttribute + "*";
                        }
                    }
                    else
                    {
                        displayAttribute = attribute;
                    }

                    displayConnectionString = displayConnectionString + displayAttribute + ";";
                }
            }

            this.tbDataLinkConnectionString.Text = displayConnectionString;
        }

        /// <summary>
        /// Runs both page validations whatever page is active, so Finish and Test Connection can
        /// fail on any missing input. The connection string and configuration type follow the
        /// selected radio button, so a string entered under the other method is ignored.
        /// </summary>
        private JalviVio.BEL.DataSourceInfo CreateDataSourceInfo()
        {
            JalviVio.BEL.DataSourceInfo dataSourceInfo = null;

            ValidateProperties();
            ValidateConnectionString();

            DataSourceProvider dataSourceProvider = DataSourceProviderUtility.GetDatabaseProviderType(this.cbDataSourceProvider.Items[this.cbDataSourceProvider.SelectedIndex].ToString());
            JalviVio.BEL.ConfigurationType configurationType;
            string connectionString;

            if (this.rbUseDataLinkWizard.Checked == true)
            {
                configurationType = JalviVio.BEL.ConfigurationType.DataLink;
                connectionString = _dataLinkConnectionString;
            }
            else
            {
                configurationType = JalviVio.BEL.ConfigurationType.String;
                connectionString = this.tbConnectionString.Text;
            }

            dataSourceInfo = new JalviVio.BEL.DataSourceInfo(this.tbDataSourceName.Text, 
                                                                         dataSourceProvider, 
                                                                         connectionString,
                                                                         configurationType,
                                                                         this.chkPureODBC.Checked);

            // The defaults are written back into the field, so later builds keep them even if the
            // provider selection is changed afterwards.
            if (_sqlDelimiters == null)
            {
                _sqlDelimiters = DataSourceInfo.GetDefaultSqlDelimiters(dataSourceProvider);
            }

            dataSourceInfo.SqlDelimiters = _sqlDelimiters;

            return (dataSourceInfo);
        }

        /// <summary>
        /// Opens the delimiter editor with the edited source's delimiters in edit mode, or the
        /// selected provider's defaults otherwise, and passes the defaults as well. OK keeps the
        /// editor's result. Any other result sets the field back to the set the editor was opened
        /// with.
        /// </summary>
        private void editSqlDelimiters()
        {
                DataSourceProvider dataSourceProvider = DataSourceProviderUtility.GetDatabaseProviderType(this.cbDataSourceProvider.Items[this.cbDataSourceProvider.SelectedIndex].ToString());
                SqlDelimiters defaultSqlDelimiters = DataSourceInfo.GetDefaultSqlDelimiters(dataSourceProvider);
                SqlDelimiters delimitersToEdit;

                if (_originalDataSourceInfo == null)
                {
                        delimitersToEdit = defaultSqlDelimiters;
                }
                else
                {
                        delimitersToEdit = _originalDataSourceInfo.SqlDelimiters;
                }

                EditSqlDelimiters editSqlDelimitersForm = new EditSqlDelimiters(delimitersToEdit, defaultSqlDelimiters);
                DialogResult result = editSqlDelimitersForm.ShowDialog();

                if (result == DialogResult.OK)
                {
                        _sqlDelimiters = editSqlDelimitersForm.SqlDelimiters;
                }
                else
                {
                        _sqlDelimiters = delimitersToEdit;
                }
        }

		/// <summary>
		/// Moves one tab back without validating and updates the title. Back turns off on the first
		/// page, and Next turns on because the last page is no longer shown. In create mode Finish
		/// is disabled again; in edit mode it stays enabled on every page.
		/// </summary>
		private void bBack_Click(object sender, System.EventArgs e)
		{
            this.utcDataSourceInfo.PerformAction(UltraTabControlAction.SelectPreviousTab);
            this.Text = _wizardPanelFormTitle[this.utcDataSourceInfo.ActiveTab.Index];

            if (this.utcDataSourceInfo.ActiveTab.Index == 0) 
            {
                this.bBack.Enabled = false;
            }

            this.bNext.Enabled = true;

            if (_originalDataSourceInfo == null)
            {
                   this.bFinish.Enabled = false;
            }
            
            if (this.utcDataSourceInfo.ActiveTab.Index == Convert.ToInt32(Tabs.ConnectionString, CultureInfo.InvariantCulture))
            {
                if (this.rbUseDataLinkWizard.Checked == true)
                {
                    this.gbDataLinkConnectionString.Visible = true;
                    this.gbUserConnectionString.Visible = false;
                }
                else
                {
                    this.gbDataLinkConnectionString.Visible = false;
                    this.gbUserConnectionString.Visible = true;
                }
            }
		}
       
        /// <summary>
        /// Validates the current page first; a DataSourceConfigurationException is shown in an
        /// error box and the wizard stays where it is. Reaching the last page disables Next and
        /// enables Finish.
        /// </summary>
        private void bNext_Click(object sender, System.EventArgs e)
        {
            try
            {
                ValidateConfiguration();

                this.utcDataSourceInfo.PerformAction(UltraTabControlAction.SelectNextTab);
                this.Text = _wizardPanelFormTitle[this.utcDataSourceInfo.ActiveTab.Index];

                if (this.utcDataSourceInfo.ActiveTab.Index == this.utcDataSourceInfo.Tabs.Count - 1)
                {
                    this.bNext.Enabled = false;
                    this.bFinish.Enabled = true;
                }
                
                this.bBack.Enabled = true;

                // Both connection-string group boxes sit at the same spot on the last page, so
                // only the one for the method picked on the previous page is shown. The
                // user-string path also moves focus to its text box.
                if (this.utcDataSourceInfo.ActiveTab.Index == Convert.ToInt32(Tabs.ConnectionString, CultureInfo.InvariantCulture))
                {
                    if (this.rbUseDataLinkWizard.Checked == true)
                    {
                        this.gbDataLinkConnectionString.Visible = true;
                        this.gbUserConnectionString.Visible = false;
                    }
                    else
                    {
                        this.gbDataLinkConnectionString.Visible = false;
                        this.gbUserConnectionString.Visible = true;
                        this.ActiveControl = this.tbConnectionString;
                    }
                }
            }
            catch (DataSourceConfigurationException ex)
            {
                DisplayConfigurationError(ex.Message);
            }
        }

		
		/// <summary>
		/// The button's DialogResult is Cancel from the designer, so ShowDialog returns Cancel and
		/// UpdatedDataSourceInfo stays null.
		/// </summary>
		private void bCancel_Click(object sender, System.EventArgs e)
		{
            this.Close();
		}

        
        /// <summary>
        /// Builds and fully validates the result, storing it and closing with OK only on success. A
        /// validation failure keeps the dialog open with an error box, and the finally block
        /// restores the cursor either way. Finish is also the form's AcceptButton.
        /// </summary>
        private void bFinish_Click(object sender, System.EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                _updatedDataSourceInfo = CreateDataSourceInfo();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (DataSourceConfigurationException ex)
            {
                DisplayConfigurationError(ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        
        /// <summary>
        /// Builds a temporary DataSourceInfo with the same validation as Finish and hands it to
        /// Server.TestConnection. An ApplicationException becomes a warning box; other exception
        /// types are not caught here. Nothing is stored, so testing does not change what Finish
        /// saves.
        /// </summary>
        private void bTestConnection_Click(object sender, System.EventArgs e)
        {
            DataSourceInfo testDataSourceInfo = null;
            Server server = null;

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                testDataSourceInfo = CreateDataSourceInfo();
                server = new Server(testDataSourceInfo);

                try
                {
                    server.TestConnection();
                    MessageBox.Show("Connection executed successfully.",
                                    "Test Connection",
                                     MessageBoxButtons.OK);
                }
                catch (System.ApplicationException appException)
                {
                    MessageBox.Show("Connection Failed!" + System.Environment.NewLine + appException.Message,
                                    "Test Connection",
                                     MessageBoxButtons.OK,
                                     MessageBoxIcon.Warning);
                }
            }
            catch (DataSourceConfigurationException ex)
            {
                DisplayConfigurationError(ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

      
        /// <summary>
        /// The CSV files and Generic providers use CustomDataLinkWizard, seeded with the current
        /// string; every other provider goes through the COM Data Link dialog. On either path only
        /// an accepted dialog replaces _dataLinkConnectionString and refreshes the masked display.
        /// </summary>
        private void bLaunchDataLinkWizard_Click(object sender, System.EventArgs e)
        {
            DataSourceProvider dataSourceProvider = DataSourceProviderUtility.GetDatabaseProviderType(this.cbDataSourceProvider.Items[this.cbDataSourceProvider.SelectedIndex].ToString());

            if (dataSourceProvider == DataSourceProvider.CsvFiles || dataSourceProvider == DataSourceProvider.Generic)
            {
                CustomDataLinkWizard dataLinkWizard = null;
                dataLinkWizard = new CustomDataLinkWizard(dataSourceProvider, _dataLinkConnectionString);
                DialogResult result = dataLinkWizard.ShowDialog();

                if (result == DialogResult.OK)
                {
                    this._dataLinkConnectionString = dataLinkWizard.ConnectionString;
                    DisplayBuiltConnectionString(this._dataLinkConnectionString);
                }
            }
            else
            {
                DataLinksClass dataLinkClass = new DataLinksClass();
                Connection connectionDialogObject = new Connection();
                object oConnection = null;
                bool useDataLink = false;

                // Makes this form the owner window of the Data Link dialog.
                dataLinkClass.hWnd = (int)this.Handle;

                // With no earlier string, the connection is seeded from GetPreferredProvider for
                // the selected provider; otherwise the previously built string is reopened for
                // editing.
                if (_dataLinkConnectionString.Length == 0)
                {
                    connectionDialogObject.ConnectionString = JalviVio.BEL.DataSourceInfo.GetPreferredProvider(dataSourceProvider);
                }
                else
                {
                    connectionDialogObject.ConnectionString = _dataLinkConnectionString;
                }

                oConnection = connectionDialogObject;

                try
                {
                    // A non-empty seed is edited through the ref argument, and PromptEdit's return
                    // says whether the user accepted. With an empty seed, PromptNew returns a new
                    // connection, or null when cancelled.
                    if (connectionDialogObject.ConnectionString != null && connectionDialogObject.ConnectionString.Length != 0)
                    {
                        useDataLink = dataLinkClass.PromptEdit(ref oConnection);
                    }
                    else
                    {
                        oConnection = dataLinkClass.PromptNew();

                        if (oConnection != null)
                        {
                            connectionDialogObject = (Connection)oConnection;
                            useDataLink = true;
                        }                        
                    }
                }
                catch (System.Runtime.InteropServices.COMException cException)
                {
                    string exceptionMessage = cException.Message;
                    // A COM error whose message contains "Initialization string" means the seed
                    // could not be loaded. If a stored string existed, the user is told to
                    // rebuild, and then a blank PromptNew dialog opens. Any other COM error is
                    // only reported, and the stored string is left as it was.
                    int index = exceptionMessage.IndexOf("Initialization string");

                    if (index >= 0)
                    {
                        if (_dataLinkConnectionString.Length != 0)
                        {
                            DisplayConfigurationError("Previously built Data Link contains a provider that is no longer valid.  Please rebuild Data Link.");
                        }

                        oConnection = dataLinkClass.PromptNew();

                        if (oConnection != null)
                        {
                            connectionDialogObject = (Connection)oConnection;
                            useDataLink = true;
                        }     
                    }
                    else
                    {
                        string message = "Unable to create Data Link." + System.Environment.NewLine + cException.Message;
                        DisplayConfigurationError(message);
                    }
                }

                if (useDataLink == true)
                {
                    this._dataLinkConnectionString = connectionDialogObject.ConnectionString;

                    // For Access, a string containing "DSN" (case-sensitive) loses its last
                    // character and is then cut to start at "DSN". For example, "A=1;DSN=Q;"
                    // becomes "DSN=Q". The Use ODBC box is then ticked.
                    if (dataSourceProvider == DataSourceProvider.Access &&
                        this._dataLinkConnectionString.IndexOf("DSN") != -1)
                    {
                        this._dataLinkConnectionString = this._dataLinkConnectionString.Remove(this._dataLinkConnectionString.Length - 1, 1);
                        this._dataLinkConnectionString = this._dataLinkConnectionString.Substring(this._dataLinkConnectionString.IndexOf("DSN"));
                        this.chkPureODBC.Checked = true;
                    }

                    DisplayBuiltConnectionString(this._dataLinkConnectionString);
                }       

                dataLinkClass = null;
                connectionDialogObject = null;
            }
        }
        
        /// <summary>
        /// Fills the provider list first so that the edited source's provider can be matched by its
        /// description text. In edit mode it copies name, delimiters, ODBC flag and connection
        /// method from the original and opens the last page ready to finish. In create mode it
        /// stays on the first page, with Back and Finish off and focus on the name box.
        /// </summary>
        private void DataSourceConfiguration_Load(object sender, System.EventArgs e)
        {
            InitializeDataSourceProviders();

            if (this._originalDataSourceInfo != null) // In edit datasource mode
            {
                // If the original provider is not in the supported list, the selection made by
                // InitializeDataSourceProviders remains.
                for (int index = 0; index < this.cbDataSourceProvider.Items.Count; index++)
                {
                    if (EnumUtility.GetDescription(_originalDataSourceInfo.Provider) == this.cbDataSourceProvider.Items[index].ToString())
                    {
                        this.cbDataSourceProvider.SelectedIndex = index;
                        break;
                    }
                }

                this.tbDataSourceName.Text = this._originalDataSourceInfo.Name;
                _sqlDelimiters = this._originalDataSourceInfo.SqlDelimiters;
                chkPureODBC.Checked = _originalDataSourceInfo.PureODBC;

                if (this._originalDataSourceInfo.ConfigType == JalviVio.BEL.ConfigurationType.DataLink)
                {
                    rbUseDataLinkWizard.Checked = true;
                    // The stored string goes unmasked into the field and masked into the display
                    // box. A user-string source instead puts it straight into the editable text
                    // box.
                    _dataLinkConnectionString = this._originalDataSourceInfo.StoredConnectionString;
                    DisplayBuiltConnectionString(_dataLinkConnectionString);
                }
                else
                {
                    rbUserConnectionString.Checked = true;
                    this.tbConnectionString.Text = this._originalDataSourceInfo.StoredConnectionString;
                }

                // Edit mode skips the first two pages. Back stays available so the name or method
                // can still be changed.
                this.utcDataSourceInfo.PerformAction(UltraTabControlAction.SelectLastTab);
                this.Text = _wizardPanelFormTitle[this.utcDataSourceInfo.ActiveTab.Index];
                this.bNext.Enabled = false;
                this.bFinish.Enabled = true;
                this.bBack.Enabled = true;
                
                if (rbUseDataLinkWizard.Checked == true)
                {
                    this.gbDataLinkConnectionString.Visible = true;
                    this.gbUserConnectionString.Visible = false;
                }
                else
                {
                    this.gbDataLinkConnectionString.Visible = false;
                    this.gbUserConnectionString.Visible = true;
                }


                return;
            }
            
            this.bBack.Enabled = false;
            this.bFinish.Enabled = false;
            this.Text = _wizardPanelFormTitle[0];
            
            this.ActiveControl = this.tbDataSourceName;
        }

        private void bNext_Click_1(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// The delimiter buttons on both connection-string group boxes share editSqlDelimiters, so
        /// the choice is the same whichever method is shown.
        /// </summary>
        private void bEditSqlDelimiters_Click(object sender, System.EventArgs e)
        {
            editSqlDelimiters();
        }

        private void bEditSqlDelimiters2_Click(object sender, System.EventArgs e)
        {
                editSqlDelimiters();        
        }

        #region Properties

        /// <summary>
        /// Null unless Finish built a valid DataSourceInfo, so callers need the OK dialog result
        /// before using it.
        /// </summary>
        public JalviVio.BEL.DataSourceInfo UpdatedDataSourceInfo
        {
            get
            {
                return (_updatedDataSourceInfo);
            }
        }

        #endregion 

      
    } // DataSourceConfigurationWizard
}  // JalviVio.DataNavigatorInterface.Forms
