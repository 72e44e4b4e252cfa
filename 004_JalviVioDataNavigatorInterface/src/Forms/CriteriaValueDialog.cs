/*
 * A modal dialog that lists the distinct values of one data field and turns the user's pick into a
 * criteria value string. The constructor stores the main form, field, criteria and criteria row,
 * then wires the events. On Load the dialog sets the selection mode from the criteria type and
 * checks a shared error table so a field that failed before is only refetched if the user agrees.
 * It then runs a SELECT DISTINCT query through ADO to fill the list and preselects entries parsed
 * from the row's current value. OK checks the selection, formats it into CriteriaValue and closes
 * with DialogResult.OK.
 */
namespace JalviVio.DataNavigatorInterface.Forms
{
    #region Namespace Inclusions

    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using ADODB;

    #endregion

    public class CriteriaValueDialog : System.Windows.Forms.Form
    {
        #region Class Member Declarations

        private Infragistics.Win.UltraWinTabControl.UltraTabControl utbCriteriaValue;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOk;
        private System.Windows.Forms.ListBox lbValues;
        private System.Windows.Forms.Button btnClearSelection;
        private System.Windows.Forms.Button btnSelectAll;
        private System.Windows.Forms.HelpProvider helpProvider;

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Shared by every instance, so it lasts across dialog openings until ClearErrors runs.
        /// Keys come from GetFullFieldName and values are the failure messages. Load removes a key
        /// before refetching, so the Add calls in FillListBox do not meet a key that is already
        /// there.
        /// </summary>
        private static Hashtable _errors = new Hashtable();

        private DataNavigatorUserInterface _mainForm = null;
        private BEL.DataBaseModel.FieldInfo _fieldInfo = null;
        private ReportEngine.Criteria _criteria = null;
        private DataRow _criteriaDataRow = null;
        private int _parameterId = -1;
        /// <summary>
        /// Holds the row's existing value after Load and the newly formatted value after a
        /// successful OK. Callers read it through CriteriaValue.
        /// </summary>
        private string _criteriaValue = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent has to run first, because the event wiring below uses the controls
        /// it creates.
        /// </summary>
        public CriteriaValueDialog(DataNavigatorUserInterface mainForm, BEL.DataBaseModel.FieldInfo fieldInfo, ReportEngine.Criteria criteria, DataRow criteriaDataRow)
        {
            InitializeComponent();

            _mainForm = mainForm;
            _fieldInfo = fieldInfo;
            _criteria = criteria;
            _criteriaDataRow = criteriaDataRow;

            #region Event Wire Up

            this.Load += new System.EventHandler(this.CriteriaValue_Load);
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            this.lbValues.DoubleClick += new System.EventHandler(this.lbValues_DoubleClick);
            this.btnClearSelection.Click += new System.EventHandler(this.btnClearSelection_Click);
            this.lbValues.SelectedIndexChanged += new System.EventHandler(this.lbValues_SelectedIndexChanged);
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);

            #endregion
        }

        #endregion

