/*
 * Main window of a query builder. It shows a tree of data sources, a schema tree, grids for
 * selection, criteria and relationships, and a preview grid with an XML text tab. The constructor
 * builds the designer controls, then init wires events, loads user preferences, creates the
 * ReportDataSet whose tables back the three editing grids, builds menus and fills the data-source
 * tree. Menu, toolbar and context-menu clicks run command objects that are given this form and act
 * through its public properties. Checking a data-source node loads its schema into the schema tree
 * and sets _dataSourceNode. EnableButtons and DisableButtons keep toolbar and menu states in step
 * with grid row counts and that node. BuildSqlStatement and the clause builders give ReportDataSet
 * and the current source's info to a builder from SqlBuilderFactory.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinTabs;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using JalviVio.ReportEngine;
using JalviVio.ReportEngine.LegacyReportReader;
using JalviVio.BEL;
using JalviVio.BEL.Forms;
using JalviVio.DataNavigatorInterface.Commands;
using JalviVio.DataNavigatorInterface.Controls;
using JalviVio.SchemaBuilder;
using JalviVio.SQLBuilder;
using JalviVio.BIExcelTools.Messages;

namespace JalviVio.DataNavigatorInterface.Forms
{
    /// <summary>
    /// Summary description for DataNavigatorInterface.
    /// </summary>
    public class DataNavigatorUserInterface : System.Windows.Forms.Form
    {
        /// <summary>
        /// Image list exposed through the ImageList property for other classes to use.
        /// </summary>
        private System.Windows.Forms.ImageList imgList;
        /// <summary>
        /// Drop-down menu for the export toolbar button. CreateExportContextMenu builds it and
        /// attaches it to the button at ToolbarIndex.ExportReport.
        /// </summary>
        public ContextMenu	contextMenu_ExportToolbarOptions;
        /// <summary>
        /// Each value is the position of a button in tbMain.Buttons, in the order
        /// InitializeComponent adds them. Separators take positions 5, 9 and 12. tbMain_ButtonClick
        /// casts the clicked button's index back to this enum, so adding or reordering toolbar
        /// buttons without changing these values would dispatch clicks to the wrong command.
        /// </summary>
        public enum ToolbarIndex {
			NewReport = 0,
			OpenReport = 1,
			SaveReport = 2,
			PreviewReport = 3,
			ExportReport = 4,
			seperator1 = 5,
			NewDataSource = 6,
			EditDataSource = 7,
			DeleteDataSource = 8,
			seperator2 = 9,
			ViewSql = 10,
			RefreshSchema = 11,
			seperator3 = 12,
			ReadyReports = 13
		};

        private System.ComponentModel.IContainer components;

        private MainMenu main;


		private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.ToolBar tbMain;
        private System.Windows.Forms.Panel panelLeft;

        private UltraTabControl utbDatasources;

        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage2;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
        private UltraTree _dataSourcesTreeView;
        
        private UltraTabControl utbDatabaseDetails;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
      
		private UltraTree _tablesAndViewsTreeView;

        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel panelRight;
        private System.Windows.Forms.Panel panelRightBottom;

        private UltraTabControl utbPreview;

        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage4;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl4;
        private UltraGrid _previewGrid;

        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl5;
        private System.Windows.Forms.TextBox txtXML;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.Panel panelRightTop;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage3;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl3;

        private UltraTabControl utbReportBuilder;
     
        private UltraStatusBar statusBarStatus;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl6;

        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage5;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl7;
        private UltraGrid _criteriaGrid;

        private UltraGrid _selectionGrid;

        private System.Windows.Forms.Panel panelSelectionButtons;
        
        private UltraTabControl utbCriteria;
        private Infragistics.Win.Misc.UltraButton moveSelectionRowUp;
        private Infragistics.Win.Misc.UltraButton moveSelectionRowDown;
        private Infragistics.Win.Misc.UltraButton removeSelectionRow;
        private System.Windows.Forms.Panel panelCriteriaButtons;
        private Infragistics.Win.Misc.UltraButton cmdCriteriaGrouping;
        private Infragistics.Win.Misc.UltraButton removeCriteriaRow;
        
        /// <summary>
        /// Static, so it is created when the class is first used. UI_Activated closes it on the
        /// form's first activation.
        /// </summary>
        private static JalviVio.BEL.Forms.SplashScreen _splashScreen = new JalviVio.BEL.Forms.SplashScreen();
        
        private System.Windows.Forms.ToolBarButton tbbNewReport;
        private System.Windows.Forms.ImageList imageListToolbarIcons;
        private System.Windows.Forms.ToolBarButton tbbOpenReport;
        private System.Windows.Forms.ToolBarButton tbbSaveReport;
        private System.Windows.Forms.ToolBarButton tbbPreviewReport;
        private System.Windows.Forms.ToolBarButton tbbExportToExcel;
        private System.Windows.Forms.ToolBarButton tbbViewSql;
        private System.Windows.Forms.ImageList imageListDataGridIcons;
        private System.Windows.Forms.Panel panelRelationshipButtons;
        private UltraGrid _relationshipGrid;
        private Infragistics.Win.Misc.UltraButton btnRelationshipNew;
        private Infragistics.Win.Misc.UltraButton btnRelationshipImport;
        private Infragistics.Win.Misc.UltraButton btnRelationshipEdit;
        private Infragistics.Win.Misc.UltraButton btnRelationshipDelete;
        private System.Windows.Forms.ToolTip toolTipDataGridIcons;
        private System.Windows.Forms.Panel panelPreviewButtons;
        private Infragistics.Win.Misc.UltraButton cmdPreviewReport;
        private Infragistics.Win.Misc.UltraButton cmdPreviewTop25;
        private System.Windows.Forms.ToolBarButton tbbNewDatatSouce;
        private System.Windows.Forms.ToolBarButton tbbEditDataSource;
        private System.Windows.Forms.ToolBarButton tbbDeleteDataSource;
        private System.Windows.Forms.ToolBarButton tbbRefreshSchema;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton toolBarButton2;
        private System.Windows.Forms.ToolBarButton toolBarButton3;
        private System.Windows.Forms.ToolBarButton tbbReadyReports;
		/// <summary>
		/// Optional outer form. The constructor hides it, and UI_Closing closes it once this window
		/// is allowed to close.
		/// </summary>
		private System.Windows.Forms.Form					_form;
        private ConfigurationManager                        _configurationManager;

		/// <summary>
		/// Created in init once preferences are loaded. The selection, criteria and relationship
		/// grids bind to its tables, and ClearGrids clears and rebinds them.
		/// </summary>
		private ReportDataSet								_reportDataSet					= null;
		private UserPreferences                             _userPreferences                = null;
		/// <summary>
		/// Text of the last data-source node whose schema loaded, set in
		/// _dataSourcesTreeView_AfterCheck.
		/// </summary>
		private string										_dataSource						= "";

		/// <summary>
		/// Tag of the checked data-source node, or null when none is checked. Button enabling
		/// depends on it, and BuildSqlStatement, BuildFormClause and BuildWhereClause use it
		/// without a null check, so callers need a source to be checked first.
		/// </summary>
		private DataSourceNode								_dataSourceNode					= null;
        private SchemaUltraTreeView                         _schemaTreeView                 = null;
		/// <summary>
		/// True until UI_Activated has run its one-time startup work.
		/// </summary>
		private bool										_firstActivation				= true;
        /// <summary>
        /// Path of the open query file. Set through QueryFileName so the window title follows it.
        /// </summary>
        private string										_queryFileName					= string.Empty;
        /// <summary>
        /// Path of a temporary query file. ClearGrids deletes that file when the path is not empty.
        /// </summary>
        private string										_tempFileName					= string.Empty;
        /// <summary>
        /// Row limit for preview queries. It starts at 25 to match the limit menu item that is
        /// checked at startup, and previewLimitClick changes it.
        /// </summary>
        private int											_previewGridRowLimit			= 25;

        /// <summary>
        /// Command-line arguments, read once in UI_Activated to open a query file passed at
        /// startup.
        /// </summary>
        private string[]                                    _commandLineArguments            = null;

        /// <summary>
        /// The context menus are created empty here and filled by the Create...ContextMenu methods
        /// that init calls.
        /// </summary>
        private System.Windows.Forms.ContextMenu _dataSourcesContextMenu = new ContextMenu();
        private System.Windows.Forms.ContextMenu _previewContextMenu = new ContextMenu();
        private System.Windows.Forms.ContextMenu _previewLimitContextMenu = new ContextMenu();
        private System.Windows.Forms.ContextMenu _schemaTreeViewContextMenu = new ContextMenu();
        private System.Windows.Forms.ContextMenu _selectionContextMenu = new ContextMenu();
        private System.Windows.Forms.ContextMenu _criteriaContextMenu = new ContextMenu();
        private System.Windows.Forms.ContextMenu _relationshipContextMenu = new ContextMenu();

        /// <summary>
        /// Hides the outer form before building this one. InitializeComponent must run before init,
        /// because init attaches handlers to the controls it creates. The arguments are only stored
        /// here and are acted on at first activation.
        /// </summary>
        public DataNavigatorUserInterface(System.Windows.Forms.Form form, String[] args)
        {
            if ( form != null )
            {
                _form = form;
                form.Visible    = false;
            }

            InitializeComponent();
			init();
            _commandLineArguments      = args;
        }

        /// <summary>
        /// Disposes the designer container, which holds the image lists and the tooltip created
        /// with it.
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer-generated layout. The appearances keyed "AccessIcon", "DBIcon" and similar are
		/// looked up by those keys in LoadDataSources. The status panel keys "Status",
		/// "PreviewRowCount" and "Progress" are read by key elsewhere in this class. The Image
		/// numbers on button appearances are indexes into the image list each button uses.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance("AccessIcon", 22086407);
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DataNavigatorUserInterface));
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance("AS400Icon", 22158235);
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance("DB2Icon", 22206391);
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance("MySQLIcon", 22219079);
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance("SQLIcon", 22236766);
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance("OracleIcon", 22249672);
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance("genericIcon", 22263079);
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance("DBIcon", 22507688);
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance("CsvFiles", 9141251);
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance("ExcelWorkbook", 10034266);
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance("WebTrends", 8625688);
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.Override _dataSourcesTreeView_Override = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridLayout ultraGridLayout4 = new Infragistics.Win.UltraWinGrid.UltraGridLayout();
            Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab4 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab5 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab6 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab7 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel _statusBar_ProgramStatus = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel _statusBar_RowCount = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel _statusBar_ProgressPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this._dataSourcesTreeView = new Infragistics.Win.UltraWinTree.UltraTree();
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this._tablesAndViewsTreeView = new Infragistics.Win.UltraWinTree.UltraTree();
            this.ultraTabPageControl4 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.panelPreviewButtons = new System.Windows.Forms.Panel();
            this.cmdPreviewTop25 = new Infragistics.Win.Misc.UltraButton();
            this.imageListDataGridIcons = new System.Windows.Forms.ImageList(this.components);
            this.cmdPreviewReport = new Infragistics.Win.Misc.UltraButton();
            this.imageListToolbarIcons = new System.Windows.Forms.ImageList(this.components);
            this._previewGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraTabPageControl5 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.txtXML = new System.Windows.Forms.TextBox();
            this.ultraTabPageControl3 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.panelSelectionButtons = new System.Windows.Forms.Panel();
            this.removeSelectionRow = new Infragistics.Win.Misc.UltraButton();
            this.moveSelectionRowDown = new Infragistics.Win.Misc.UltraButton();
            this.moveSelectionRowUp = new Infragistics.Win.Misc.UltraButton();
            this._selectionGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraTabPageControl6 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.panelRelationshipButtons = new System.Windows.Forms.Panel();
            this.btnRelationshipDelete = new Infragistics.Win.Misc.UltraButton();
            this.btnRelationshipEdit = new Infragistics.Win.Misc.UltraButton();
            this.btnRelationshipImport = new Infragistics.Win.Misc.UltraButton();
            this.btnRelationshipNew = new Infragistics.Win.Misc.UltraButton();
            this._relationshipGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraTabPageControl7 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.panelCriteriaButtons = new System.Windows.Forms.Panel();
            this.removeCriteriaRow = new Infragistics.Win.Misc.UltraButton();
            this.cmdCriteriaGrouping = new Infragistics.Win.Misc.UltraButton();
            this._criteriaGrid = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.utbDatasources = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage2 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.utbDatabaseDetails = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.panelRightBottom = new System.Windows.Forms.Panel();
            this.utbPreview = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage4 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.utbReportBuilder = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage3 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.utbCriteria = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage5 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.tbMain = new System.Windows.Forms.ToolBar();
            this.tbbNewReport = new System.Windows.Forms.ToolBarButton();
            this.tbbOpenReport = new System.Windows.Forms.ToolBarButton();
            this.tbbSaveReport = new System.Windows.Forms.ToolBarButton();
            this.tbbPreviewReport = new System.Windows.Forms.ToolBarButton();
            this.tbbExportToExcel = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.tbbNewDatatSouce = new System.Windows.Forms.ToolBarButton();
            this.tbbEditDataSource = new System.Windows.Forms.ToolBarButton();
            this.tbbDeleteDataSource = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.tbbViewSql = new System.Windows.Forms.ToolBarButton();
            this.tbbRefreshSchema = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.tbbReadyReports = new System.Windows.Forms.ToolBarButton();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panelRight = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.panelRightTop = new System.Windows.Forms.Panel();
            this.statusBarStatus = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.toolTipDataGridIcons = new System.Windows.Forms.ToolTip(this.components);
            this.ultraTabPageControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._dataSourcesTreeView)).BeginInit();
            this.ultraTabPageControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tablesAndViewsTreeView)).BeginInit();
            this.ultraTabPageControl4.SuspendLayout();
            this.panelPreviewButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._previewGrid)).BeginInit();
            this.ultraTabPageControl5.SuspendLayout();
            this.ultraTabPageControl3.SuspendLayout();
            this.panelSelectionButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._selectionGrid)).BeginInit();
            this.ultraTabPageControl6.SuspendLayout();
            this.panelRelationshipButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._relationshipGrid)).BeginInit();
            this.ultraTabPageControl7.SuspendLayout();
            this.panelCriteriaButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._criteriaGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.utbDatasources)).BeginInit();
            this.utbDatasources.SuspendLayout();
            this.ultraTabSharedControlsPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utbDatabaseDetails)).BeginInit();
            this.utbDatabaseDetails.SuspendLayout();
            this.ultraTabSharedControlsPage1.SuspendLayout();
            this.panelRightBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utbPreview)).BeginInit();
            this.utbPreview.SuspendLayout();
            this.ultraTabSharedControlsPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utbReportBuilder)).BeginInit();
            this.utbReportBuilder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utbCriteria)).BeginInit();
            this.utbCriteria.SuspendLayout();
            this.panelLeft.SuspendLayout();
            this.panelRight.SuspendLayout();
            this.panelRightTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraTabPageControl2
            // 
            this.ultraTabPageControl2.Controls.Add(this._dataSourcesTreeView);
            this.helpProvider1.SetHelpString(this.ultraTabPageControl2, "");
            this.ultraTabPageControl2.Location = new System.Drawing.Point(1, 23);
            this.ultraTabPageControl2.Name = "ultraTabPageControl2";
            this.helpProvider1.SetShowHelp(this.ultraTabPageControl2, true);
            this.ultraTabPageControl2.Size = new System.Drawing.Size(215, 143);
            // 
            // _dataSourcesTreeView
            // 
            this._dataSourcesTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance1.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            this._dataSourcesTreeView.Appearance = appearance1;
            appearance2.Image = ((object)(resources.GetObject("appearance2.Image")));
            appearance3.Image = ((object)(resources.GetObject("appearance3.Image")));
            appearance4.Image = ((object)(resources.GetObject("appearance4.Image")));
            appearance5.Image = ((object)(resources.GetObject("appearance5.Image")));
            appearance6.Image = ((object)(resources.GetObject("appearance6.Image")));
            appearance7.Image = ((object)(resources.GetObject("appearance7.Image")));
            appearance8.Image = ((object)(resources.GetObject("appearance8.Image")));
            appearance9.Image = ((object)(resources.GetObject("appearance9.Image")));
            appearance10.Image = ((object)(resources.GetObject("appearance10.Image")));
            appearance11.Image = ((object)(resources.GetObject("appearance11.Image")));
            appearance12.Image = ((object)(resources.GetObject("appearance12.Image")));
            this._dataSourcesTreeView.Appearances.AddRange(new Infragistics.Win.Appearance[] {
            appearance2,
            appearance3,
            appearance4,
            appearance5,
            appearance6,
            appearance7,
            appearance8,
            appearance9,
            appearance10,
            appearance11,
            appearance12});
            this._dataSourcesTreeView.FullRowSelect = true;
            this.helpProvider1.SetHelpString(this._dataSourcesTreeView, "");
            this._dataSourcesTreeView.ImageTransparentColor = System.Drawing.Color.White;
            this._dataSourcesTreeView.Location = new System.Drawing.Point(-1, -1);
            this._dataSourcesTreeView.Name = "_dataSourcesTreeView";
            this._dataSourcesTreeView.Size = new System.Drawing.Size(217, 146);
            this._dataSourcesTreeView.TabIndex = 5;
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Controls.Add(this._tablesAndViewsTreeView);
            this.ultraTabPageControl1.Location = new System.Drawing.Point(1, 23);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(219, 338);
            // 
            // _tablesAndViewsTreeView
            // 
            this._tablesAndViewsTreeView.AllowDrop = true;
            this._tablesAndViewsTreeView.AlphaBlendMode = Infragistics.Win.AlphaBlendMode.DragImage;
            this._tablesAndViewsTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance13.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            this._tablesAndViewsTreeView.Appearance = appearance13;
            this.helpProvider1.SetHelpString(this._tablesAndViewsTreeView, "");
            this._tablesAndViewsTreeView.HideSelection = false;
            this._tablesAndViewsTreeView.Location = new System.Drawing.Point(-1, -1);
            this._tablesAndViewsTreeView.Name = "_tablesAndViewsTreeView";
            _dataSourcesTreeView_Override.SelectionType = Infragistics.Win.UltraWinTree.SelectType.ExtendedAutoDrag;
            this._tablesAndViewsTreeView.Override = _dataSourcesTreeView_Override;
            this._tablesAndViewsTreeView.Size = new System.Drawing.Size(220, 339);
            this._tablesAndViewsTreeView.TabIndex = 1;
            // 
            // ultraTabPageControl4
            // 
            this.ultraTabPageControl4.Controls.Add(this.panelPreviewButtons);
            this.ultraTabPageControl4.Controls.Add(this._previewGrid);
            this.ultraTabPageControl4.Location = new System.Drawing.Point(1, 23);
            this.ultraTabPageControl4.Name = "ultraTabPageControl4";
            this.ultraTabPageControl4.Size = new System.Drawing.Size(396, 161);
            // 
            // panelPreviewButtons
            // 
            this.panelPreviewButtons.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelPreviewButtons.Controls.Add(this.cmdPreviewTop25);
            this.panelPreviewButtons.Controls.Add(this.cmdPreviewReport);
            this.panelPreviewButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelPreviewButtons.Location = new System.Drawing.Point(369, 0);
            this.panelPreviewButtons.Name = "panelPreviewButtons";
            this.panelPreviewButtons.Size = new System.Drawing.Size(27, 161);
            this.panelPreviewButtons.TabIndex = 10;
            // 
            // cmdPreviewTop25
            // 
            appearance14.Image = 9;
            this.cmdPreviewTop25.Appearance = appearance14;
            this.cmdPreviewTop25.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.cmdPreviewTop25, "Click here to set the row limit for the Preview Data Grid.");
            this.cmdPreviewTop25.ImageList = this.imageListDataGridIcons;
            this.cmdPreviewTop25.Location = new System.Drawing.Point(4, 30);
            this.cmdPreviewTop25.Name = "cmdPreviewTop25";
            this.cmdPreviewTop25.Padding = new System.Drawing.Size(1, 0);
            this.cmdPreviewTop25.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.cmdPreviewTop25, true);
            this.cmdPreviewTop25.ShowOutline = false;
            this.cmdPreviewTop25.Size = new System.Drawing.Size(20, 20);
            this.cmdPreviewTop25.SupportThemes = false;
            this.cmdPreviewTop25.TabIndex = 14;
            this.toolTipDataGridIcons.SetToolTip(this.cmdPreviewTop25, "Click here to set the row limit for the Preview Data Grid.");
            // 
            // imageListDataGridIcons
            // 
            this.imageListDataGridIcons.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListDataGridIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDataGridIcons.ImageStream")));
            this.imageListDataGridIcons.TransparentColor = System.Drawing.Color.White;
            // 
            // cmdPreviewReport
            // 
            appearance15.Image = 4;
            this.cmdPreviewReport.Appearance = appearance15;
            this.cmdPreviewReport.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.cmdPreviewReport, "Click this button to preview the query.");
            this.cmdPreviewReport.ImageList = this.imageListToolbarIcons;
            this.cmdPreviewReport.Location = new System.Drawing.Point(4, 5);
            this.cmdPreviewReport.Name = "cmdPreviewReport";
            this.cmdPreviewReport.Padding = new System.Drawing.Size(2, 0);
            this.cmdPreviewReport.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.cmdPreviewReport, true);
            this.cmdPreviewReport.ShowOutline = false;
            this.cmdPreviewReport.Size = new System.Drawing.Size(20, 20);
            this.cmdPreviewReport.SupportThemes = false;
            this.cmdPreviewReport.TabIndex = 13;
            this.toolTipDataGridIcons.SetToolTip(this.cmdPreviewReport, "Preview Query Results");
            // 
            // imageListToolbarIcons
            // 
            this.imageListToolbarIcons.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListToolbarIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbarIcons.ImageStream")));
            this.imageListToolbarIcons.TransparentColor = System.Drawing.Color.Red;
            // 
            // _previewGrid
            // 
            this._previewGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance16.BackColor = System.Drawing.Color.White;
            this._previewGrid.DisplayLayout.Appearance = appearance16;
            this._previewGrid.DisplayLayout.MaxColScrollRegions = 1;
            this._previewGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this._previewGrid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
            this._previewGrid.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.WithinGroup;
            appearance17.BackColor = System.Drawing.Color.Silver;
            this._previewGrid.DisplayLayout.Override.RowAlternateAppearance = appearance17;
            this._previewGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.helpProvider1.SetHelpString(this._previewGrid, "");
            this._previewGrid.Location = new System.Drawing.Point(-1, -1);
            this._previewGrid.Name = "_previewGrid";
            this._previewGrid.Size = new System.Drawing.Size(396, 162);
            this._previewGrid.TabIndex = 9;
            // 
            // ultraTabPageControl5
            // 
            this.ultraTabPageControl5.Controls.Add(this.txtXML);
            this.ultraTabPageControl5.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl5.Name = "ultraTabPageControl5";
            this.ultraTabPageControl5.Size = new System.Drawing.Size(396, 161);
            // 
            // txtXML
            // 
            this.txtXML.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtXML.Location = new System.Drawing.Point(-1, -1);
            this.txtXML.Multiline = true;
            this.txtXML.Name = "txtXML";
            this.txtXML.ReadOnly = true;
            this.txtXML.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtXML.Size = new System.Drawing.Size(395, 165);
            this.txtXML.TabIndex = 10;
            this.txtXML.Text = "";
            // 
            // ultraTabPageControl3
            // 
            this.ultraTabPageControl3.Controls.Add(this.panelSelectionButtons);
            this.ultraTabPageControl3.Controls.Add(this._selectionGrid);
            this.ultraTabPageControl3.Location = new System.Drawing.Point(1, 23);
            this.ultraTabPageControl3.Name = "ultraTabPageControl3";
            this.ultraTabPageControl3.Size = new System.Drawing.Size(396, 153);
            // 
            // panelSelectionButtons
            // 
            this.panelSelectionButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelSelectionButtons.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelSelectionButtons.Controls.Add(this.removeSelectionRow);
            this.panelSelectionButtons.Controls.Add(this.moveSelectionRowDown);
            this.panelSelectionButtons.Controls.Add(this.moveSelectionRowUp);
            this.panelSelectionButtons.Location = new System.Drawing.Point(369, 0);
            this.panelSelectionButtons.Name = "panelSelectionButtons";
            this.panelSelectionButtons.Size = new System.Drawing.Size(27, 153);
            this.panelSelectionButtons.TabIndex = 6;
            // 
            // removeSelectionRow
            // 
            appearance18.Image = 2;
            this.removeSelectionRow.Appearance = appearance18;
            this.removeSelectionRow.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.removeSelectionRow, "The Remove selected row(s) icon located in the right pane of the Selection panel " +
        "allows a user to remove the selected row(s).  Select the row(s) and use the rem" +
        "ove selected row(s) icon to remove the desired row(s).");
            this.removeSelectionRow.ImageList = this.imageListDataGridIcons;
            this.removeSelectionRow.Location = new System.Drawing.Point(4, 55);
            this.removeSelectionRow.Name = "removeSelectionRow";
            this.removeSelectionRow.Padding = new System.Drawing.Size(2, 0);
            this.removeSelectionRow.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.removeSelectionRow, true);
            this.removeSelectionRow.ShowOutline = false;
            this.removeSelectionRow.Size = new System.Drawing.Size(20, 20);
            this.removeSelectionRow.SupportThemes = false;
            this.removeSelectionRow.TabIndex = 6;
            this.toolTipDataGridIcons.SetToolTip(this.removeSelectionRow, "Remove selected row(s)");
            // 
            // moveSelectionRowDown
            // 
            appearance19.Image = 1;
            this.moveSelectionRowDown.Appearance = appearance19;
            this.moveSelectionRowDown.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.moveSelectionRowDown, "The Move Row Down icon located in the right pane of the Selection panel allows a" +
        " user to move the order of the selected fields.  Select the field row and use t" +
        "he down arrow incrementally until the field row is in the desired position.");
            this.moveSelectionRowDown.ImageList = this.imageListDataGridIcons;
            this.moveSelectionRowDown.Location = new System.Drawing.Point(4, 30);
            this.moveSelectionRowDown.Name = "moveSelectionRowDown";
            this.moveSelectionRowDown.Padding = new System.Drawing.Size(2, 0);
            this.moveSelectionRowDown.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.moveSelectionRowDown, true);
            this.moveSelectionRowDown.ShowOutline = false;
            this.moveSelectionRowDown.Size = new System.Drawing.Size(20, 20);
            this.moveSelectionRowDown.SupportThemes = false;
            this.moveSelectionRowDown.TabIndex = 5;
            this.toolTipDataGridIcons.SetToolTip(this.moveSelectionRowDown, "Move Row Down");
            // 
            // moveSelectionRowUp
            // 
            appearance20.Image = 0;
            this.moveSelectionRowUp.Appearance = appearance20;
            this.moveSelectionRowUp.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.moveSelectionRowUp, "The Move Row Up icon located in the right pane of the Selection panel allows a us" +
        "er to move the order of the selected fields.  Select the field row and use the " +
        "up arrow incrementally until the field row is in the desired position.");
            this.moveSelectionRowUp.ImageList = this.imageListDataGridIcons;
            this.moveSelectionRowUp.Location = new System.Drawing.Point(4, 5);
            this.moveSelectionRowUp.Name = "moveSelectionRowUp";
            this.moveSelectionRowUp.Padding = new System.Drawing.Size(2, 0);
            this.moveSelectionRowUp.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.moveSelectionRowUp, true);
            this.moveSelectionRowUp.ShowOutline = false;
            this.moveSelectionRowUp.Size = new System.Drawing.Size(20, 20);
            this.moveSelectionRowUp.SupportThemes = false;
            this.moveSelectionRowUp.TabIndex = 4;
            this.toolTipDataGridIcons.SetToolTip(this.moveSelectionRowUp, "Move Row Up");
            // 
            // _selectionGrid
            // 
            this._selectionGrid.AllowDrop = true;
            this._selectionGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance21.BackColor = System.Drawing.Color.White;
            this._selectionGrid.DisplayLayout.Appearance = appearance21;
            this._selectionGrid.DisplayLayout.AutoFitColumns = true;
            this._selectionGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this._selectionGrid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
            this._selectionGrid.DisplayLayout.Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.None;
            appearance22.BackColor = System.Drawing.Color.Silver;
            this._selectionGrid.DisplayLayout.Override.RowAlternateAppearance = appearance22;
            this._selectionGrid.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.ExtendedAutoDrag;
            this._selectionGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.helpProvider1.SetHelpString(this._selectionGrid, "Use the Selection panel to select what data you wish to see in your SolmeTra que" +
        "ry.  Drag and drop individual tables, views, or fields from the Database panel " +
        "onto the Selection panel.  When you are ready to view your query go to File->Exp" +
        "ort Query Results to Excel.  If you wish to preview the data go to File->Preview" +
        " Query Results.");
            this._selectionGrid.Layouts.Add(ultraGridLayout4);
            this._selectionGrid.Location = new System.Drawing.Point(-1, -1);
            this._selectionGrid.Name = "_selectionGrid";
            this.helpProvider1.SetShowHelp(this._selectionGrid, true);
            this._selectionGrid.Size = new System.Drawing.Size(370, 156);
            this._selectionGrid.TabIndex = 5;
            // 
            // ultraTabPageControl6
            // 
            this.ultraTabPageControl6.Controls.Add(this.panelRelationshipButtons);
            this.ultraTabPageControl6.Controls.Add(this._relationshipGrid);
            this.ultraTabPageControl6.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl6.Name = "ultraTabPageControl6";
            this.ultraTabPageControl6.Size = new System.Drawing.Size(396, 153);
            // 
            // panelRelationshipButtons
            // 
            this.panelRelationshipButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRelationshipButtons.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelRelationshipButtons.Controls.Add(this.btnRelationshipDelete);
            this.panelRelationshipButtons.Controls.Add(this.btnRelationshipEdit);
            this.panelRelationshipButtons.Controls.Add(this.btnRelationshipImport);
            this.panelRelationshipButtons.Controls.Add(this.btnRelationshipNew);
            this.panelRelationshipButtons.Location = new System.Drawing.Point(369, 0);
            this.panelRelationshipButtons.Name = "panelRelationshipButtons";
            this.panelRelationshipButtons.Size = new System.Drawing.Size(27, 153);
            this.panelRelationshipButtons.TabIndex = 7;
            // 
            // btnRelationshipDelete
            // 
            appearance23.Image = 2;
            this.btnRelationshipDelete.Appearance = appearance23;
            this.btnRelationshipDelete.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.btnRelationshipDelete, "The Remove selected row(s) icon located in the right pane of the Relationships pa" +
        "nel allows a user to remove the selected rows.  To do this, select the desired " +
        "row and use the Remove selected row(s) icon to remove the desired row.");
            this.btnRelationshipDelete.ImageList = this.imageListDataGridIcons;
            this.btnRelationshipDelete.Location = new System.Drawing.Point(4, 80);
            this.btnRelationshipDelete.Name = "btnRelationshipDelete";
            this.btnRelationshipDelete.Padding = new System.Drawing.Size(2, 0);
            this.btnRelationshipDelete.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.btnRelationshipDelete, true);
            this.btnRelationshipDelete.ShowOutline = false;
            this.btnRelationshipDelete.Size = new System.Drawing.Size(20, 20);
            this.btnRelationshipDelete.SupportThemes = false;
            this.btnRelationshipDelete.TabIndex = 10;
            this.toolTipDataGridIcons.SetToolTip(this.btnRelationshipDelete, "Remove selected row(s)");
            // 
            // btnRelationshipEdit
            // 
            appearance24.Image = 4;
            this.btnRelationshipEdit.Appearance = appearance24;
            this.btnRelationshipEdit.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.btnRelationshipEdit, "The Edit Relationship icon located in the right pane of the Relationships panel a" +
        "llows a user to select and edit an existing relationship.  To Edit a Relationsh" +
        "ip, select the relationship row and click on the Edit Relationship icon, next, i" +
        "n the Relationship Properties dialog edit the relationship as desired.");
            this.btnRelationshipEdit.ImageList = this.imageListDataGridIcons;
            this.btnRelationshipEdit.Location = new System.Drawing.Point(4, 55);
            this.btnRelationshipEdit.Name = "btnRelationshipEdit";
            this.btnRelationshipEdit.Padding = new System.Drawing.Size(2, 0);
            this.btnRelationshipEdit.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.btnRelationshipEdit, true);
            this.btnRelationshipEdit.ShowOutline = false;
            this.btnRelationshipEdit.Size = new System.Drawing.Size(20, 20);
            this.btnRelationshipEdit.SupportThemes = false;
            this.btnRelationshipEdit.TabIndex = 9;
            this.toolTipDataGridIcons.SetToolTip(this.btnRelationshipEdit, "Edit Relationship");
            // 
            // btnRelationshipImport
            // 
            appearance25.Image = 5;
            this.btnRelationshipImport.Appearance = appearance25;
            this.btnRelationshipImport.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.btnRelationshipImport, "The Add Declarative Relationship icon located in the right pane of the Relationsh" +
        "ips panel allows a user to select and add one or more existing relationships.  T" +
        "o do this, click the Add Declarative Relationship icon and select the relationsh" +
        "ip row(s) as desired, then click Add and exit and the relationship(s) will be ad" +
        "ded to the Relationships panel.");
            this.btnRelationshipImport.ImageList = this.imageListDataGridIcons;
            this.btnRelationshipImport.Location = new System.Drawing.Point(4, 30);
            this.btnRelationshipImport.Name = "btnRelationshipImport";
            this.btnRelationshipImport.Padding = new System.Drawing.Size(2, 0);
            this.btnRelationshipImport.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.btnRelationshipImport, true);
            this.btnRelationshipImport.ShowOutline = false;
            this.btnRelationshipImport.Size = new System.Drawing.Size(20, 20);
            this.btnRelationshipImport.SupportThemes = false;
            this.btnRelationshipImport.TabIndex = 8;
            this.toolTipDataGridIcons.SetToolTip(this.btnRelationshipImport, "Add Declarative Relationship");
            // 
            // btnRelationshipNew
            // 
            appearance26.Image = 3;
            this.btnRelationshipNew.Appearance = appearance26;
            this.btnRelationshipNew.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.btnRelationshipNew, "The Add User Defined Relationship icon located in the right pane of the Relations" +
        "hips panel allows a user to create their own relationship between two tables.  " +
        "Once the Relationship has been created, it will be used when the Query is built" +
        ".  To do this, click the Add User  Defined Relationship icon.");
            this.btnRelationshipNew.ImageList = this.imageListDataGridIcons;
            this.btnRelationshipNew.Location = new System.Drawing.Point(4, 5);
            this.btnRelationshipNew.Name = "btnRelationshipNew";
            this.btnRelationshipNew.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.btnRelationshipNew, true);
            this.btnRelationshipNew.ShowOutline = false;
            this.btnRelationshipNew.Size = new System.Drawing.Size(20, 20);
            this.btnRelationshipNew.SupportThemes = false;
            this.btnRelationshipNew.TabIndex = 7;
            this.toolTipDataGridIcons.SetToolTip(this.btnRelationshipNew, "Add User Defined Relationship");
            // 
            // _relationshipGrid
            // 
            this._relationshipGrid.AllowDrop = true;
            this._relationshipGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance27.BackColor = System.Drawing.Color.White;
            this._relationshipGrid.DisplayLayout.Appearance = appearance27;
            this._relationshipGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this._relationshipGrid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
            this._relationshipGrid.DisplayLayout.Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.None;
            appearance28.BackColor = System.Drawing.Color.Silver;
            this._relationshipGrid.DisplayLayout.Override.RowAlternateAppearance = appearance28;
            this._relationshipGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.helpProvider1.SetHelpString(this._relationshipGrid, "Use the Relationships panel to view, create, import, or edit the relationships th" +
        "at will be used to build the query.");
            this._relationshipGrid.Location = new System.Drawing.Point(-1, -1);
            this._relationshipGrid.Name = "_relationshipGrid";
            this.helpProvider1.SetShowHelp(this._relationshipGrid, true);
            this._relationshipGrid.Size = new System.Drawing.Size(367, 155);
            this._relationshipGrid.TabIndex = 8;
            // 
            // ultraTabPageControl7
            // 
            this.ultraTabPageControl7.Controls.Add(this.panelCriteriaButtons);
            this.ultraTabPageControl7.Controls.Add(this._criteriaGrid);
            this.ultraTabPageControl7.Location = new System.Drawing.Point(1, 23);
            this.ultraTabPageControl7.Name = "ultraTabPageControl7";
            this.ultraTabPageControl7.Size = new System.Drawing.Size(396, 134);
            // 
            // panelCriteriaButtons
            // 
            this.panelCriteriaButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelCriteriaButtons.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelCriteriaButtons.Controls.Add(this.removeCriteriaRow);
            this.panelCriteriaButtons.Controls.Add(this.cmdCriteriaGrouping);
            this.panelCriteriaButtons.Location = new System.Drawing.Point(369, 0);
            this.panelCriteriaButtons.Name = "panelCriteriaButtons";
            this.panelCriteriaButtons.Size = new System.Drawing.Size(27, 134);
            this.panelCriteriaButtons.TabIndex = 11;
            // 
            // removeCriteriaRow
            // 
            appearance29.Image = 2;
            this.removeCriteriaRow.Appearance = appearance29;
            this.removeCriteriaRow.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.removeCriteriaRow, "Click this button to remove the currently selected row(s).");
            this.removeCriteriaRow.ImageList = this.imageListDataGridIcons;
            this.removeCriteriaRow.Location = new System.Drawing.Point(4, 30);
            this.removeCriteriaRow.Name = "removeCriteriaRow";
            this.removeCriteriaRow.Padding = new System.Drawing.Size(2, 0);
            this.removeCriteriaRow.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.removeCriteriaRow, true);
            this.removeCriteriaRow.ShowOutline = false;
            this.removeCriteriaRow.Size = new System.Drawing.Size(20, 20);
            this.removeCriteriaRow.SupportThemes = false;
            this.removeCriteriaRow.TabIndex = 12;
            this.toolTipDataGridIcons.SetToolTip(this.removeCriteriaRow, "Remove selected row");
            // 
            // cmdCriteriaGrouping
            // 
            appearance30.Image = 6;
            this.cmdCriteriaGrouping.Appearance = appearance30;
            this.cmdCriteriaGrouping.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Button3D;
            this.helpProvider1.SetHelpString(this.cmdCriteriaGrouping, "Click this button to launch the Criteria Grouping dailog.  This dialog can be use" +
        "d to group your Criteria rows.");
            this.cmdCriteriaGrouping.ImageList = this.imageListDataGridIcons;
            this.cmdCriteriaGrouping.Location = new System.Drawing.Point(4, 5);
            this.cmdCriteriaGrouping.Name = "cmdCriteriaGrouping";
            this.cmdCriteriaGrouping.Padding = new System.Drawing.Size(2, 0);
            this.cmdCriteriaGrouping.ShowFocusRect = false;
            this.helpProvider1.SetShowHelp(this.cmdCriteriaGrouping, true);
            this.cmdCriteriaGrouping.ShowOutline = false;
            this.cmdCriteriaGrouping.Size = new System.Drawing.Size(20, 20);
            this.cmdCriteriaGrouping.SupportThemes = false;
            this.cmdCriteriaGrouping.TabIndex = 11;
            this.toolTipDataGridIcons.SetToolTip(this.cmdCriteriaGrouping, "Criteria Grouping");
            // 
            // _criteriaGrid
            // 
            this._criteriaGrid.AllowDrop = true;
            this._criteriaGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance31.BackColor = System.Drawing.Color.White;
            this._criteriaGrid.DisplayLayout.Appearance = appearance31;
            this._criteriaGrid.DisplayLayout.AutoFitColumns = true;
            this._criteriaGrid.DisplayLayout.MaxRowScrollRegions = 1;
            this._criteriaGrid.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.WithinGroup;
            this._criteriaGrid.DisplayLayout.Override.AllowRowLayoutCellSizing = Infragistics.Win.UltraWinGrid.RowLayoutSizing.None;
            this._criteriaGrid.DisplayLayout.Override.MaxSelectedRows = 1;
            appearance32.BackColor = System.Drawing.Color.Silver;
            this._criteriaGrid.DisplayLayout.Override.RowAlternateAppearance = appearance32;
            this._criteriaGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.helpProvider1.SetHelpString(this._criteriaGrid, "Use the Criteria panel to filter the data you wish to see in your SolmeTra query" +
        ".  Drag and drop individual fields from the Database panel onto the Criteria pan" +
        "el.  Select the criteria and value that should be used to filter the data.  If y" +
        "ou need to do advanced Criteria grouping, click on the Criteria Grouping icon.  " +
        "When you are ready to view your query go to File->Export Query Results to Excel" +
        ".  If you wish to preview the data go to File->Preview Query Results.");
            this._criteriaGrid.Location = new System.Drawing.Point(-1, -1);
            this._criteriaGrid.Name = "_criteriaGrid";
            this.helpProvider1.SetShowHelp(this._criteriaGrid, true);
            this._criteriaGrid.Size = new System.Drawing.Size(370, 136);
            this._criteriaGrid.TabIndex = 10;
            // 
            // imgList
            // 
            this.imgList.ImageSize = new System.Drawing.Size(16, 16);
            this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // utbDatasources
            // 
            this.utbDatasources.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.utbDatasources.Controls.Add(this.ultraTabSharedControlsPage2);
            this.utbDatasources.Controls.Add(this.ultraTabPageControl2);
            this.helpProvider1.SetHelpString(this.utbDatasources, "Select a DataSource to populate the Databases panel with Tables and Views found i" +
        "n the DataSource.  If the DataSource you wish to use has not been configured ye" +
        "t, go to DataSources->New DataSource.");
            this.utbDatasources.Location = new System.Drawing.Point(3, 376);
            this.utbDatasources.Name = "utbDatasources";
            this.utbDatasources.SharedControls.AddRange(new System.Windows.Forms.Control[] {
            this._dataSourcesTreeView});
            this.utbDatasources.SharedControlsPage = this.ultraTabSharedControlsPage2;
            this.helpProvider1.SetShowHelp(this.utbDatasources, true);
            this.utbDatasources.Size = new System.Drawing.Size(219, 169);
            this.utbDatasources.TabIndex = 2;
            ultraTab1.TabPage = this.ultraTabPageControl2;
            ultraTab1.Text = "DataSources";
            this.utbDatasources.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1});
            // 
            // ultraTabSharedControlsPage2
            // 
            this.ultraTabSharedControlsPage2.Controls.Add(this._dataSourcesTreeView);
            this.ultraTabSharedControlsPage2.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage2.Name = "ultraTabSharedControlsPage2";
            this.ultraTabSharedControlsPage2.Size = new System.Drawing.Size(215, 143);
            // 
            // utbDatabaseDetails
            // 
            this.utbDatabaseDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.utbDatabaseDetails.Controls.Add(this.ultraTabSharedControlsPage1);
            this.utbDatabaseDetails.Controls.Add(this.ultraTabPageControl1);
            this.helpProvider1.SetHelpString(this.utbDatabaseDetails, "Once a DataSource has been selected from the DataSources panel, the Database pane" +
        "l will be populated with the tables and views found in your DataSource.  Double " +
        "click on the Tables folder or the Views folder to see individual tables or view" +
        "s.  You can then drag and drop individual tables, views, or fields to the Select" +
        "ion panel.  You can also drag and drop fields into the Criteria panel to filter " +
        "the data you wish to see.  If you wish to preview the query go to File->Preview " +
        "Query Results.");
            this.utbDatabaseDetails.Location = new System.Drawing.Point(3, 5);
            this.utbDatabaseDetails.MultiRowSelectionStyle = Infragistics.Win.UltraWinTabs.MultiRowSelectionStyle.Divided;
            this.utbDatabaseDetails.Name = "utbDatabaseDetails";
            this.utbDatabaseDetails.SharedControls.AddRange(new System.Windows.Forms.Control[] {
            this._tablesAndViewsTreeView});
            this.utbDatabaseDetails.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.helpProvider1.SetShowHelp(this.utbDatabaseDetails, true);
            this.utbDatabaseDetails.Size = new System.Drawing.Size(223, 364);
            this.utbDatabaseDetails.TabIndex = 1;
            appearance33.BackColor = System.Drawing.SystemColors.ActiveBorder;
            ultraTab2.ActiveAppearance = appearance33;
            ultraTab2.TabPage = this.ultraTabPageControl1;
            ultraTab2.Text = "Database";
            this.utbDatabaseDetails.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab2});
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Controls.Add(this._tablesAndViewsTreeView);
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(219, 338);
            // 
            // panelRightBottom
            // 
            this.panelRightBottom.Controls.Add(this.utbPreview);
            this.panelRightBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpProvider1.SetHelpString(this.panelRightBottom, "");
            this.panelRightBottom.Location = new System.Drawing.Point(0, 356);
            this.panelRightBottom.Name = "panelRightBottom";
            this.panelRightBottom.Size = new System.Drawing.Size(409, 194);
            this.panelRightBottom.TabIndex = 12;
            // 
            // utbPreview
            // 
            this.utbPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.utbPreview.Controls.Add(this.ultraTabPageControl5);
            this.utbPreview.Controls.Add(this.ultraTabPageControl4);
            this.utbPreview.Controls.Add(this.ultraTabSharedControlsPage4);
            this.helpProvider1.SetHelpString(this.utbPreview, "The Preview panel allows you to see the data that your query will return.  Go to F" +
        "ile->Preview Query Results to populate this panel.");
            this.utbPreview.Location = new System.Drawing.Point(3, 5);
            this.utbPreview.Name = "utbPreview";
            this.utbPreview.SharedControls.AddRange(new System.Windows.Forms.Control[] {
            this._previewGrid});
            this.utbPreview.SharedControlsPage = this.ultraTabSharedControlsPage4;
            this.helpProvider1.SetShowHelp(this.utbPreview, true);
            this.utbPreview.Size = new System.Drawing.Size(400, 187);
            this.utbPreview.TabIndex = 14;
            ultraTab3.TabPage = this.ultraTabPageControl4;
            ultraTab3.Text = "Preview";
            ultraTab4.TabPage = this.ultraTabPageControl5;
            ultraTab4.Text = "Preview XML";
            this.utbPreview.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab3,
            ultraTab4});
            // 
            // ultraTabSharedControlsPage4
            // 
            this.ultraTabSharedControlsPage4.Controls.Add(this._previewGrid);
            this.ultraTabSharedControlsPage4.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage4.Name = "ultraTabSharedControlsPage4";
            this.ultraTabSharedControlsPage4.Size = new System.Drawing.Size(396, 161);
            // 
            // utbReportBuilder
            // 
            this.utbReportBuilder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.utbReportBuilder.Controls.Add(this.ultraTabSharedControlsPage3);
            this.utbReportBuilder.Controls.Add(this.ultraTabPageControl3);
            this.utbReportBuilder.Controls.Add(this.ultraTabPageControl6);
            this.helpProvider1.SetHelpString(this.utbReportBuilder, "Use the Selection panel to select what data you wish to see in your SolmeTra que" +
        "ry.  Drag and drop individual tables, views, or fields from the Database panel " +
        "onto the Selection panel.  When you are ready to view your query go to File->Exp" +
        "ort Query Results to Excel.  If you wish to preview the data go to File->Preview" +
        " Query Results.");
            this.utbReportBuilder.Location = new System.Drawing.Point(3, 5);
            this.utbReportBuilder.Name = "utbReportBuilder";
            this.utbReportBuilder.SharedControlsPage = this.ultraTabSharedControlsPage3;
            this.helpProvider1.SetShowHelp(this.utbReportBuilder, true);
            this.utbReportBuilder.Size = new System.Drawing.Size(400, 179);
            this.utbReportBuilder.TabIndex = 3;
            appearance34.BackColor = System.Drawing.SystemColors.ActiveBorder;
            ultraTab5.ActiveAppearance = appearance34;
            ultraTab5.TabPage = this.ultraTabPageControl3;
            ultraTab5.Text = "Selection";
            ultraTab6.TabPage = this.ultraTabPageControl6;
            ultraTab6.Text = "Relationships";
            this.utbReportBuilder.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab5,
            ultraTab6});
            // 
            // ultraTabSharedControlsPage3
            // 
            this.ultraTabSharedControlsPage3.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage3.Name = "ultraTabSharedControlsPage3";
            this.ultraTabSharedControlsPage3.Size = new System.Drawing.Size(396, 153);
            // 
            // utbCriteria
            // 
            this.utbCriteria.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.utbCriteria.Controls.Add(this.ultraTabSharedControlsPage5);
            this.utbCriteria.Controls.Add(this.ultraTabPageControl7);
            this.helpProvider1.SetHelpString(this.utbCriteria, "The Criteria panel is used to specify how you wish to filter your data.  Drag and" +
        " drop fields into this table, then select the conditions that you want to use to" +
        " filter the data.");
            this.utbCriteria.Location = new System.Drawing.Point(3, 187);
            this.utbCriteria.Name = "utbCriteria";
            this.utbCriteria.SharedControlsPage = this.ultraTabSharedControlsPage5;
            this.helpProvider1.SetShowHelp(this.utbCriteria, true);
            this.utbCriteria.Size = new System.Drawing.Size(400, 160);
            this.utbCriteria.TabIndex = 11;
            ultraTab7.TabPage = this.ultraTabPageControl7;
            ultraTab7.Text = "Criteria";
            this.utbCriteria.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab7});
            // 
            // ultraTabSharedControlsPage5
            // 
            this.ultraTabSharedControlsPage5.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage5.Name = "ultraTabSharedControlsPage5";
            this.ultraTabSharedControlsPage5.Size = new System.Drawing.Size(396, 134);
            // 
            // tbMain
            // 
            this.tbMain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.tbMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbbNewReport,
            this.tbbOpenReport,
            this.tbbSaveReport,
            this.tbbPreviewReport,
            this.tbbExportToExcel,
            this.toolBarButton1,
            this.tbbNewDatatSouce,
            this.tbbEditDataSource,
            this.tbbDeleteDataSource,
            this.toolBarButton2,
            this.tbbViewSql,
            this.tbbRefreshSchema,
            this.toolBarButton3,
            this.tbbReadyReports});
            this.tbMain.ButtonSize = new System.Drawing.Size(16, 16);
            this.tbMain.DropDownArrows = true;
            this.tbMain.ImageList = this.imageListToolbarIcons;
            this.tbMain.Location = new System.Drawing.Point(0, 0);
            this.tbMain.Name = "tbMain";
            this.tbMain.ShowToolTips = true;
            this.tbMain.Size = new System.Drawing.Size(644, 29);
            this.tbMain.TabIndex = 0;
            // 
            // tbbNewReport
            // 
            this.tbbNewReport.ImageIndex = 1;
            // 
            // tbbOpenReport
            // 
            this.tbbOpenReport.ImageIndex = 2;
            // 
            // tbbSaveReport
            // 
            this.tbbSaveReport.ImageIndex = 3;
            // 
            // tbbPreviewReport
            // 
            this.tbbPreviewReport.ImageIndex = 4;
            // 
            // tbbExportToExcel
            // 
            this.tbbExportToExcel.ImageIndex = 6;
            this.tbbExportToExcel.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbbNewDatatSouce
            // 
            this.tbbNewDatatSouce.ImageIndex = 8;
            // 
            // tbbEditDataSource
            // 
            this.tbbEditDataSource.ImageIndex = 9;
            // 
            // tbbDeleteDataSource
            // 
            this.tbbDeleteDataSource.ImageIndex = 10;
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbbViewSql
            // 
            this.tbbViewSql.ImageIndex = 5;
            // 
            // tbbRefreshSchema
            // 
            this.tbbRefreshSchema.ImageIndex = 11;
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbbReadyReports
            // 
            this.tbbReadyReports.ImageIndex = 12;
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.utbDatasources);
            this.panelLeft.Controls.Add(this.utbDatabaseDetails);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 29);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(227, 550);
            this.panelLeft.TabIndex = 18;
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitter1.Location = new System.Drawing.Point(227, 29);
            this.splitter1.MinExtra = 350;
            this.splitter1.MinSize = 150;
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(8, 550);
            this.splitter1.TabIndex = 19;
            this.splitter1.TabStop = false;
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.panelRightBottom);
            this.panelRight.Controls.Add(this.splitter2);
            this.panelRight.Controls.Add(this.panelRightTop);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRight.Location = new System.Drawing.Point(235, 29);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(409, 550);
            this.panelRight.TabIndex = 20;
            // 
            // splitter2
            // 
            this.splitter2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter2.Location = new System.Drawing.Point(0, 348);
            this.splitter2.MinExtra = 150;
            this.splitter2.MinSize = 300;
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(409, 8);
            this.splitter2.TabIndex = 11;
            this.splitter2.TabStop = false;
            // 
            // panelRightTop
            // 
            this.panelRightTop.Controls.Add(this.utbCriteria);
            this.panelRightTop.Controls.Add(this.utbReportBuilder);
            this.panelRightTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelRightTop.Location = new System.Drawing.Point(0, 0);
            this.panelRightTop.Name = "panelRightTop";
            this.panelRightTop.Size = new System.Drawing.Size(409, 348);
            this.panelRightTop.TabIndex = 10;
            // 
            // statusBarStatus
            // 
            this.statusBarStatus.BorderStyle = Infragistics.Win.UIElementBorderStyle.WindowsXPButton;
            this.statusBarStatus.Location = new System.Drawing.Point(0, 579);
            this.statusBarStatus.Name = "statusBarStatus";
            _statusBar_ProgramStatus.Key = "Status";
            _statusBar_ProgramStatus.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            _statusBar_ProgramStatus.Text = "Status";
            _statusBar_ProgramStatus.Width = 450;
            _statusBar_RowCount.Key = "PreviewRowCount";
            _statusBar_RowCount.Text = "No preview";
            _statusBar_RowCount.Width = 210;
            _statusBar_ProgressPanel.Key = "Progress";
            _statusBar_ProgressPanel.ProgressBarInfo.Maximum = 100000;
            _statusBar_ProgressPanel.ProgressBarInfo.ShowLabel = false;
            _statusBar_ProgressPanel.ProgressBarInfo.Style = Infragistics.Win.UltraWinProgressBar.ProgressBarStyle.Marquee;
            _statusBar_ProgressPanel.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.ProgressBar;
            _statusBar_ProgressPanel.Visible = false;
            this.statusBarStatus.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            _statusBar_ProgramStatus,
            _statusBar_RowCount,
            _statusBar_ProgressPanel});
            this.statusBarStatus.Size = new System.Drawing.Size(644, 23);
            this.statusBarStatus.SizeGripVisible = Infragistics.Win.DefaultableBoolean.True;
            this.statusBarStatus.TabIndex = 16;
            this.statusBarStatus.Text = "Status";
            // 
            // toolTipDataGridIcons
            // 
            this.toolTipDataGridIcons.AutoPopDelay = 5000;
            this.toolTipDataGridIcons.InitialDelay = 100;
            this.toolTipDataGridIcons.ReshowDelay = 100;
            this.toolTipDataGridIcons.ShowAlways = true;
            // 
            // DataNavigatorUserInterface
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(644, 602);
            this.Controls.Add(this.panelRight);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.tbMain);
            this.Controls.Add(this.statusBarStatus);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(652, 630);
            this.Name = "DataNavigatorUserInterface";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ultraTabPageControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._dataSourcesTreeView)).EndInit();
            this.ultraTabPageControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._tablesAndViewsTreeView)).EndInit();
            this.ultraTabPageControl4.ResumeLayout(false);
            this.panelPreviewButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._previewGrid)).EndInit();
            this.ultraTabPageControl5.ResumeLayout(false);
            this.ultraTabPageControl3.ResumeLayout(false);
            this.panelSelectionButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._selectionGrid)).EndInit();
            this.ultraTabPageControl6.ResumeLayout(false);
            this.panelRelationshipButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._relationshipGrid)).EndInit();
            this.ultraTabPageControl7.ResumeLayout(false);
            this.panelCriteriaButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._criteriaGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.utbDatasources)).EndInit();
            this.utbDatasources.ResumeLayout(false);
            this.ultraTabSharedControlsPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.utbDatabaseDetails)).EndInit();
            this.utbDatabaseDetails.ResumeLayout(false);
            this.ultraTabSharedControlsPage1.ResumeLayout(false);
            this.panelRightBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.utbPreview)).EndInit();
            this.utbPreview.ResumeLayout(false);
            this.ultraTabSharedControlsPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.utbReportBuilder)).EndInit();
            this.utbReportBuilder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.utbCriteria)).EndInit();
            this.utbCriteria.ResumeLayout(false);
            this.panelLeft.ResumeLayout(false);
            this.panelRight.ResumeLayout(false);
            this.panelRightTop.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

		#region Control and class initialization
		/// <summary>
		/// init()   <para/><para/>
		/// 
		/// Initialize class variables and controls.
		/// </summary>
		private void init()
		{
			// set event handlers

			tbMain.ButtonClick						+= new System.Windows.Forms.ToolBarButtonClickEventHandler(tbMain_ButtonClick);

            // Deleting rows in the preview grid is cancelled, and a right-click there updates the
            // preview context menu.
            PreviewGrid.BeforeRowsDeleted           += new Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventHandler(this.utbPreview_BeforeRowsDeleting);
            PreviewGrid.MouseDown                   += new MouseEventHandler(PreviewGrid_MouseDown);

			// Data-source tree flow: selecting a node checks it, BeforeCheck gives the user a
			// chance to save the current report, AfterCheck loads the schema, and BeforeActivate
			// stops top-level provider nodes from becoming active.
			DataSourcesTreeView.AfterSelect			+= new AfterNodeSelectEventHandler(_dataSourcesTreeView_AfterSelect);
            DataSourcesTreeView.BeforeCheck         += new BeforeCheckEventHandler(DataSourcesTreeView_BeforeCheck);
            DataSourcesTreeView.AfterCheck			+= new AfterNodeChangedEventHandler(_dataSourcesTreeView_AfterCheck);
			DataSourcesTreeView.BeforeActivate		+= new BeforeNodeChangedEventHandler(_dataSourcesTreeView_BeforeActivate);
            DataSourcesTreeView.MouseDown           += new MouseEventHandler(DataSourcesTreeView_MouseDown);

			// Form-level handlers for splitter resizing, save-before-close and first-activation
			// startup work.
			this.Resize								+= new System.EventHandler(this.UI_Resize);
			this.Closing							+= new System.ComponentModel.CancelEventHandler(UI_Closing);	
			this.Activated							+= new System.EventHandler(this.UI_Activated);	
	
			cmdPreviewReport.Click					+= new System.EventHandler(this.cmdPreviewReport_Click);
			cmdPreviewTop25.Click					+= new System.EventHandler(this.cmdPreviewTop25_Click);

            // MainForm is set before InitializeGridEvents so the grid helper has this form when it
            // attaches its handlers.
            SelectionUltraGrid.MainForm             = this;
            SelectionUltraGrid.InitializeGridEvents(SelectionGrid);
            SelectionUltraGrid.InitializeButtonEvents(
                moveSelectionRowUp, moveSelectionRowDown,
                removeSelectionRow);

            CriteriaUltraGrid.MainForm              = this;
            CriteriaUltraGrid.InitializeGridEvents(CriteriaGrid);
            CriteriaUltraGrid.InitializeButtonEvents(
                removeCriteriaRow, cmdCriteriaGrouping);

            RelationshipUltraGrid.MainForm          = this;
            RelationshipUltraGrid.InitializeGridEvents(RelationshipGrid);
            RelationshipUltraGrid.InitializeButtonEvents(
                btnRelationshipNew, btnRelationshipEdit,
                btnRelationshipDelete, btnRelationshipImport);

            // Fills _userPreferences, which BuildSqlStatement, LoadDataSources and the schema load
            // read later.
            LoadUserPreferences();
            // _reportDataSet must be constructed after User Preferences to Avoid an exception
            _reportDataSet							= new ReportDataSet(UserPreferences);

			// Binds each editing grid to its table in the report data set.
			SelectionGrid.DataSource				= ReportDataSet.SelectionDataTable;
            CriteriaGrid.DataSource					= ReportDataSet.CriteriaDataTable;
            RelationshipGrid.DataSource				= ReportDataSet.RelationshipDataTable;

            // Kept for reference, although the rest of the class reads
            // ConfigurationManager.Instance directly.
            _configurationManager                   = ConfigurationManager.Instance;
            
            // Order matters. The main menu must exist before LoadDataSources, because its
            // ClearGrids calls DisableButtons, which walks base.Menu. _schemaTreeView must exist
            // before LoadDataSources, because ClearTrees clears it.
            CreateMenu();
            CreateContextMenus();
            _schemaTreeView                         = new SchemaUltraTreeView(_tablesAndViewsTreeView, this);
            InitializeToolBar();
            LoadDataSources();
        }

        /// <summary>
        /// Attaches the export drop-down to the export toolbar button. Each item is a CommandMenu
        /// holding its own command, and every item shares commandClick as its click handler.
        /// </summary>
        private void CreateExportContextMenu()
        {
            EventHandler commandMenuClickEventHandler = new EventHandler(commandClick);

            contextMenu_ExportToolbarOptions = new ContextMenu();
            tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.ExportReport) ].DropDownMenu = contextMenu_ExportToolbarOptions;

            CommandMenu menuItem_CreateReadyReport = new CommandMenu(ConfigurationManager.Instance.MenuExportReportToReadyReports);
            ICommand commandInstance_CreateReadyReport = new CreateReadyReportsCommand(this);
            menuItem_CreateReadyReport.SetCommand(commandInstance_CreateReadyReport);
            menuItem_CreateReadyReport.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_CreateReport = new CommandMenu(ConfigurationManager.Instance.MenuExportReportToExcel);
            ICommand commandInstance_CreateReport = new CreateReportCommand(this);
            menuItem_CreateReport.SetCommand(commandInstance_CreateReport);
            menuItem_CreateReport.Click += commandMenuClickEventHandler;
            
            CommandMenu menuItem_CreateExcelReport = new CommandMenu(ConfigurationManager.Instance.MenuExportReportToExcelUsingSql);
            ICommand commandInstance_CreateExcelReport = new CreateReportUsingSqlCommand(this);
            menuItem_CreateExcelReport.SetCommand(commandInstance_CreateExcelReport);
            menuItem_CreateExcelReport.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_CreateXmlReport = new CommandMenu(ConfigurationManager.Instance.MenuExportReportToXml);
            ICommand commandInstance_CreateXmlReport = new SaveReportAsXmlCommand(this);
            menuItem_CreateXmlReport.SetCommand(commandInstance_CreateXmlReport);
            menuItem_CreateXmlReport.Click += commandMenuClickEventHandler;
            
            CommandMenu menuItem_CreateCsvReport = new CommandMenu(ConfigurationManager.Instance.MenuExportReportToCsv);
            ICommand commandInstance_CreateCsvReport = new SaveReportAsCsvCommand(this);
            menuItem_CreateCsvReport.SetCommand(commandInstance_CreateCsvReport);
            menuItem_CreateCsvReport.Click += commandMenuClickEventHandler;

            contextMenu_ExportToolbarOptions.MenuItems.AddRange(new CommandMenu[] { menuItem_CreateReadyReport, menuItem_CreateReport, menuItem_CreateExcelReport, menuItem_CreateXmlReport, menuItem_CreateCsvReport });
            // The ready-reports entry is first in the list, so index 0 hides it while keeping it
            // in the menu.
            contextMenu_ExportToolbarOptions.MenuItems[0].Visible = false;
        }

        /// <summary>
        /// Item order is significant: DataSourcesTreeView_MouseDown enables or disables items 1 and
        /// 2 (edit and delete) by index.
        /// </summary>
        private void CreateDataSourcesContextMenu()
        {
            EventHandler commandMenuClickEventHandler = new EventHandler(commandClick);
            
            DataSourcesTreeView.ContextMenu = _dataSourcesContextMenu;

            CommandMenu menuItem_CreateReport = new CommandMenu(ConfigurationManager.Instance.MenuNewDataSource);
            ICommand commandInstance_CreateReport = new CreateDataSourceCommand(this);
            menuItem_CreateReport.SetCommand(commandInstance_CreateReport);
            menuItem_CreateReport.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_EditDataSource = new CommandMenu(ConfigurationManager.Instance.MenuEditDataSource);
            ICommand commandInstance_EditDataSource = new EditDataSourceCommand(this);
            menuItem_EditDataSource.SetCommand(commandInstance_EditDataSource);
            menuItem_EditDataSource.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_DeleteDataSource = new CommandMenu(ConfigurationManager.Instance.MenuDeleteDataSource);
            ICommand commandInstance_DeleteDataSource = new DeleteDataSourceCommand(this);
            menuItem_DeleteDataSource.SetCommand(commandInstance_DeleteDataSource);
            menuItem_DeleteDataSource.Click += commandMenuClickEventHandler;

            _dataSourcesContextMenu.MenuItems.AddRange(new CommandMenu[] { menuItem_CreateReport, menuItem_EditDataSource, menuItem_DeleteDataSource });
        }

        /// <summary>
        /// Menu shown by the row-limit button. Each item carries its Limit value, and the 25-row
        /// item starts checked to match _previewGridRowLimit.
        /// </summary>
        private void CreatePreviewLimitContextMenu()
        {
            EventHandler previewLimitClickEventHandler = new EventHandler(previewLimitClick);
            
            PreviewLimitMenuItem menuItem_previewColunmCountLimit0 = new PreviewLimitMenuItem("Limit Preview to 25 Rows" );
            menuItem_previewColunmCountLimit0.Click += previewLimitClickEventHandler;
            menuItem_previewColunmCountLimit0.Limit = 25;
            menuItem_previewColunmCountLimit0.Checked = true;
            
            PreviewLimitMenuItem menuItem_previewColunmCountLimit1 = new PreviewLimitMenuItem("Limit Preview to 100 Rows");
            menuItem_previewColunmCountLimit1.Click += previewLimitClickEventHandler;
            menuItem_previewColunmCountLimit1.Limit = 100;

            PreviewLimitMenuItem menuItem_previewColunmCountLimit2 = new PreviewLimitMenuItem("Limit Preview to 1000 Rows");
            menuItem_previewColunmCountLimit2.Click += previewLimitClickEventHandler;
            menuItem_previewColunmCountLimit2.Limit = 1000;

            PreviewLimitMenuItem menuItem_previewColunmCountLimit3 = new PreviewLimitMenuItem("Limit Preview to 5000 Rows");
            menuItem_previewColunmCountLimit3.Click += previewLimitClickEventHandler;
            menuItem_previewColunmCountLimit3.Limit = 5000;

            _previewLimitContextMenu.MenuItems.AddRange(new PreviewLimitMenuItem[] { menuItem_previewColunmCountLimit0, menuItem_previewColunmCountLimit1, menuItem_previewColunmCountLimit2, menuItem_previewColunmCountLimit3 });
        }

        /// <summary>
        /// The preview grid's right-click menu: a preview command, a separator, then its own set of
        /// row-limit items. previewLimitClick keeps these items checked in step with the separate
        /// limit menu.
        /// </summary>
        private void CreatePreviewContextMenu()
        {
            EventHandler commandMenuClickEventHandler = new EventHandler(commandClick);
            EventHandler previewLimitClickEventHandler = new EventHandler(previewLimitClick);
            
            PreviewGrid.ContextMenu = _previewContextMenu;

            CommandMenu menuPreview = new CommandMenu(ConfigurationManager.Instance.MenuPreviewReport);
            ICommand commandPreview = new PreviewCommand(this);
            menuPreview.SetCommand(commandPreview);
            menuPreview.Click += commandMenuClickEventHandler;

            // A menu item whose text is "-" is drawn as a separator.
            CommandMenu menuSeperator = new CommandMenu("-");

            PreviewLimitMenuItem menuItem_previewColunmCountLimit0 = new PreviewLimitMenuItem("Limit Preview to 25 Rows");
            menuItem_previewColunmCountLimit0.Click += previewLimitClickEventHandler;
            menuItem_previewColunmCountLimit0.Limit = 25;
            menuItem_previewColunmCountLimit0.Checked = true;
            
            PreviewLimitMenuItem menuItem_previewColunmCountLimit1 = new PreviewLimitMenuItem("Limit Preview to 100 Rows");
            menuItem_previewColunmCountLimit1.Click += previewLimitClickEventHandler;
            menuItem_previewColunmCountLimit1.Limit = 100;

            PreviewLimitMenuItem menuItem_previewColunmCountLimit2 = new PreviewLimitMenuItem("Limit Preview to 1000 Rows");
            menuItem_previewColunmCountLimit2.Click += previewLimitClickEventHandler;
            menuItem_previewColunmCountLimit2.Limit = 1000;

            PreviewLimitMenuItem menuItem_previewColunmCountLimit3 = new PreviewLimitMenuItem("Limit Preview to 5000 Rows");
            menuItem_previewColunmCountLimit3.Click += previewLimitClickEventHandler;
            menuItem_previewColunmCountLimit3.Limit = 5000;

            _previewContextMenu.MenuItems.Add(menuPreview);
            _previewContextMenu.MenuItems.Add(menuSeperator);
            _previewContextMenu.MenuItems.Add(menuItem_previewColunmCountLimit0);
            _previewContextMenu.MenuItems.Add(menuItem_previewColunmCountLimit1);
            _previewContextMenu.MenuItems.Add(menuItem_previewColunmCountLimit2);
            _previewContextMenu.MenuItems.Add(menuItem_previewColunmCountLimit3);
        }

        /// <summary>
        /// Each item's command is built with NodeSource.SchemaTreeView, so it acts on the schema
        /// tree's selected nodes.
        /// </summary>
        private void CreateSchemaTreeViewContextMenu()
        {
            EventHandler commandMenuClickEventHandler = new EventHandler(commandClick);
            
            _tablesAndViewsTreeView.ContextMenu = _schemaTreeViewContextMenu;

            CommandMenu menuItem_AddToSelection = new CommandMenu("Add Selected Field to Selection Grid");
            ICommand commandInstance_AddToSelection = new AddToSelectionCommand(this, NodeSource.SchemaTreeView);
            menuItem_AddToSelection.SetCommand(commandInstance_AddToSelection);
            menuItem_AddToSelection.Click += commandMenuClickEventHandler;
            
            CommandMenu menuItem_AddToCriteria = new CommandMenu("Add Selected Field to Criteria Grid");
            ICommand commandInstance_AddToCriteria = new AddToCriteriaCommand(this, NodeSource.SchemaTreeView);
            menuItem_AddToCriteria.SetCommand(commandInstance_AddToCriteria);
            menuItem_AddToCriteria.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_AddToRelationship = new CommandMenu("Add Selected Field to Relationship Grid...");
            ICommand commandInstance_AddToRelationship = new AddToRelationshipCommand(this, NodeSource.SchemaTreeView);
            menuItem_AddToRelationship.SetCommand(commandInstance_AddToRelationship);
            menuItem_AddToRelationship.Click += commandMenuClickEventHandler;

            _schemaTreeViewContextMenu.MenuItems.AddRange(new CommandMenu[] { menuItem_AddToSelection, menuItem_AddToCriteria, menuItem_AddToRelationship });
        }

        /// <summary>
        /// The grid helper fills the menu before it is attached to the grid.
        /// </summary>
        private void CreateSelectionContextMenu()
        {
            SelectionUltraGrid.CreateContextMenu(_selectionContextMenu);
            SelectionGrid.ContextMenu = _selectionContextMenu;
        }

        private void CreateCriteriaContextMenu()
        {
            CriteriaUltraGrid.CreateContextMenu(_criteriaContextMenu);
            CriteriaGrid.ContextMenu = _criteriaContextMenu;
        }

        private void CreateRelationshipContextMenu()
        {
            RelationshipUltraGrid.CreateContextMenu(_relationshipContextMenu);
            RelationshipGrid.ContextMenu = _relationshipContextMenu;
        }

        /// <summary>
        /// Builds every context menu. It runs after CreateMenu in init.
        /// </summary>
        private void CreateContextMenus()
        {
            CreateExportContextMenu();
            CreatePreviewLimitContextMenu();
            CreatePreviewContextMenu();
            CreateDataSourcesContextMenu();
            CreateSchemaTreeViewContextMenu();
            CreateSelectionContextMenu();
            CreateCriteriaContextMenu();
            CreateRelationshipContextMenu();
        }

        /// <summary>
        /// Builds the File, DataSources, View, Tools and Help menus. Item texts come from
        /// ConfigurationManager, and EnableButtons and DisableButtons find items by comparing Text
        /// with those same strings, so each text must stay distinct within its menu.
        /// </summary>
        private void CreateMenu()
        {
            EventHandler commandMenuClickEventHandler = new EventHandler(commandClick);

			main = new MainMenu();
			this.Menu = main;

			// MergeItems lets a parent form's menu merge with this File menu.
			MenuItem file_menu = new CommandMenu(ConfigurationManager.Instance.MenuFile);
			file_menu.MergeType = MenuMerge.MergeItems;
			this.main.MenuItems.Add(file_menu);

            CommandMenu menuItem_NewReport = new CommandMenu(ConfigurationManager.Instance.MenuNewReport);
            ICommand commandNew = new NewCommand(this);
            menuItem_NewReport.SetCommand(commandNew);
            menuItem_NewReport.Click += commandMenuClickEventHandler;
            menuItem_NewReport.Shortcut = Shortcut.CtrlN;

            CommandMenu menuItem_OpenReport = new CommandMenu(ConfigurationManager.Instance.MenuOpenReport);
            ICommand commandOpenReport = new OpenReportCommand(this);
            menuItem_OpenReport.SetCommand(commandOpenReport);
            menuItem_OpenReport.Click += commandMenuClickEventHandler;
            menuItem_OpenReport.Shortcut = Shortcut.CtrlO;

            CommandMenu menuItem_SaveReport = new CommandMenu(ConfigurationManager.Instance.MenuSaveReport);
            ICommand commandSaveReport = new SaveReportCommand(this);
            menuItem_SaveReport.SetCommand(commandSaveReport);
            menuItem_SaveReport.Click += commandMenuClickEventHandler;
            menuItem_SaveReport.Shortcut = Shortcut.CtrlS;

            CommandMenu menuItem_Seperator = new CommandMenu("-");

            CommandMenu menuItem_PreviewReport = new CommandMenu(ConfigurationManager.Instance.MenuPreviewReport);
            ICommand commandPreview = new PreviewCommand(this);
            menuItem_PreviewReport.SetCommand(commandPreview);
            menuItem_PreviewReport.Click += commandMenuClickEventHandler;
            menuItem_PreviewReport.Shortcut = Shortcut.CtrlP;

            // Unlike the toolbar's export drop-down, this submenu has no ready-reports entry.
            CommandMenu exportReportMenuItem = new CommandMenu(ConfigurationManager.Instance.MenuExportReport);

            CommandMenu menuItem_CreateReport = new CommandMenu(ConfigurationManager.Instance.MenuExportReportToExcel);
            ICommand commandInstance_CreateReport = new CreateReportCommand(this);
            menuItem_CreateReport.SetCommand(commandInstance_CreateReport);
            menuItem_CreateReport.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_CreateExcelReport = new CommandMenu(ConfigurationManager.Instance.MenuExportReportToExcelUsingSql);
            ICommand commandInstance_CreateExcelReport = new CreateReportUsingSqlCommand(this);
            menuItem_CreateExcelReport.SetCommand(commandInstance_CreateExcelReport);
            menuItem_CreateExcelReport.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_CreateXmlReport = new CommandMenu(ConfigurationManager.Instance.MenuExportReportToXml);
            ICommand commandInstance_CreateXmlReport = new SaveReportAsXmlCommand(this);
            menuItem_CreateXmlReport.SetCommand(commandInstance_CreateXmlReport);
            menuItem_CreateXmlReport.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_CreateCsvReport = new CommandMenu(ConfigurationManager.Instance.MenuExportReportToCsv);
            ICommand commandInstance_CreateCsvReport = new SaveReportAsCsvCommand(this);
            menuItem_CreateCsvReport.SetCommand(commandInstance_CreateCsvReport);
            menuItem_CreateCsvReport.Click += commandMenuClickEventHandler;

            exportReportMenuItem.MenuItems.AddRange(new CommandMenu[] { menuItem_CreateReport, menuItem_CreateExcelReport, menuItem_CreateXmlReport, menuItem_CreateCsvReport });

            // Despite its name, this item is the separator before Exit.
            CommandMenu menuItem_ExitReport = new CommandMenu("-");
            
            CommandMenu exitMenuItem = new CommandMenu(ConfigurationManager.Instance.MenuExit);
            ICommand exitCommand = new ExitCommand(this);
            exitMenuItem.SetCommand(exitCommand);
            exitMenuItem.Click += commandMenuClickEventHandler;

            file_menu.MenuItems.AddRange( new CommandMenu [] {
                menuItem_NewReport, menuItem_OpenReport, menuItem_SaveReport, 
                menuItem_PreviewReport, menuItem_Seperator, exportReportMenuItem, 
                menuItem_ExitReport,exitMenuItem});

			MenuItem dataSourcesMenu = new CommandMenu(ConfigurationManager.Instance.MenuDataSources);
			this.main.MenuItems.Add(dataSourcesMenu);

            CommandMenu menuItem_CreateDataSource = new CommandMenu(ConfigurationManager.Instance.MenuNewDataSource);
            ICommand commandInstance_CreateDataSource = new CreateDataSourceCommand(this);
            menuItem_CreateDataSource.SetCommand(commandInstance_CreateDataSource);
            menuItem_CreateDataSource.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_EditDataSource = new CommandMenu(ConfigurationManager.Instance.MenuEditDataSource);
            ICommand commandInstance_EditDataSource = new EditDataSourceCommand(this);
            menuItem_EditDataSource.SetCommand(commandInstance_EditDataSource);
            menuItem_EditDataSource.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_DeleteDataSource = new CommandMenu(ConfigurationManager.Instance.MenuDeleteDataSource);
            ICommand commandInstance_DeleteDataSource = new DeleteDataSourceCommand(this);
            menuItem_DeleteDataSource.SetCommand(commandInstance_DeleteDataSource);
            menuItem_DeleteDataSource.Click += commandMenuClickEventHandler;

            dataSourcesMenu.MenuItems.AddRange( new CommandMenu [] { 
			menuItem_CreateDataSource, menuItem_EditDataSource, menuItem_DeleteDataSource});

			MenuItem view_menu = new CommandMenu(ConfigurationManager.Instance.MenuView);
			this.main.MenuItems.Add(view_menu);

            CommandMenu menuItem_ViewSql = new CommandMenu(ConfigurationManager.Instance.MenuViewSQL);
            ICommand commandViewSql = new ViewSqlCommand(this);
            menuItem_ViewSql.SetCommand(commandViewSql);
            menuItem_ViewSql.Click += commandMenuClickEventHandler;
            menuItem_ViewSql.Shortcut = Shortcut.CtrlQ;

            CommandMenu menuItem_RefreshSchema = new CommandMenu(ConfigurationManager.Instance.MenuRefreshSchema);
            ICommand command_RefreshSchema = new RefreshSchemaCommand(this);
            menuItem_RefreshSchema.SetCommand(command_RefreshSchema);
            menuItem_RefreshSchema.Click += commandMenuClickEventHandler;
            menuItem_RefreshSchema.Shortcut = Shortcut.F5;

            view_menu.MenuItems.AddRange( new CommandMenu [] {
                menuItem_ViewSql, menuItem_RefreshSchema} );

			MenuItem tools_menu = new CommandMenu(ConfigurationManager.Instance.MenuTools);
			this.main.MenuItems.Add(tools_menu);

            CommandMenu menuItem_Option = new CommandMenu(ConfigurationManager.Instance.MenuOptions);
            ICommand commandOption = new OptionCommand(this);
            menuItem_Option.SetCommand(commandOption);
            menuItem_Option.Click += commandMenuClickEventHandler;

            tools_menu.MenuItems.AddRange( new CommandMenu [] { menuItem_Option});

            // MergeType.Add with MergeOrder 100 keeps Help after the other menus when menus are
            // merged.
            MenuItem help_menu = new CommandMenu(ConfigurationManager.Instance.MenuHelp);
            this.main.MenuItems.Add(help_menu);
            help_menu.MergeType = MenuMerge.Add;
            help_menu.MergeOrder = 100;

            CommandMenu menuItem_HelpContents = new CommandMenu(ConfigurationManager.Instance.MenuContents);
            ICommand commandHelp = new HelpCommand(this);
            menuItem_HelpContents.SetCommand(commandHelp);
            menuItem_HelpContents.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_ContextHelpContents = new CommandMenu(ConfigurationManager.Instance.MenuContextHelp);
            ICommand commandContextHelp = new ContextHelpCommand(this);
            menuItem_ContextHelpContents.SetCommand(commandContextHelp);
            menuItem_ContextHelpContents.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_HelpAbout = new CommandMenu(ConfigurationManager.Instance.MenuAbout);
            ICommand commandAbout = new AboutCommand(this);
            menuItem_HelpAbout.SetCommand(commandAbout);
            menuItem_HelpAbout.Click += commandMenuClickEventHandler;

            CommandMenu menuItem_QuickStart = new CommandMenu(ConfigurationManager.Instance.MenuQuickStartGuide);
            // The false argument separates this manual quick-start from the automatic one that
            // UI_Activated runs with true.
            ICommand commandQuickStart = new QuickStartCommand(this, false);
            menuItem_QuickStart.SetCommand(commandQuickStart);
            menuItem_QuickStart.Click += commandMenuClickEventHandler;

            help_menu.MenuItems.AddRange( new CommandMenu [] { 
                menuItem_HelpContents, menuItem_QuickStart, menuItem_HelpAbout} );
		}
		
        /// <summary>
        /// Tooltips reuse the configured menu texts, with everything but letters and spaces
        /// removed. For example, "&amp;Save Report..." becomes "Save Report". The ready-reports
        /// button gets no tooltip here.
        /// </summary>
        public void InitializeToolBar()
        {
            tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.NewDataSource) ].ToolTipText =
                RemoveNonAlphaChars(ConfigurationManager.Instance.MenuNewDataSource);

            tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.EditDataSource) ].ToolTipText =
                RemoveNonAlphaChars(ConfigurationManager.Instance.MenuEditDataSource);

            tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.DeleteDataSource) ].ToolTipText =
                RemoveNonAlphaChars(ConfigurationManager.Instance.MenuDeleteDataSource);

            tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.NewReport) ].ToolTipText =
                RemoveNonAlphaChars(ConfigurationManager.Instance.MenuNewReport);

            tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.OpenReport) ].ToolTipText =
                RemoveNonAlphaChars(ConfigurationManager.Instance.MenuOpenReport);

            tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.SaveReport) ].ToolTipText =
                RemoveNonAlphaChars(ConfigurationManager.Instance.MenuSaveReport);

            tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.PreviewReport) ].ToolTipText =
                RemoveNonAlphaChars(ConfigurationManager.Instance.MenuPreviewReport);

            tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.ViewSql) ].ToolTipText =
                RemoveNonAlphaChars(ConfigurationManager.Instance.MenuViewSQL);

            tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.RefreshSchema) ].ToolTipText =
                RemoveNonAlphaChars(ConfigurationManager.Instance.MenuRefreshSchema);

                tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.ExportReport) ].ToolTipText =
                    RemoveNonAlphaChars(ConfigurationManager.Instance.MenuExportReport);
        }

		/// <summary>
		/// The sender must implement ICommandHolder. After the command runs, its runtime type name
		/// goes to ResetOnDataSourceChange, which decides whether the report and the source tree
		/// are reset.
		/// </summary>
		private void commandClick(Object sender, System.EventArgs e)
		{
			ICommandHolder commandMenu = ((ICommandHolder)sender);
			ICommand command = commandMenu.GetCommand();
            command.Execute();

            ResetOnDataSourceChange(command.GetType().Name);
        }

        /// <summary>
        /// Stores the chosen limit, then checks every limit item whose Limit equals it in both
        /// menus. For example, clicking the 1000-row item leaves 1000 checked and 25, 100 and 5000
        /// unchecked in each menu.
        /// </summary>
        private void previewLimitClick(Object sender, System.EventArgs e)
        {
            PreviewLimitMenuItem previewLimitMenu = (PreviewLimitMenuItem)sender;

            _previewGridRowLimit = previewLimitMenu.Limit;
            // This cast is valid for every item, because this menu holds only limit items.
            foreach (PreviewLimitMenuItem previewLimitMenuItem in _previewLimitContextMenu.MenuItems)
            {
                if (previewLimitMenuItem.Limit != _previewGridRowLimit)
                {
                    previewLimitMenuItem.Checked = false;
                }
                else
                {
                    previewLimitMenuItem.Checked = true;
                }
            }

            // The preview menu also holds the preview command and a separator, so items are
            // filtered with "is" before the cast.
            foreach (MenuItem _contextMenuItem in _previewContextMenu.MenuItems)
            {
                if (_contextMenuItem is PreviewLimitMenuItem)
                {
                    previewLimitMenu = (PreviewLimitMenuItem)_contextMenuItem;
                    if (previewLimitMenu.Limit != _previewGridRowLimit)
                    {
                        previewLimitMenu.Checked = false;
                    }
                    else
                    {
                        previewLimitMenu.Checked = true;
                    }
                }
            }

        }

        /// <summary>
        /// Acts only when the type name is exactly "DataSourceCommand". The source list is reloaded
        /// only if the new-report step really reset the report.
        /// </summary>
        private void ResetOnDataSourceChange(string name)
        {
            if (name == "DataSourceCommand")
            {
                bool reportReset = true;
                Reset(ref reportReset);

                if (reportReset)
                    LoadDataSources();
            }
        }

		/// <summary>
		/// Runs NewCommand and reports through the ref argument whether it reset the report, using
		/// the command's Reset property.
		/// </summary>
		private void Reset(ref bool bReportReset)
		{
            NewCommand newReport = new NewCommand(this);
            newReport.Execute();
            if (newReport.Reset)
            {
                bReportReset = true;
            }
            else
            {
                bReportReset = false;
            }
            newReport = null;
		}

        /// <summary>
        /// First tries the startup folder joined directly with the configured file name, with no
        /// separator added, then the "UserPreferencesPath" app setting. If neither file exists,
        /// default preferences are created.
        /// </summary>
        private void LoadUserPreferences()
        {
            UiInfoSerializer _deserializer = new UiInfoSerializer();

            try
            {
                String preferencesFile = System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.UserPreferencesInfoFile;

                if ( !System.IO.File.Exists(preferencesFile) )
                {
                    preferencesFile  = System.Configuration.ConfigurationSettings.AppSettings["UserPreferencesPath"];
                }

                if ( System.IO.File.Exists(preferencesFile) )
                {
                    _userPreferences = _deserializer.DeserializeUserPreferences(preferencesFile);
                }
                else
                {
                    _userPreferences = new UserPreferences();
                }
            }
            catch (System.IO.FileNotFoundException e)
            {
                System.Console.WriteLine("No previous data to de-serialize.. first use.." + e.ToString());
            }
        }

        /// <summary>
        /// Removes every character that is not an ASCII letter or a space, so digits, ampersands
        /// and dots go. For example, "E&amp;xport to CSV..." becomes "Export to CSV".
        /// </summary>
        private string RemoveNonAlphaChars(string str)
        {
            string returnStr = null;

            //Regular expression class 
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("[^A-Za-z ]");

            //Apply the regular expression to replace the matched chars
            returnStr = r.Replace(str, "");

            return returnStr;
        }

		/// <summary>
		/// Clears the schema tree and every node in the data-source tree.
		/// </summary>
		public void ClearTrees()
		{
			SchemaTreeView.ClearTreeView();
			DataSourcesTreeView.Nodes.Clear();
		}

		/// <summary>
		/// Only ever sets Enabled to true, so it is paired with DisableButtons (ClearGrids ends
		/// with DisableButtons, and AfterCheck's finally then calls EnableButtons). Report actions
		/// need at least one selection row, moving rows needs at least two, and data-source actions
		/// need a checked source.
		/// </summary>
		public void EnableButtons()
		{
#region datasource specific
			if ( ReportDataSet.SelectionDataTable.Rows.Count > 0 )
			{
				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.NewReport) ].Enabled = true;
				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.SaveReport) ].Enabled = true;

				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.PreviewReport) ].Enabled = true;
				
				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.ViewSql) ].Enabled = true;

				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.ExportReport) ].Enabled = true;

				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.ReadyReports) ].Enabled = true;
                removeSelectionRow.Enabled = true;

				if ( ReportDataSet.SelectionDataTable.Rows.Count > 1 )
				{
					moveSelectionRowUp.Enabled = true;
					moveSelectionRowDown.Enabled = true;
				}

				if ( _dataSourceNode != null )
				{
					btnRelationshipNew.Enabled = true;
					btnRelationshipImport.Enabled = true;
				}

				if ( ReportDataSet.RelationshipDataTable.Rows.Count > 0 )
				{
					btnRelationshipDelete.Enabled = true;
					btnRelationshipEdit.Enabled = true;
				}
				
				if ( ReportDataSet.CriteriaDataTable.Rows.Count > 0 )
				{
					removeCriteriaRow.Enabled = true;
					cmdCriteriaGrouping.Enabled = true;
				}

				cmdPreviewReport.Enabled = true;

				// The row-limit button stays off for Generic providers. This matches
				// BuildSqlStatement, which applies no MaxRows for them.
				if ( (_dataSourceNode != null) && (_dataSourceNode.NodeDataSourceInfo.Provider != DataSourceProvider.Generic))
				{
					cmdPreviewTop25.Enabled = true;
				}
			}
#endregion

			if ( _dataSourceNode != null )
			{
				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.EditDataSource) ].Enabled = true;
				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.DeleteDataSource) ].Enabled = true;

				// Refresh Schema also needs a loaded schema tree.
				if ( _tablesAndViewsTreeView.Nodes.Count > 0 )
				{
					tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.RefreshSchema) ].Enabled = true;				
				}
			}

#region menu options

			// Menu items are found by matching their Text against the configured strings, at three
			// levels: top menu, item and export submenu item.
			foreach ( MenuItem menu in base.Menu.MenuItems )
			{
				if ( menu.Text == ConfigurationManager.Instance.MenuFile )
				{
					foreach ( MenuItem menuItem in menu.MenuItems )
					{
						if ( menuItem.Text == ConfigurationManager.Instance.MenuExportReport )
						{
							foreach ( MenuItem subMenuItem in menuItem.MenuItems )
							{
								if ( (subMenuItem.Text == ConfigurationManager.Instance.MenuExportReportToExcel)
									|| (subMenuItem.Text == ConfigurationManager.Instance.MenuExportReportToXml)
									|| (subMenuItem.Text == ConfigurationManager.Instance.MenuExportReportToCsv) )
								{
									if ( ReportDataSet.SelectionDataTable.Rows.Count > 0 )
									{
										subMenuItem.Enabled = true;
									}
								}
								else if ( subMenuItem.Text == ConfigurationManager.Instance.MenuExportReportToExcelUsingSql )
								{
									if ( _dataSourceNode != null )
									{
										subMenuItem.Enabled = true;
									}
								}
							}
						}
						else if ( (menuItem.Text == ConfigurationManager.Instance.MenuNewReport)
							|| (menuItem.Text == ConfigurationManager.Instance.MenuPreviewReport)
							|| (menuItem.Text == ConfigurationManager.Instance.MenuSaveReport) )
						{
							if ( ReportDataSet.SelectionDataTable.Rows.Count > 0 )
							{
								menuItem.Enabled = true;
							}
						}	
					}
				}
				else if ( menu.Text == ConfigurationManager.Instance.MenuView )
				{
					foreach ( MenuItem menuItem in menu.MenuItems )
					{
						if ( menuItem.Text == ConfigurationManager.Instance.MenuViewSQL )
						{
							if ( ReportDataSet.SelectionDataTable.Rows.Count > 0 )
							{
								menuItem.Enabled = true;
							}
						}
						if ( menuItem.Text == ConfigurationManager.Instance.MenuRefreshSchema )
						{
							if ( _dataSourceNode != null && _tablesAndViewsTreeView.Nodes.Count > 0 )
							{
								menuItem.Enabled = true;
							}
						}
					}
				}
				else if ( menu.Text == ConfigurationManager.Instance.MenuDataSources )
				{
					foreach ( MenuItem menuItem in menu.MenuItems )
					{
						if ( menuItem.Text == ConfigurationManager.Instance.MenuEditDataSource || 
							menuItem.Text == ConfigurationManager.Instance.MenuDeleteDataSource )
						{
							if ( _dataSourceNode != null )
							{
								menuItem.Enabled = true;
							}
						}
					}
				}
			}
#endregion
		}
		
		/// <summary>
		/// Only ever sets Enabled to false. Items tied to the data source are turned off only when
		/// no source is checked, so a selected source keeps its edit, delete and relationship
		/// actions.
		/// </summary>
		public void DisableButtons()
		{
			tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.NewReport) ].Enabled = false;
			tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.SaveReport) ].Enabled = false;
						
			tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.PreviewReport) ].Enabled = false;
			
			tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.ViewSql) ].Enabled = false;

			tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.ExportReport) ].Enabled = false;

			tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.ReadyReports) ].Enabled = false;

			if ( _dataSourceNode == null )
			{
				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.EditDataSource) ].Enabled = false;
				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.DeleteDataSource) ].Enabled = false;
			}

			if ( _tablesAndViewsTreeView.Nodes.Count == 0 )
			{
				tbMain.Buttons[ Convert.ToInt32(ToolbarIndex.RefreshSchema) ].Enabled = false;
			}
			
			moveSelectionRowUp.Enabled = false;
			moveSelectionRowDown.Enabled = false;
            removeSelectionRow.Enabled = false;
				
            btnRelationshipDelete.Enabled = false;
            btnRelationshipEdit.Enabled = false;

			if ( _dataSourceNode == null )
			{
				btnRelationshipNew.Enabled = false;
				btnRelationshipImport.Enabled = false;
			}

			cmdCriteriaGrouping.Enabled = false;
            removeCriteriaRow.Enabled = false;
			
			cmdPreviewReport.Enabled = false;
			cmdPreviewTop25.Enabled = false;

			foreach ( MenuItem menu in base.Menu.MenuItems )
			{
				if ( menu.Text == ConfigurationManager.Instance.MenuFile )
				{
					foreach ( MenuItem menuItem in menu.MenuItems )
					{
						if ( menuItem.Text == ConfigurationManager.Instance.MenuExportReport )
						{
							foreach ( MenuItem subMenuItem in menuItem.MenuItems )
							{
								if ( (subMenuItem.Text == ConfigurationManager.Instance.MenuExportReportToExcel)
									|| (subMenuItem.Text == ConfigurationManager.Instance.MenuExportReportToXml)
									|| (subMenuItem.Text == ConfigurationManager.Instance.MenuExportReportToCsv) )
								{
									subMenuItem.Enabled = false;
								}
								else if ( subMenuItem.Text == ConfigurationManager.Instance.MenuExportReportToExcelUsingSql )
								{
									if ( _dataSourceNode == null )
									{
										subMenuItem.Enabled = false;
									}
								}
							}
						}
						else if ( (menuItem.Text == ConfigurationManager.Instance.MenuNewReport)
							|| (menuItem.Text == ConfigurationManager.Instance.MenuPreviewReport)
							|| (menuItem.Text == ConfigurationManager.Instance.MenuSaveReport) )
						{
							menuItem.Enabled = false;
						}
					}
				}
				else if ( menu.Text == ConfigurationManager.Instance.MenuView )
				{
					foreach ( MenuItem menuItem in menu.MenuItems )
					{
						if ( menuItem.Text == ConfigurationManager.Instance.MenuViewSQL )
						{
							menuItem.Enabled = false;
						}
						if ( menuItem.Text == ConfigurationManager.Instance.MenuRefreshSchema )
						{
							if ( _dataSourceNode == null || _tablesAndViewsTreeView.Nodes.Count == 0 )
							{
								menuItem.Enabled = false;
							}
						}
					}
				}
				else if ( menu.Text == ConfigurationManager.Instance.MenuDataSources )
				{
					foreach ( MenuItem menuItem in menu.MenuItems )
					{
						if ( menuItem.Text == ConfigurationManager.Instance.MenuEditDataSource || 
							menuItem.Text == ConfigurationManager.Instance.MenuDeleteDataSource )
						{
							if ( _dataSourceNode == null )
							{
								menuItem.Enabled = false;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Each grid is unbound before its table is cleared, the form is refreshed, and the grid is
		/// then rebound to the emptied table. Also resets the title, preview row count and query
		/// file name, goes back to the first builder tab, and deletes the temp query file if one is
		/// named.
		/// </summary>
		public void ClearGrids()
		{
			CursorState(Cursors.WaitCursor);

			SelectionGrid.DataSource = null;
			CriteriaGrid.DataSource = null;
			PreviewGrid.DataSource = null;
			XmlPreviewText = "";
			this.Refresh();

			_reportDataSet.SelectionDataTable.ClearTable();
			SelectionGrid.DataSource = _reportDataSet.SelectionDataTable;
			_reportDataSet.CriteriaDataTable.ClearTable();
			CriteriaGrid.DataSource = _reportDataSet.CriteriaDataTable;
			_reportDataSet.RelationshipDataTable.ClearTable();
			RelationshipGrid.DataSource = _reportDataSet.RelationshipDataTable;
			_reportDataSet.ParameterDataTable.ClearTable();

			SchemaTreeView.UnselectAllNodes();

			this.Text = ConfigurationManager.Instance.ApplicationTitle;

			StatusBar.Panels["PreviewRowCount"].Text = "No preview";
			
			utbReportBuilder.PerformAction(UltraTabControlAction.SelectFirstTab);

			DisableButtons();
            QueryFileName = string.Empty;
            if ( TempQueryFile.Length > 0 )
                File.Delete(TempQueryFile);

			CriteriaValueDialog.ClearErrors();
			CursorState(Cursors.Default);
		}

		/// <summary>
		/// Sets the cursor for the current thread's UI through Cursor.Current.
		/// </summary>
		public void CursorState(Cursor cursor)
		{
            System.Windows.Forms.Cursor.Current = cursor;
        }

		/// <summary>
		/// Uses the preference MaxNumberOfRows, or _previewGridRowLimit when previewing. For
		/// example, preview=true with a 100-row limit on an Access source sets MaxRows to 100.
		/// Generic and WebTrends sources get no MaxRows. Returns "" if the builder throws
		/// NotImplementedException or produces a statement that is not a SELECT.
		/// </summary>
		public string BuildSqlStatement(bool preview, bool displayErrors, bool embedParameterValues)
		{
			ISqlBuilderBase sqlBuilder = null;
			string sql = "";
			int rowLimit = _userPreferences.MaxNumberOfRows;
			
			if ( preview )
			{
				rowLimit = _previewGridRowLimit;
			}

			// Needs a checked data source, because _dataSourceNode is dereferenced here without a
			// null check.
			sqlBuilder = SqlBuilderFactory.GetSqlBuilder(_dataSourceNode.NodeDataSourceInfo);
			sqlBuilder.DisplayErrors = displayErrors;
			sqlBuilder.EmbedParameterValues = embedParameterValues;
			if ( _dataSourceNode.NodeDataSourceInfo.Provider != DataSourceProvider.Generic && _dataSourceNode.NodeDataSourceInfo.Provider != DataSourceProvider.WebTrends )
			{
				sqlBuilder.MaxRows = rowLimit;
			}
			sqlBuilder.UseANSI89 = _userPreferences.UseANSI89;

			try
			{
				sql = sqlBuilder.BuildSQL(ReportDataSet, _dataSourceNode.NodeDataSourceInfo);
			}
			catch (System.NotImplementedException)
			{
				MessageBox.Show("Multiple Table operations are currently not Implemented\nPlease click the New button to clear the table and try again", "Not Yet Implemented");
			}


            // The length check means an empty result from the catch above skips the SELECT check
            // and is returned as it is.
            if (sql.Length > 0 && !SqlUtility.IsSelectStatement(sql))
            {
                MessageBox.Show("Invalid SQL statement, only a SELECT statement can be used.", "SQL Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                sql = "";
            }

            sqlBuilder = null;

			return sql;
        }
		
        /// <summary>
        /// If the data-source file is missing, it first writes one holding a single Access source
        /// named "Sample". The path's trailing ";" joins the provider string into
        /// "...BIIDataSet.mdb;Persist Security Info=False;". It then rebuilds the tree: one root
        /// per supported provider, with the enum in Tag, and one option-button child per configured
        /// source, with a DataSourceNode in Tag.
        /// </summary>
        public void LoadDataSources()
        {
            string datasourceInfoFile = System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.DatasourceInfoFile;
           
            if ( !File.Exists(datasourceInfoFile) )
            {
                string dataSetFile = System.Windows.Forms.Application.StartupPath + @"\Samples\BIIDataSet.mdb;";
                DataSourceInfoXml datasourceseXml = new DataSourceInfoXml();
                DataSourceInfo dsi = null;
                XmlDocument xmlDoc = new XmlDocument();

                dsi = new DataSourceInfo("Sample", DataSourceProvider.Access, 
                    "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + dataSetFile + "Persist Security Info=False;", 
                    ConfigurationType.String, false);
                datasourceseXml.SaveDataSourceInfoToXml(xmlDoc, dsi );
                
                XmlTextWriter textWriter = new XmlTextWriter(datasourceInfoFile, null);
                textWriter.Formatting = Formatting.Indented;
                xmlDoc.Save(textWriter);
                textWriter.Close();
            }

            ClearGrids();
            ClearTrees();

			Array providers = Enum.GetValues(typeof(DataSourceProvider));
			foreach (DataSourceProvider provider in providers )
			{
                if (DataSourceProviderUtility.IsDataSourceSupported(provider))
				{
					string providerName = EnumUtility.GetDescription(provider);				
					string providerNameEnum = provider.ToString();

					UltraTreeNode            providerNode = DataSourcesTreeView.Nodes.Add();
					providerNode.Text                     = providerName;
					providerNode.Tag = provider;

					switch(provider)
					{
						case DataSourceProvider.AS400:
							providerNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["AS400Icon"];
							// Every provider root except Access is disabled in this switch.
							providerNode.Enabled = false;
							break;
						case DataSourceProvider.DB2:
							providerNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["DB2Icon"];
							providerNode.Enabled = false;
                            break;
                        case DataSourceProvider.Access:
                            providerNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["AccessIcon"];
                            break;
                        case DataSourceProvider.MySQL:
							providerNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["MySQLIcon"];
                            providerNode.Enabled = false;
                            break;
                        case DataSourceProvider.SQLServer:
                            providerNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["SQLIcon"];
							providerNode.Enabled = false;
                            break;
						case DataSourceProvider.Oracle:
							providerNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["OracleIcon"];
							providerNode.Enabled = false;
							break;
                        case DataSourceProvider.CsvFiles:
						    providerNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["CsvFiles"];
							providerNode.Enabled = false;
                            break;
                        case DataSourceProvider.ExcelWorkbook:
                            providerNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["ExcelWorkbook"];
                            providerNode.Enabled = false;
                            break;
                        case DataSourceProvider.WebTrends:
					        providerNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["WebTrends"];
							providerNode.Enabled = false;
                            break;
                        case DataSourceProvider.Generic:
                            providerNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["genericIcon"];
                            providerNode.Enabled = false;
                            break;
					}

                    if ( File.Exists(datasourceInfoFile) )
                    {
					    // Reads only the entries for this provider, matched by the enum name, and
					    // applies the preference connection timeout.
					    DataSourcesCollection dataSources = new DataSourcesCollection( datasourceInfoFile, providerNameEnum, _userPreferences.ConnectionTimeOut);
					    foreach( DataSourceInfo dsi in dataSources )
					    {
						    UltraTreeNode dsNode = providerNode.Nodes.Add();
						    dsNode.Text = dsi.Name;
						    dsNode.Tag = new DataSourceNode(dsi);
						    dsNode.Override.NodeStyle = NodeStyle.OptionButton;

						    dsNode.Override.NodeAppearance = DataSourcesTreeView.Appearances["DBIcon"];
                        }
                    }
				}
			}
            
			// After a reload no source is checked, so the data-source-dependent buttons are
			// disabled.
			_dataSourceNode = null;
			DisableButtons();
			DataSourcesTreeView.ExpandAll();
		}

		/// <summary>
		/// FROM clause only, built without error dialogs or embedded parameter values. It needs a
		/// checked data source.
		/// </summary>
		public string BuildFormClause()
		{
			ISqlBuilderBase sqlBuilder = null;
			sqlBuilder = SqlBuilderFactory.GetSqlBuilder(_dataSourceNode.NodeDataSourceInfo);
			sqlBuilder.DisplayErrors = false;
			sqlBuilder.EmbedParameterValues = false;
			sqlBuilder.UseANSI89 = _userPreferences.UseANSI89;

			string sFrom = sqlBuilder.BuildSQLFromClause(ReportDataSet, _dataSourceNode.NodeDataSourceInfo);
			sqlBuilder = null;

			return sFrom;
		}

		/// <summary>
		/// WHERE clause built from the criteria in ReportDataSet, under the same settings and
		/// precondition as BuildFormClause.
		/// </summary>
		public string BuildWhereClause()
		{
			ISqlBuilderBase sqlBuilder = null;
			sqlBuilder = SqlBuilderFactory.GetSqlBuilder(_dataSourceNode.NodeDataSourceInfo);
			sqlBuilder.DisplayErrors = false;
			sqlBuilder.EmbedParameterValues = false;
			sqlBuilder.UseANSI89 = _userPreferences.UseANSI89;

			string sWhere = sqlBuilder.BuildSQLWhereClause(ReportDataSet);
			sqlBuilder = null;

			return sWhere;
		}
		#endregion

		#region Events
		
		/// <summary>
		/// If the report has unsaved changes, SaveBeforeAction runs, and an ApplicationException
		/// from it cancels the close. Otherwise the hidden outer form is closed too.
		/// </summary>
		private void UI_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			bool cancelOperation = false;

			if ( this.Dirty )
			{
				try
				{
					SaveReportCommand.SaveBeforeAction(this);
				}
				catch (ApplicationException)
				{
					cancelOperation = true;
				}
			}

			if ( cancelOperation == false )
			{
				if ( _form != null )
					_form.Close();
			}
			else
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Runs once. It shows the automatic quick-start, closes the splash screen, then opens the
		/// first argument ending in ".dsf" or ".drf" without a file dialog. If that file does not
		/// exist, it shows an error and stops, and later arguments are not tried.
		/// </summary>
		private void UI_Activated(object sender, System.EventArgs e)
        {
			if ( _firstActivation == true )
			{
				QuickStartCommand quickStart = new QuickStartCommand(this, true);
				quickStart.Execute();

				_firstActivation = false;
				this.Focus();
				SplashScreen.Close();

                if (_commandLineArguments != null)
                {
                    foreach (String arg in _commandLineArguments)
                    {
                        if (arg.Length > 0 && (arg.EndsWith(".dsf") || arg.EndsWith(".drf")))
                        {
                            if (!System.IO.File.Exists(arg))
                            {
                                System.Windows.Forms.MessageBox.Show("SolmeTra Query File \"" + arg + "\" does not exist, unable to load.",
                                    "Error Loading Query File", System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                                return;
                            }

                            OpenReportCommand openReportCommand = new OpenReportCommand(this);
                            openReportCommand.DisplayOpenFileDialog = false;
                            openReportCommand.FileToOpen = arg;
                            openReportCommand.Execute();
                            openReportCommand = null;
                            return;
                        }
                    }
                }
			}
        }

        /// <summary>
        /// Pulls a splitter back when it lies beyond two thirds of the form. For example, with
        /// Width 900 the limit is 600; if splitter1.Left is 650, SplitPosition becomes 300. The
        /// vertical splitter is reset to half of panelRight's height. Nothing is done while
        /// minimized.
        /// </summary>
        private void UI_Resize(object sender, System.EventArgs e)
        {
            if (this.WindowState != FormWindowState.Minimized)
            {
                int xcenter = this.Width - (this.Width / 3);
                int ycenter = this.Height - (this.Height / 3);

                if (splitter1.Left > xcenter)
                {
                    splitter1.SplitPosition = this.Width / 3;
                }

                if (splitter2.Top > ycenter)
                {
                    splitter2.SplitPosition = (this.panelRight.Height / 2);
                }
            }
        }

		/// <summary>
		/// WM_COPYDATA carries a text message from another process: cbData bytes are copied from
		/// lpData and decoded with the system default code page. An EditReport message naming an
		/// existing file opens it without a dialog. Neither WM_COPYDATA branch passes the message
		/// to base.WndProc.
		/// </summary>
		protected override void WndProc(ref Message m)
		{			
			switch (m.Msg)
			{
				case WindowsMessage.WM_COPYDATA:
					if( m.LParam !=  System.IntPtr.Zero )
					{
                        WindowsMessage.COPYDATASTRUCT cds = (WindowsMessage.COPYDATASTRUCT)m.GetLParam( typeof(WindowsMessage.COPYDATASTRUCT) );
                        byte[] inByteArray = new byte[cds.cbData];
                        IntPtr ptr = cds.lpData;
                        System.Runtime.InteropServices.Marshal.Copy(ptr, inByteArray, 0, cds.cbData);
                        string msg = System.Text.Encoding.Default.GetString(inByteArray);
                        KeyValueTextMessage message = new KeyValueTextMessage();
                        message.Message = msg;

						if( (message.CommandType == BIExcelTools.Commands.CommandType.EditReport) &&
                            (message.UserQueryFile.Length > 0) && (File.Exists(message.UserQueryFile)) )
						{
							OpenReportCommand openReportCommand = new OpenReportCommand( this );
							openReportCommand.DisplayOpenFileDialog = false;
							openReportCommand.FileToOpen = message.UserQueryFile;

							openReportCommand.Execute();
							openReportCommand = null;
						}
                        return;
					}
					break;
				default:
					base.WndProc (ref m);
					break;
			}
		}

        #region Menu Events

        /// <summary>
        /// The clicked button's index is cast to ToolbarIndex, and separator indexes match no case.
        /// Clicking the export button itself runs the Excel export directly, while its arrow shows
        /// the drop-down. New Report resets the report but does not reload sources.
        /// </summary>
        private void tbMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			ToolbarIndex index = (ToolbarIndex)tbMain.Buttons.IndexOf(e.Button);
			
			switch (index)
			{
				case ToolbarIndex.NewDataSource:
				{
					CreateDataSourceCommand myOpenDataSource = new CreateDataSourceCommand(this);
					myOpenDataSource.Execute();
					myOpenDataSource = null;
				}
					break;
				case ToolbarIndex.EditDataSource:
				{
					EditDataSourceCommand myEditDataSource = new EditDataSourceCommand(this);
					myEditDataSource.Execute();
					myEditDataSource = null;
				}
					break;

				case ToolbarIndex.DeleteDataSource:
				{
					DeleteDataSourceCommand myDeleteDataSource = new DeleteDataSourceCommand(this);
					myDeleteDataSource.Execute();
					myDeleteDataSource = null;
				}
					break;

				case ToolbarIndex.NewReport:
					bool bReportReset = true;
					this.Reset(ref bReportReset);
					break;

				case ToolbarIndex.OpenReport:
				{
					OpenReportCommand myOpenReport = new OpenReportCommand(this);
					myOpenReport.Execute();
					myOpenReport = null;
				}
					break;

				case ToolbarIndex.SaveReport:
				{
					SaveReportCommand mySaveReport = new SaveReportCommand(this);
					mySaveReport.Execute();
					mySaveReport = null;
				}
					break;
				
				case ToolbarIndex.PreviewReport:
				{
					PreviewCommand myPreview = new PreviewCommand(this);
					myPreview.Execute();
					myPreview = null;
				}
					break;

				case ToolbarIndex.ViewSql:
				{
					ViewSqlCommand myViewSql = new ViewSqlCommand(this);
					myViewSql.Execute();
					myViewSql = null;
				}
					break;

				case ToolbarIndex.RefreshSchema:
				{
					RefreshSchemaCommand myViewSql = new RefreshSchemaCommand(this);
					myViewSql.Execute();
					myViewSql = null;
				}
					break;

				case ToolbarIndex.ExportReport:
				{
					CursorState(Cursors.WaitCursor);
					CreateReportCommand myCreateReport = new CreateReportCommand(this);
					myCreateReport.Execute();
					myCreateReport = null;
					CursorState(Cursors.Default);
				}
                    break;
                case ToolbarIndex.ReadyReports:
                {
                    ActivateReadyReports readyReports = new ActivateReadyReports(this);
                    readyReports.Execute();
                    readyReports = null;
                }
                    break;
            }
		}

		/// <summary>
		/// Preview rows are query results and cannot be deleted.
		/// </summary>
		private void utbPreview_BeforeRowsDeleting(object sender, Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventArgs e)
		{
			e.Cancel = true; 
			MessageBox.Show("Delete of data rows in Preview list box not allowed.", "Preview Error");
		}

        /// <summary>
        /// On a right-click, every preview menu item, including the limit choices, is enabled only
        /// when the selection grid has rows.
        /// </summary>
        private void PreviewGrid_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                foreach (MenuItem menuItem in _previewContextMenu.MenuItems)
                {
                    if (ReportDataSet.SelectionDataTable.Rows.Count > 0)
                    {
                        menuItem.Enabled = true;
                    }
                    else
                    {
                        menuItem.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// A left-click on a data-source node that is already checked while the schema tree is
        /// empty unchecks and re-checks it, which fires AfterCheck again and retries the schema
        /// load. A right-click enables edit and delete (items 1 and 2) only when a source is
        /// checked.
        /// </summary>
        private void DataSourcesTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            System.Drawing.Point point = DataSourcesTreeView.PointToClient(Cursor.Position);
			UltraTreeNode treeNode = DataSourcesTreeView.GetNodeFromPoint(point);

            if (e.Button == MouseButtons.Left)
            {
                if (treeNode != null && treeNode.Level > 0 && treeNode.CheckedState == CheckState.Checked && _tablesAndViewsTreeView.Nodes.Count == 0)
                {
                    treeNode.CheckedState = CheckState.Unchecked;
                    treeNode.CheckedState = CheckState.Checked;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                if (_dataSourceNode != null )
                {
                    _dataSourcesContextMenu.MenuItems[1].Enabled = true;
                    _dataSourcesContextMenu.MenuItems[2].Enabled = true;
                }
                else
                {
                    _dataSourcesContextMenu.MenuItems[1].Enabled = false;
                    _dataSourcesContextMenu.MenuItems[2].Enabled = false;
                }
            }
        }

		/// <summary>
		/// Top-level nodes are providers, not sources, so they cannot become the active node.
		/// </summary>
		private void _dataSourcesTreeView_BeforeActivate(object sender, CancelableNodeEventArgs e)
		{
            if (e.TreeNode.Level == 0)
            {
                e.Cancel = true;
            }
        }

		/// <summary>
		/// Selecting an unchecked source node checks it, which runs BeforeCheck and AfterCheck.
		/// Connection and schema errors thrown during that check are shown to the user and written
		/// to the status bar.
		/// </summary>
		private void _dataSourcesTreeView_AfterSelect(object sender, SelectEventArgs e)
		{
			if ( ( e.NewSelections.Count > 0 ) && ( e.NewSelections[0] != null ) && ( e.NewSelections[0].Level > 0 ) && ( e.NewSelections[0].CheckedState != CheckState.Checked ) )
			{				
				try
				{
					e.NewSelections[0].CheckedState = CheckState.Checked;
				}
				catch(ServerException ex)
				{
					StatusBar.Panels["Status"].Text = "Error Connecting to '" + e.NewSelections[0].Text + "'";
					MessageBox.Show(ex.Message, "Database Connection Error",MessageBoxButtons.OK , MessageBoxIcon.Error);
				}
				catch(SchemaErrorException schemaEx)
				{
					StatusBar.Panels["Status"].Text = "Error retrieving Schema for '" + e.NewSelections[0].Text + "'";
					MessageBox.Show(schemaEx.Message, "Database Error",MessageBoxButtons.OK , MessageBoxIcon.Error);
				}
			}
		}

        /// <summary>
        /// Only for a source node (level 1) about to become checked: if the report is dirty, the
        /// user may save first, and an ApplicationException cancels the switch.
        /// </summary>
        private void DataSourcesTreeView_BeforeCheck(object sender, Infragistics.Win.UltraWinTree.BeforeCheckEventArgs e)
        {
            if (e.TreeNode.CheckedState == CheckState.Unchecked && e.TreeNode.Level == 1)
            {
                //Call the Dirty Saving Routine...
                if (this.Dirty)
                {
                    try
                    {
                        SaveReportCommand.SaveBeforeAction(this);
                    }
                    catch (ApplicationException)
                    {
                        e.Cancel = true;
                    }
                }
            }

        }
		/// <summary>
		/// Reacts only to checks; the unchecks made inside this handler return at once. Every other
		/// source node is unchecked, so only one source stays checked across all providers. The
		/// schema is fetched only when the node's Database is null, so a node checked again reuses
		/// what it cached earlier.
		/// </summary>
		private void _dataSourcesTreeView_AfterCheck(object sender, NodeEventArgs e)
		{	
			if ( e.TreeNode.CheckedState == CheckState.Checked )
			{
				try
				{
					StatusBar.Panels["Status"].Text = "Retrieving '" + e.TreeNode.Text + "' Schema...";
					CursorState(Cursors.WaitCursor);

					foreach ( UltraTreeNode providerNode in DataSourcesTreeView.Nodes )
					{
						foreach ( UltraTreeNode dsNode in providerNode.Nodes )
						{
							if ( dsNode != e.TreeNode )
							{
								dsNode.CheckedState = CheckState.Unchecked;
							}
						}
					}

					_dataSourceNode = (DataSourceNode)e.TreeNode.Tag;
					
					SchemaTreeView.ClearTreeView();
					ClearGrids();

					if( _dataSourceNode.NodeDataSourceInfo.Database == null )
					{
						CursorState(Cursors.WaitCursor);

						//  Get connection timeout value from user preferences
						_dataSourceNode.NodeDataSourceInfo.TimeOut = this.UserPreferences.ConnectionTimeOut;

						// The schema reader gets the status bar and preferences, and
						// GetTablesAndViews stores its result on the node.
						_dataSourceNode.NodeSchema = new Schema(_dataSourceNode.NodeDataSourceInfo, StatusBar, UserPreferences);
						_dataSourceNode.NodeDataSourceInfo.Database = _dataSourceNode.NodeSchema.GetTablesAndViews();
					}

					ClearGrids();
					SchemaTreeView.PopulateTreeView(_dataSourceNode.NodeDataSourceInfo, _dataSourceNode.NodeSchema);
					_dataSource = e.TreeNode.Text;
					StatusBar.Panels["Status"].Text = EnumUtility.GetDescription(_dataSourceNode.NodeDataSourceInfo.Provider) + " - '" + e.TreeNode.Text + "'";
				}
				catch (ServerException ex)
				{
					MessageBox.Show(ex.Message, "Database Connection Error",MessageBoxButtons.OK , MessageBoxIcon.Error);
					StatusBar.Panels["Status"].Text = "Failed to connect to '" + e.TreeNode.Text + "'.";
				}
				finally
                {
					// Runs even after a failed connection, so buttons still reflect the current
					// node. If the checked node is not the active one, it becomes active.
					EnableButtons();

					if ( DataSourcesTreeView.ActiveNode == null || e.TreeNode.FullPath != DataSourcesTreeView.ActiveNode.FullPath )
					{
						if ( DataSourcesTreeView.SelectedNodes.Count > 0 )
						{
							DataSourcesTreeView.SelectedNodes.Clear();
						}

						DataSourcesTreeView.ActiveNode = e.TreeNode;
						DataSourcesTreeView.PerformAction(UltraTreeAction.ClickCheckBoxInvokeAction, false, false);
					}

					CursorState(Cursors.Default);
				}
			}
		}

		/// <summary>
		/// Same preview command as the toolbar and menu, shown with a wait cursor.
		/// </summary>
		private void cmdPreviewReport_Click(object sender, System.EventArgs e)
		{
			CursorState(Cursors.WaitCursor);
			PreviewCommand myPreview = new PreviewCommand(this);
			myPreview.Execute();
			myPreview = null;
			CursorState(Cursors.Default);
		}

		/// <summary>
		/// Opens the row-limit menu beside the button; the choice is handled by previewLimitClick.
		/// </summary>
		private void cmdPreviewTop25_Click(object sender, System.EventArgs e)
		{
			_previewLimitContextMenu.Show(cmdPreviewTop25, cmdPreviewTop25.Location);
		}

        #endregion

        #endregion

        #region Class Properties
   
        public UltraTree DataSourcesTreeView
        {
            get { return _dataSourcesTreeView; }
        }

        public SchemaUltraTreeView SchemaTreeView
        {
            get { return _schemaTreeView; }
        }

        /// <summary>
        /// The getter returns null when no source is checked, but the setter needs a checked
        /// source.
        /// </summary>
        public DataSourceInfo DataSourceInfo
        {
            set { _dataSourceNode.NodeDataSourceInfo = value; }

            get
            {
                DataSourceInfo _dataSourceInfo = null;
                if (_dataSourceNode != null)
                {
                    _dataSourceInfo = _dataSourceNode.NodeDataSourceInfo;
                }
                return _dataSourceInfo;
            }
        }

		/// <summary>
		/// Schema cached on the checked source node, or null when none is checked.
		/// </summary>
		public SchemaBuilder.Schema Schema
		{
			get
			{
				SchemaBuilder.Schema schema = null;
				if (_dataSourceNode != null)
				{
					schema = _dataSourceNode.NodeSchema;
				}
				return schema;
			}
		}

		public string DataSource
		{
			get { return _dataSource ; }
		}
		
		public UltraStatusBar StatusBar
		{
			get { return statusBarStatus ; }
		}
		
		/// <summary>
		/// Unsaved-change state comes straight from ReportDataSet.
		/// </summary>
		public bool Dirty
		{
			get { return ReportDataSet.Dirty; }
		}

		public JalviVio.BEL.UserPreferences UserPreferences
		{
			get { return _userPreferences; }
		}

		public System.Windows.Forms.ImageList  ImageList
		{
			get { return imgList; }
		}

		public System.Windows.Forms.ImageList  DataGridIconsImageList
		{
			get { return imageListDataGridIcons; }
		}

        public ReportDataSet ReportDataSet
        {
            get { return _reportDataSet; }
        }

        public UltraGrid SelectionGrid
        {
            get { return _selectionGrid; }
        }
		
		public UltraGrid CriteriaGrid
        {
            get { return _criteriaGrid; }
        }

        public UltraGrid RelationshipGrid
        {
            get { return _relationshipGrid; }
        }

        public UltraGrid PreviewGrid
        {
            get { return _previewGrid; }
            set { _previewGrid = value; }
        }

        /// <summary>
        /// Setting a path shows its last backslash-separated part in the title. For example,
        /// "C:\q\sales.dsf" gives "&lt;title&gt; - sales.dsf", and an empty string restores the
        /// bare title. Expects a non-null string.
        /// </summary>
        public string QueryFileName
        {
            get { return _queryFileName; }
            set 
            { 
                _queryFileName = value;
                if (_queryFileName.Length == 0)
                {
                    this.Text = ConfigurationManager.Instance.ApplicationTitle;
                }
                else
                {
                    string[] parsedQueryFileName = _queryFileName.Split('\\');
                    this.Text = ConfigurationManager.Instance.ApplicationTitle + " - " + parsedQueryFileName[parsedQueryFileName.Length - 1];
                }
            }
        }
         
        public string TempQueryFile
        {
            get { return _tempFileName; }
            set { _tempFileName = value; }
        }

        /// <summary>
        /// Setting this bypasses the tree, so it does not check any node or refresh buttons.
        /// </summary>
        public DataSourceNode DataSourceNode
        {
            get { return _dataSourceNode; }
            set { _dataSourceNode = value; }
        }

		/// <summary>
		/// Reads and writes the read-only XML tab's text. ClearGrids empties it.
		/// </summary>
		public String XmlPreviewText
		{
			get { return txtXML.Text; }
			set { txtXML.Text = value; }
		}

        public ContextMenu SchemaTreeViewContextMenu
        {
            get { return _schemaTreeViewContextMenu; }
        }

        /// <summary>
        /// Shared instance, closed by UI_Activated on first activation.
        /// </summary>
        public static JalviVio.BEL.Forms.SplashScreen SplashScreen
        {
            get { return _splashScreen; }
        }

		#endregion
    }
}
