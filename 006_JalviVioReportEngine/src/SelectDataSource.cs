/*
 * Shows the data source a query file needs next to a list of configured data sources, and lets the
 * user pick one to use instead. The constructor stores the provider type, the names the query file
 * needs and the data source collection. The Load handler then fills the read-only boxes and the
 * list, and selects the first entry. If the collection is empty, it shows an error and closes with
 * Cancel instead. Each selection change parses the chosen entry's connection string to show its
 * server and database. The Use button or a double-click stores the selected entry, which the
 * DataSourceInfo property returns, and closes with OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using JalviVio.BEL;

namespace JalviVio.ReportEngine {
  /// <summary>
  /// Summary description for SelectDataSource.
  /// </summary>
  public class SelectDataSource : System.Windows.Forms.Form {
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.ListBox listDataSources;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.TextBox textQueryFileServerType;
    private System.Windows.Forms.TextBox textQueryFileDatabaseName;
    private System.Windows.Forms.TextBox textQueryFileServerName;
    private System.Windows.Forms.TextBox textQueryFileDataSourceName;
    private System.Windows.Forms.TextBox textConfiguredServerType;
    private System.Windows.Forms.TextBox textConfiguredDatabaseName;
    private System.Windows.Forms.TextBox textConfiguredServerName;
    private System.Windows.Forms.TextBox textConfiguredDataSourceName;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Button buttonUseDataSource;
    private System.Windows.Forms.Button buttonExit;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.HelpProvider helpProvider1;
    /// <summary>
    /// Provider type the query file needs; Load turns it into readable text with
    /// EnumUtility.GetDescription.
    /// </summary>
    private DataSourceProvider _queryFileDataSourceProvider;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// DataSources Collection
    /// </summary>
    private DataSourcesCollection _dataSources = null;

    /// <summary>
    /// DataSource Information
    /// </summary>
    private DataSourceInfo _dataSourceInfo = null;

    /// <summary>
    /// QueryFile DataSource Name
    /// </summary>
    private string _queryFileDataSourceName = String.Empty;

    /// <summary>
    /// QueryFile Server Name
    /// </summary>
    private string _queryFileServerName = String.Empty;

    /// <summary>
    /// QueryFile Database Name
    /// </summary>
    private string _queryFileDatabaseName = String.Empty;

    /// <summary>
    /// Class Constructor
    /// </summary>
    /// <param name="queryFileDataSourceProvider"></param>
    /// <param name="queryFileDataSourceName"></param>
    /// <param name="queryFileServerName"></param>
    /// <param name="queryFileDatabaseName"></param>
    /// <param name="dataSources"></param>
    public SelectDataSource(DataSourceProvider queryFileDataSourceProvider,
                            string queryFileDataSourceName,
                            string queryFileServerName,
                            string queryFileDatabaseName,
                            DataSourcesCollection dataSources) {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      //
      // Event Handlers
      //
      this.listDataSources.SelectedIndexChanged += new EventHandler(this.listDataSources_SelectedIndexChanged);
      // A double-click on a list item takes the same path as the Use DataSource button.
      this.listDataSources.DoubleClick += new EventHandler(this.listDataSources_DoubleClick);
      this.buttonUseDataSource.Click += new EventHandler(this.buttonUseDataSource_Click);
      // Load only fires when the form is shown, so the fields assigned below are already set when
      // the handler reads them.
      this.Load += new EventHandler(this.SelectDataSource_Load);

      // The handlers look up entries in this collection by list position, and Load adds one list
      // item per entry in enumeration order.
      _dataSources = dataSources;
      _queryFileDataSourceProvider = queryFileDataSourceProvider;

      _queryFileDataSourceName = queryFileDataSourceName;
      _queryFileServerName = queryFileServerName;
      _queryFileDatabaseName = queryFileDatabaseName;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      // The designer container is released only on an explicit Dispose, not during finalization.
      if( disposing ) {
        if(components != null) {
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
    private void InitializeComponent() {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectDataSource));
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label4 = new System.Windows.Forms.Label();
      this.textQueryFileServerType = new System.Windows.Forms.TextBox();
      this.textQueryFileDatabaseName = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.textQueryFileServerName = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.textQueryFileDataSourceName = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.label5 = new System.Windows.Forms.Label();
      this.textConfiguredServerType = new System.Windows.Forms.TextBox();
      this.textConfiguredDatabaseName = new System.Windows.Forms.TextBox();
      this.label6 = new System.Windows.Forms.Label();
      this.textConfiguredServerName = new System.Windows.Forms.TextBox();
      this.label7 = new System.Windows.Forms.Label();
      this.textConfiguredDataSourceName = new System.Windows.Forms.TextBox();
      this.label8 = new System.Windows.Forms.Label();
      this.listDataSources = new System.Windows.Forms.ListBox();
      this.label9 = new System.Windows.Forms.Label();
      this.buttonUseDataSource = new System.Windows.Forms.Button();
      this.buttonExit = new System.Windows.Forms.Button();
      this.label10 = new System.Windows.Forms.Label();
      this.helpProvider1 = new System.Windows.Forms.HelpProvider();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.label4);
      this.groupBox1.Controls.Add(this.textQueryFileServerType);
      this.groupBox1.Controls.Add(this.textQueryFileDatabaseName);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.textQueryFileServerName);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.textQueryFileDataSourceName);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Location = new System.Drawing.Point(10, 65);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(412, 157);
      this.groupBox1.TabIndex = 0;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Query File DataSource";
      // 
      // label4
      // 
      this.label4.Location = new System.Drawing.Point(19, 119);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(120, 26);
      this.label4.TabIndex = 7;
      this.label4.Text = "Server Type";
      // 
      // textQueryFileServerType
      // 
      this.helpProvider1.SetHelpString(this.textQueryFileServerType, "This text box contains the provider type of the DataSource configuration that is" +
	  " required by the query file.");
      this.textQueryFileServerType.Location = new System.Drawing.Point(144, 115);
      this.textQueryFileServerType.Name = "textQueryFileServerType";
      this.textQueryFileServerType.ReadOnly = true;
      this.helpProvider1.SetShowHelp(this.textQueryFileServerType, true);
      this.textQueryFileServerType.Size = new System.Drawing.Size(250, 22);
      this.textQueryFileServerType.TabIndex = 6;
      this.textQueryFileServerType.Text = "";
      // 
      // textQueryFileDatabaseName
      // 
      this.helpProvider1.SetHelpString(this.textQueryFileDatabaseName, "This text box contains the name of the Database that is required by the query fil" +
	  "e.");
      this.textQueryFileDatabaseName.Location = new System.Drawing.Point(144, 85);
      this.textQueryFileDatabaseName.Name = "textQueryFileDatabaseName";
      this.textQueryFileDatabaseName.ReadOnly = true;
      this.helpProvider1.SetShowHelp(this.textQueryFileDatabaseName, true);
      this.textQueryFileDatabaseName.Size = new System.Drawing.Size(250, 22);
      this.textQueryFileDatabaseName.TabIndex = 5;
      this.textQueryFileDatabaseName.Text = "";
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(19, 89);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(120, 26);
      this.label3.TabIndex = 4;
      this.label3.Text = "Database Name";
      // 
      // textQueryFileServerName
      // 
      this.helpProvider1.SetHelpString(this.textQueryFileServerName, "This text box contains the name of the Database Server that is required by the qu" +
	  "ery file.");
      this.textQueryFileServerName.Location = new System.Drawing.Point(144, 55);
      this.textQueryFileServerName.Name = "textQueryFileServerName";
      this.textQueryFileServerName.ReadOnly = true;
      this.helpProvider1.SetShowHelp(this.textQueryFileServerName, true);
      this.textQueryFileServerName.Size = new System.Drawing.Size(250, 22);
      this.textQueryFileServerName.TabIndex = 3;
      this.textQueryFileServerName.Text = "";
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(19, 59);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(120, 26);
      this.label2.TabIndex = 2;
      this.label2.Text = "Server Name";
      // 
      // textQueryFileDataSourceName
      // 
      this.helpProvider1.SetHelpString(this.textQueryFileDataSourceName, "This text box contains the name of the DataSource configuration that is required" +
	  " by the query file.");
      this.textQueryFileDataSourceName.Location = new System.Drawing.Point(144, 25);
      this.textQueryFileDataSourceName.Name = "textQueryFileDataSourceName";
      this.textQueryFileDataSourceName.ReadOnly = true;
      this.helpProvider1.SetShowHelp(this.textQueryFileDataSourceName, true);
      this.textQueryFileDataSourceName.Size = new System.Drawing.Size(250, 22);
      this.textQueryFileDataSourceName.TabIndex = 1;
      this.textQueryFileDataSourceName.Text = "";
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(19, 29);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(120, 26);
      this.label1.TabIndex = 0;
      this.label1.Text = "DataSource Name";
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.label5);
      this.groupBox2.Controls.Add(this.textConfiguredServerType);
      this.groupBox2.Controls.Add(this.textConfiguredDatabaseName);
      this.groupBox2.Controls.Add(this.label6);
      this.groupBox2.Controls.Add(this.textConfiguredServerName);
      this.groupBox2.Controls.Add(this.label7);
      this.groupBox2.Controls.Add(this.textConfiguredDataSourceName);
      this.groupBox2.Controls.Add(this.label8);
      this.groupBox2.Controls.Add(this.listDataSources);
      this.groupBox2.Location = new System.Drawing.Point(10, 277);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(412, 295);
      this.groupBox2.TabIndex = 1;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "Configured DataSources";
      // 
      // label5
      // 
      this.label5.Location = new System.Drawing.Point(19, 260);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(120, 26);
      this.label5.TabIndex = 15;
      this.label5.Text = "Server Type";
      // 
      // textConfiguredServerType
      // 
      this.helpProvider1.SetHelpString(this.textConfiguredServerType, "This text box contains the provider type of the DataSource configuration that is" +
	  " currently selected.");
      this.textConfiguredServerType.Location = new System.Drawing.Point(144, 256);
      this.textConfiguredServerType.Name = "textConfiguredServerType";
      this.textConfiguredServerType.ReadOnly = true;
      this.helpProvider1.SetShowHelp(this.textConfiguredServerType, true);
      this.textConfiguredServerType.Size = new System.Drawing.Size(250, 22);
      this.textConfiguredServerType.TabIndex = 14;
      this.textConfiguredServerType.Text = "";
      // 
      // textConfiguredDatabaseName
      // 
      this.helpProvider1.SetHelpString(this.textConfiguredDatabaseName, "This text box contains the name of the Database of the DataSource configuration " +
	  "that is currently selected.");
      this.textConfiguredDatabaseName.Location = new System.Drawing.Point(144, 226);
      this.textConfiguredDatabaseName.Name = "textConfiguredDatabaseName";
      this.textConfiguredDatabaseName.ReadOnly = true;
      this.helpProvider1.SetShowHelp(this.textConfiguredDatabaseName, true);
      this.textConfiguredDatabaseName.Size = new System.Drawing.Size(250, 22);
      this.textConfiguredDatabaseName.TabIndex = 13;
      this.textConfiguredDatabaseName.Text = "";
      // 
      // label6
      // 
      this.label6.Location = new System.Drawing.Point(19, 230);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(120, 26);
      this.label6.TabIndex = 12;
      this.label6.Text = "Database Name";
      // 
      // textConfiguredServerName
      // 
      this.helpProvider1.SetHelpString(this.textConfiguredServerName, "This text box contains the name of the Database Server of the DataSource configu" +
	  "ration that is currently selected.");
      this.textConfiguredServerName.Location = new System.Drawing.Point(144, 196);
      this.textConfiguredServerName.Name = "textConfiguredServerName";
      this.textConfiguredServerName.ReadOnly = true;
      this.helpProvider1.SetShowHelp(this.textConfiguredServerName, true);
      this.textConfiguredServerName.Size = new System.Drawing.Size(250, 22);
      this.textConfiguredServerName.TabIndex = 11;
      this.textConfiguredServerName.Text = "";
      // 
      // label7
      // 
      this.label7.Location = new System.Drawing.Point(19, 200);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(120, 26);
      this.label7.TabIndex = 10;
      this.label7.Text = "Server Name";
      // 
      // textConfiguredDataSourceName
      // 
      this.helpProvider1.SetHelpString(this.textConfiguredDataSourceName, "This text box contains the name of the DataSource configuration that is currentl" +
	  "y selected.");
      this.textConfiguredDataSourceName.Location = new System.Drawing.Point(144, 166);
      this.textConfiguredDataSourceName.Name = "textConfiguredDataSourceName";
      this.textConfiguredDataSourceName.ReadOnly = true;
      this.helpProvider1.SetShowHelp(this.textConfiguredDataSourceName, true);
      this.textConfiguredDataSourceName.Size = new System.Drawing.Size(250, 22);
      this.textConfiguredDataSourceName.TabIndex = 9;
      this.textConfiguredDataSourceName.Text = "";
      // 
      // label8
      // 
      this.label8.Location = new System.Drawing.Point(19, 170);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(120, 26);
      this.label8.TabIndex = 8;
      this.label8.Text = "DataSource Name";
      // 
      // listDataSources
      // 
      this.helpProvider1.SetHelpString(this.listDataSources, "This list box contains a list of all DataSource configurations found in the DataS" +
	  "ource configuration store.  When a DataSource configuration is selected, it\'s c" +
	  "onfiguration information will be displayed in the text boxes found below.");
      this.listDataSources.ItemHeight = 16;
      this.listDataSources.Location = new System.Drawing.Point(19, 28);
      this.listDataSources.Name = "listDataSources";
      this.helpProvider1.SetShowHelp(this.listDataSources, true);
      this.listDataSources.Size = new System.Drawing.Size(375, 100);
      this.listDataSources.TabIndex = 0;
      // 
      // label9
      // 
      this.label9.Location = new System.Drawing.Point(10, 231);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(422, 37);
      this.label9.TabIndex = 2;
      this.label9.Text = "Please select the DataSource configuration that this query file should use from " +
	  "the following list of configured DataSources.";
      // 
      // buttonUseDataSource
      // 
      this.helpProvider1.SetHelpString(this.buttonUseDataSource, "Click on this button to use the currently selected DataSource configuration as t" +
	  "he DataSource configuration for the query file.");
      this.buttonUseDataSource.Location = new System.Drawing.Point(64, 582);
      this.buttonUseDataSource.Name = "buttonUseDataSource";
      this.helpProvider1.SetShowHelp(this.buttonUseDataSource, true);
      this.buttonUseDataSource.Size = new System.Drawing.Size(144, 26);
      this.buttonUseDataSource.TabIndex = 3;
      this.buttonUseDataSource.Text = "&Use DataSource";
      // 
      // buttonExit
      // 
      this.buttonExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.helpProvider1.SetHelpString(this.buttonExit, "Click on this button to exit this dialog and abort the load of the query file.\\");
      this.buttonExit.Location = new System.Drawing.Point(227, 582);
      this.buttonExit.Name = "buttonExit";
      this.helpProvider1.SetShowHelp(this.buttonExit, true);
      this.buttonExit.Size = new System.Drawing.Size(144, 26);
      this.buttonExit.TabIndex = 4;
      this.buttonExit.Text = "&Exit and Abort";
      // 
      // label10
      // 
      this.label10.Location = new System.Drawing.Point(10, 9);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(421, 46);
      this.label10.TabIndex = 5;
      this.label10.Text = "The DataSource configuration needed for the query file could not be found.  The " +
	  "following information describes the DataSource configuration the query file requ" +
	  "ires.";
      // 
      // SelectDataSource
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
      this.CancelButton = this.buttonExit;
      this.ClientSize = new System.Drawing.Size(434, 618);
      this.Controls.Add(this.label10);
      this.Controls.Add(this.buttonExit);
      this.Controls.Add(this.buttonUseDataSource);
      this.Controls.Add(this.label9);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.HelpButton = true;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SelectDataSource";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Select DataSource";
      this.groupBox1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    private void SelectDataSource_Load(object sender, System.EventArgs e) {
      //
      // Load The different Server Information
      //
      this.textQueryFileDataSourceName.Text = _queryFileDataSourceName;
      this.textQueryFileServerName.Text = _queryFileServerName;
      this.textQueryFileDatabaseName.Text = _queryFileDatabaseName;
      // This text is also used in the error message below, so it must be filled in before the
      // empty check.
      this.textQueryFileServerType.Text = EnumUtility.GetDescription(_queryFileDataSourceProvider);

      //
      // If at least one DataSource exists
      //
      if (_dataSources.Count > 0) {
        //
        // Load the DataSources that are listed in the Object Catalog
        //
        foreach (DataSourceInfo dataSourceInfo in _dataSources) {
          this.listDataSources.Items.Add(dataSourceInfo.Name);
        }
        // The list starts with no selection, so setting index 0 raises SelectedIndexChanged and
        // fills the configured boxes before the user sees the form.
        this.listDataSources.SelectedIndex = 0;
      }
      //
      // Otherwise inform the user there is no DataSource configured for this Provider
      //
      else {
        // Example: with no entries, the message names the provider description shown in the Server
        // Type box.
        MessageBox.Show(
          "No DataSources have been configured for " + this.textQueryFileServerType.Text + "." +
          Environment.NewLine + Environment.NewLine +
          "Please Configure at least one DataSource for this provider type.",
          "Select DataSource Error",
          MessageBoxButtons.OK,
          MessageBoxIcon.Stop,
          MessageBoxDefaultButton.Button1);
        // Cancel tells the caller nothing was chosen, and DataSourceInfo stays null.
        this.DialogResult = DialogResult.Cancel;
        this.Close();
      }
    }

    private void listDataSources_SelectedIndexChanged(object sender, System.EventArgs e) {
      // The list item at this position was added from the collection entry at the same position,
      // so the same index finds its DataSourceInfo.
      DataSourceInfo dataSourceInfo = _dataSources[this.listDataSources.SelectedIndex];
      ConnectionStringParser connectionStringParser = new ConnectionStringParser(dataSourceInfo.ConnectionString);

      this.textConfiguredDataSourceName.Text = dataSourceInfo.Name;
      // Server and database are not stored as separate fields; they are the DataSource and
      // InitialCatalog parts parsed out of the entry's connection string.
      this.textConfiguredServerName.Text = connectionStringParser.DataSource;
      this.textConfiguredDatabaseName.Text = connectionStringParser.InitialCatalog;
      this.textConfiguredServerType.Text = EnumUtility.GetDescription(dataSourceInfo.Provider);
    }

    private void buttonUseDataSource_Click(object sender, System.EventArgs e) {
      // The choice is stored before the dialog closes, so the caller can read it from
      // DataSourceInfo after ShowDialog returns OK.
      _dataSourceInfo = _dataSources[this.listDataSources.SelectedIndex];
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void listDataSources_DoubleClick(object sender, System.EventArgs e) {
      // Reuses the button handler, so a double-click also stores the selection and closes with OK.
      buttonUseDataSource_Click(sender, e);
    }

    /// <summary>
    /// Data Source Info
    /// </summary>
    public DataSourceInfo DataSourceInfo {
      // Null until the user accepts an entry; stays null after Exit or an empty collection.
      get { return _dataSourceInfo; }
    }
  }
}