        #region Class Method Declarations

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CriteriaValueDialog));
            this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.btnClearSelection = new System.Windows.Forms.Button();
            this.lbValues = new System.Windows.Forms.ListBox();
            this.utbCriteriaValue = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOk = new System.Windows.Forms.Button();
            this.helpProvider = new System.Windows.Forms.HelpProvider();
            this.ultraTabPageControl2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utbCriteriaValue)).BeginInit();
            this.utbCriteriaValue.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraTabPageControl2
            // 
            this.ultraTabPageControl2.Controls.Add(this.panel1);
            this.ultraTabPageControl2.Location = new System.Drawing.Point(1, 24);
            this.ultraTabPageControl2.Name = "ultraTabPageControl2";
            this.ultraTabPageControl2.Size = new System.Drawing.Size(342, 244);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnSelectAll);
            this.panel1.Controls.Add(this.btnClearSelection);
            this.panel1.Controls.Add(this.lbValues);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(466, 496);
            this.panel1.TabIndex = 2;
            // 
            // btnSelectAll
            // 
            this.helpProvider.SetHelpString(this.btnSelectAll, "Click this button to select all Criteria values.  Only applicable for In clause.");
            this.btnSelectAll.Location = new System.Drawing.Point(96, 203);
            this.btnSelectAll.Name = "btnSelectAll";
            this.helpProvider.SetShowHelp(this.btnSelectAll, true);
            this.btnSelectAll.Size = new System.Drawing.Size(90, 27);
            this.btnSelectAll.TabIndex = 2;
            this.btnSelectAll.Text = "Select &All";
            // 
            // btnClearSelection
            // 
            this.btnClearSelection.Enabled = false;
            this.helpProvider.SetHelpString(this.btnClearSelection, "Click this button to clear all selected Criteria values.");
            this.btnClearSelection.Location = new System.Drawing.Point(202, 203);
            this.btnClearSelection.Name = "btnClearSelection";
            this.helpProvider.SetShowHelp(this.btnClearSelection, true);
            this.btnClearSelection.Size = new System.Drawing.Size(115, 27);
            this.btnClearSelection.TabIndex = 3;
            this.btnClearSelection.Text = "C&lear Selection";
            // 
            // lbValues
            // 
            this.helpProvider.SetHelpString(this.lbValues, "Select the Criteria value(s) from this list box.");
            this.lbValues.ItemHeight = 16;
            this.lbValues.Location = new System.Drawing.Point(19, 18);
            this.lbValues.Name = "lbValues";
            this.lbValues.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.helpProvider.SetShowHelp(this.lbValues, true);
            this.lbValues.Size = new System.Drawing.Size(307, 148);
            this.lbValues.TabIndex = 1;
            // 
            // utbCriteriaValue
            // 
            this.utbCriteriaValue.Controls.Add(this.ultraTabSharedControlsPage1);
            this.utbCriteriaValue.Controls.Add(this.ultraTabPageControl2);
            this.utbCriteriaValue.Location = new System.Drawing.Point(6, 6);
            this.utbCriteriaValue.Name = "utbCriteriaValue";
            this.utbCriteriaValue.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.utbCriteriaValue.Size = new System.Drawing.Size(346, 271);
            this.utbCriteriaValue.TabIndex = 34;
            ultraTab1.Key = "Criteria Value";
            ultraTab1.TabPage = this.ultraTabPageControl2;
            ultraTab1.Text = "Criteria Value";
            this.utbCriteriaValue.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1});
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(342, 244);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpProvider.SetHelpString(this.cmdCancel, "Click this button to cancel and exit this dialog.");
            this.cmdCancel.Location = new System.Drawing.Point(250, 295);
            this.cmdCancel.Name = "cmdCancel";
            this.helpProvider.SetShowHelp(this.cmdCancel, true);
            this.cmdCancel.Size = new System.Drawing.Size(90, 27);
            this.cmdCancel.TabIndex = 11;
            this.cmdCancel.Text = "&Cancel";
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.helpProvider.SetHelpString(this.cmdOk, "Click here to populate Criteria Values with selected value(s).");
            this.cmdOk.Location = new System.Drawing.Point(144, 295);
            this.cmdOk.Name = "cmdOk";
            this.helpProvider.SetShowHelp(this.cmdOk, true);
            this.cmdOk.Size = new System.Drawing.Size(90, 27);
            this.cmdOk.TabIndex = 10;
            this.cmdOk.Text = "&OK";
            // 
            // CriteriaValueDialog
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(357, 332);
            this.Controls.Add(this.utbCriteriaValue);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CriteriaValueDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Criteria Value";
            this.ultraTabPageControl2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.utbCriteriaValue)).EndInit();
            this.utbCriteriaValue.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private void DisplayError(string message)
        {
            MessageBox.Show(message, "Criteria Value Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Throws CriteriaValueDialogException, which cmdOk_Click catches and shows, so the dialog
        /// stays open. Between needs exactly two selected items; for example, three selected items
        /// fails. Comparison lists use SelectionMode.One, so they never have more than one.
        /// </summary>
        private void ValidateValue()
        {
            if (lbValues.SelectedItems.Count == 0)
            {
                throw new CriteriaValueDialogException("Please select a value.");
            }
            if (_criteria.CriteriaType == ReportEngine.CriteriaType.Between && lbValues.SelectedItems.Count != 2)
            {
                throw new CriteriaValueDialogException("Please select only two values for Between range.");
            }
        }

        /// <summary>
        /// Builds a one-field report data set and asks the SQL builder for the data source to
        /// produce its query. The three report exceptions are rewrapped with the same message as
        /// CriteriaValueDialogException.
        /// </summary>
        private string BuildSql()
        {
            string returnSql = string.Empty;
            ReportEngine.ReportDataSet rds = new ReportEngine.ReportDataSet(_mainForm.UserPreferences);
            SQLBuilder.ISqlBuilderBase sqlBuilder = null;

            try
            {
                rds.SelectionDataTable.AddRow(_fieldInfo);
                sqlBuilder = SQLBuilder.SqlBuilderFactory.GetSqlBuilder(_mainForm.DataSourceInfo);
                sqlBuilder.DisplayErrors = false;
                // Uses the same builder settings as cmdOk_Click.
                sqlBuilder.EmbedParameterValues = false;
                returnSql = sqlBuilder.BuildSQL(rds, _mainForm.DataSourceInfo);
                // Inserts at index 6, directly after a leading "SELECT". For example, "SELECT a
                // FROM t" becomes "SELECT DISTINCT a FROM t".
                returnSql = returnSql.Insert(6, " DISTINCT");
            }
            catch (ReportEngine.ReportDataException err)
            {
                throw new CriteriaValueDialogException(err.Message);
            }
            catch (ReportEngine.ReportDataExcludeFieldException err)
            {
                throw new CriteriaValueDialogException(err.Message);
            }
            catch (ReportEngine.ReportDataFieldAlreadyPresentException err)
            {
                throw new CriteriaValueDialogException(err.Message);
            }

            return returnSql;
        }

        /// <summary>
        /// Runs the distinct-values query through ADO. It copies the Recordset into a DataTable
        /// with OleDbDataAdapter.Fill and adds the first column of each row to the list.
        /// </summary>
        private void FillListBox()
        {
            Recordset recordSet = null;
            Connection cnn = null;
            OleDbDataAdapter adapter = new OleDbDataAdapter();
            DataSet dataSet = null;
            DataTable dataTable = null;
            string sql = string.Empty;
            dataSet = new DataSet("Values");
            dataTable = dataSet.Tables.Add();
            // BuildSql runs before the try, so its exceptions go to the caller and are not
            // recorded in _errors.
            sql = BuildSql();

            try
            {
                try
                {
                    cnn = BEL.AdoUtility.OpenConnection(_mainForm.DataSourceInfo.ConnectionString);
                    recordSet = BEL.AdoUtility.OpenRecordSet(cnn, sql);
                    adapter.Fill(dataTable, recordSet);

                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Values are trimmed and empty ones are skipped, so "abc  " is listed as
                        // "abc" and blank values never appear. Later lookups in Load compare
                        // against these trimmed strings.
                        string value = row[0].ToString().Trim();
                        if (value.Length > 0)
                        {
                            lbValues.Items.Add(value);
                        }
                    }
                }
                catch (COMException err)
                {
                    string message = string.Format(
                        CultureInfo.InvariantCulture,
                        "Error reading distinct data values for {0}.{1}{1}Please enter your criteria value manually in the Data Grid text box.{1}Full Error: {2}",
                        _fieldInfo.FullName,
                        Environment.NewLine,
                        err.Message);
                    DisplayError(message);
                    // Recording the failure makes the next opening for this field ask before
                    // querying again.
                    _errors.Add(GetFullFieldName(), err.Message);
                }
                catch (BEL.AdoUtilityException err)
                {
                    DisplayError(err.Message);
                    _errors.Add(GetFullFieldName(), err.Message);
                }
            }
            finally
            {
                // The finally block releases the recordset and the connection whether or not
                // reading succeeded.
                BEL.AdoUtility.CloseRecordSet(recordSet);
                recordSet = null;
                BEL.AdoUtility.CloseConnection(cnn);
                cnn = null;
            }
        }

        /// <summary>
        /// Builds the key for _errors from the data source, catalog, user name and field full name,
        /// separated by semicolons, for example "srv;sales;user1;Orders.Status". The same field
        /// reached through another server, catalog or login gets its own entry.
        /// </summary>
        private string GetFullFieldName()
        {
            string returnValue = string.Empty;
            BEL.ConnectionStringParser cnnString = null;
            cnnString = new BEL.ConnectionStringParser(_mainForm.DataSourceInfo.ConnectionString);
            returnValue = string.Format(
                CultureInfo.InvariantCulture,
                "{0};{1};{2};{3}",
                cnnString.DataSource,
                cnnString.InitialCatalog,
                cnnString.UserName,
                _fieldInfo.FullName);
            return returnValue;
        }

        #endregion

        #region Class Properties

        /// <summary>
        /// Empties the shared error table, so the next dialog for any field fetches its values
        /// without asking first.
        /// </summary>
        public static void ClearErrors()
        {
            _errors.Clear();
        }

        public string CriteriaValue
        {
            get { return _criteriaValue; }
        }

        public int ParameterId
        {
            get { return _parameterId; }
        }

        #endregion

        #region Event Handlers

        private void CriteriaValue_Load(object sender, System.EventArgs e)
        {
            string fullName = string.Empty;
            fullName = GetFullFieldName();

            // Overrides the designer's MultiExtended mode. Comparison allows one pick, while In
            // and Between use MultiSimple, where each click toggles an item. Any other type keeps
            // MultiExtended.
            switch (_criteria.CriteriaType)
            {
                case ReportEngine.CriteriaType.Comparison:
                    lbValues.SelectionMode = SelectionMode.One;
                    break;

                case ReportEngine.CriteriaType.In:
                case ReportEngine.CriteriaType.Between:
                    lbValues.SelectionMode = SelectionMode.MultiSimple;
                    break;

                default:
                    break;
            }

            if (_errors.Contains(fullName))
            {
                DialogResult result = DialogResult.No;
                // No is the default button, so pressing Enter skips the retry.
                result = MessageBox.Show(
                    this,
                    "The previous attempt to retrieve a list of distinct values for this data field resulted in an error." + Environment.NewLine + Environment.NewLine +
                    "Click Yes to try and fetch the list of distinct values again." + Environment.NewLine +
                    "Click No to exit this dialog and manually enter a value in the Data Grid text box",
                    "Criteria Values",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2);

                if (result == DialogResult.No)
                {
                    // Returning right after Close keeps the query and the preselection below from
                    // running.
                    this.Close();
                    return;
                }

                _errors.Remove(fullName);
            }

            this.FillListBox();

            // The column enum is converted to an int index into the criteria row.
            _criteriaValue = _criteriaDataRow[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].ToString();

            switch (_criteria.CriteriaType)
            {
                case ReportEngine.CriteriaType.Comparison:
                    if (_criteriaValue.Length > 0)
                    {
                        // Only quotes at the ends are removed, so "'NY'" becomes "NY" and is
                        // matched against the list text.
                        _criteriaValue = _criteriaValue.Trim('\'');
                        if (lbValues.Items.Contains(_criteriaValue))
                        {
                            lbValues.SelectedIndex = lbValues.Items.IndexOf(_criteriaValue);
                        }
                    }
                    btnSelectAll.Enabled = false;
                    break;

                case ReportEngine.CriteriaType.In:
                    if (_criteriaValue.Length > 0)
                    {
                        // "'NY','LA'" splits into "'NY'" and "'LA'", which become "NY" and "LA".
                        // In a multi-selection list, setting SelectedIndex adds the item to the
                        // selection, so every match stays selected.
                        string[] values = _criteriaValue.Split(',');
                        foreach (string v in values)
                        {
                            string nv = v.Trim('\'');
                            if (lbValues.Items.Contains(nv))
                            {
                                lbValues.SelectedIndex = lbValues.Items.IndexOf(nv);
                            }
                        }

                    }

                    btnSelectAll.Enabled = true;
                    break;

                case ReportEngine.CriteriaType.Between:
                    if (_criteriaValue.Length > 0)
                    {
                        // For "'A' AND 'Z'", index1 is 3 and index2 is 4. value1 is "'A'" and
                        // value2 is the text from index 8 onward, "'Z'", and both are unquoted
                        // below.
                        int index1 = _criteriaValue.IndexOf(" AND");
                        int index2 = _criteriaValue.LastIndexOf("AND ");

                        if (index1 != -1 && index2 != -1)
                        {
                            string value1 = _criteriaValue.Substring(0, index1);
                            string value2 = _criteriaValue.Substring(index2 + 4, (_criteriaValue.Length - (index2 + 4)));

                            value1 = value1.Trim('\'');
                            value2 = value2.Trim('\'');


                            // Both ends must be in the list, otherwise neither is preselected.
                            if (lbValues.Items.Contains(value1) && lbValues.Items.Contains(value2))
                            {
                                lbValues.SelectedIndex = lbValues.Items.IndexOf(value1);
                                lbValues.SelectedIndex = lbValues.Items.IndexOf(value2);
                            }
                        }
                    }
                    btnSelectAll.Enabled = false;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// A double-click acts the same as pressing OK, so the same validation and formatting
        /// apply.
        /// </summary>
        private void lbValues_DoubleClick(object sender, EventArgs e)
        {
            cmdOk_Click(sender, e);
        }

        /// <summary>
        /// On success, setting DialogResult to OK closes the modal dialog. On a validation or
        /// report error the message is shown, DialogResult is not set and the dialog stays open.
        /// </summary>
        private void cmdOk_Click(object sender, System.EventArgs e)
        {
            try
            {
                SQLBuilder.ISqlBuilderBase sqlBuilder = null;

                ValidateValue();

                // The value is cleared only after validation passes, so a failed attempt keeps the
                // value loaded in Load.
                _criteriaValue = string.Empty;

                sqlBuilder = SQLBuilder.SqlBuilderFactory.GetSqlBuilder(_mainForm.DataSourceInfo);
                sqlBuilder.DisplayErrors = false;
                sqlBuilder.EmbedParameterValues = false;

                switch (_criteria.CriteriaType)
                {
                    case ReportEngine.CriteriaType.Comparison:
                        // Comparison takes the list text as it is, without passing it through the
                        // SQL builder.
                        _criteriaValue = lbValues.SelectedItem.ToString();
                        break;
                    case ReportEngine.CriteriaType.Between:
                        // SelectedItems is ordered by list position, so the item higher in the
                        // list comes first whatever the click order.
                        _criteriaValue = string.Format(
                            CultureInfo.InvariantCulture,
                            "{0} AND {1}",
                            sqlBuilder.GetBetweenCriteriaString(_fieldInfo, lbValues.SelectedItems[0].ToString()),
                            sqlBuilder.GetBetweenCriteriaString(_fieldInfo, lbValues.SelectedItems[1].ToString()));
                        break;
                    case ReportEngine.CriteriaType.In:
                        // Each selected item is formatted by the builder and joined with commas
                        // and no trailing comma, so three picks give "x,y,z" in the builder's
                        // format.
                        for (int i = 0; i < lbValues.SelectedItems.Count; i++)
                        {
                            _criteriaValue += sqlBuilder.GetBetweenCriteriaString(_fieldInfo, lbValues.SelectedItems[i].ToString());
                            if (i != lbValues.SelectedItems.Count - 1)
                            {
                                _criteriaValue += ",";
                            }
                        }
                        break;
                    default:
                        break;
                }

                this.DialogResult = DialogResult.OK;
            }
            catch (ReportEngine.ReportDataException err)
            {
                DisplayError(err.Message);
            }
            catch (CriteriaValueDialogException err)
            {
                DisplayError(err.Message);
            }
        }

        private void btnClearSelection_Click(object sender, System.EventArgs e)
        {
            // Disabling the button right away matches the rule in lbValues_SelectedIndexChanged
            // for an empty selection.
            lbValues.ClearSelected();
            btnClearSelection.Enabled = false;
        }

        /// <summary>
        /// Clears the selection first, then sets SelectedIndex for each item. In the
        /// multi-selection mode used for In, this adds every item to the selection.
        /// </summary>
        private void btnSelectAll_Click(object sender, System.EventArgs e)
        {
            lbValues.ClearSelected();
            for (int i = 0; i < lbValues.Items.Count; i++)
            {
                lbValues.SelectedIndex = i;
            }
        }

        /// <summary>
        /// Clear Selection is enabled whenever something is selected. Select All is enabled only
        /// for In criteria while some item is unselected, so an empty list, with 0 of 0 selected,
        /// leaves it disabled.
        /// </summary>
        private void lbValues_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lbValues.SelectedIndices.Count > 0)
            {
                btnClearSelection.Enabled = true;
            }
            else
            {
                btnClearSelection.Enabled = false;
            }

            if (lbValues.SelectedIndices.Count == lbValues.Items.Count || _criteria.CriteriaType != ReportEngine.CriteriaType.In)
            {
                btnSelectAll.Enabled = false;
            }
            else
            {
                btnSelectAll.Enabled = true;
            }
        }

        #endregion
    }

    #region Exception Class Definition

    /// <summary>
    /// Carries user-facing messages for selection and query-building problems. cmdOk_Click shows
    /// them through DisplayError, and the protected constructor supports serialization.
    /// </summary>
    [Serializable]
    public class CriteriaValueDialogException : System.ApplicationException
    {
        public CriteriaValueDialogException()
            : base()
        { }
        public CriteriaValueDialogException(string message)
            : base(message)
        { }
        public CriteriaValueDialogException(string message, Exception innerException)
            : base(message, innerException)
        { }
        protected CriteriaValueDialogException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }

    #endregion
}
