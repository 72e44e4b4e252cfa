/*
 * Runs a three-step wizard that prepares a worksheet in the active Excel workbook for a report.
 * Each Next click validates only the tab being left. Finish works out the target sheet name and
 * validates every tab. It then either appends a new sheet after the last one or clears a chosen
 * existing sheet after the user confirms. Finally it writes the report name and date into A1 and
 * A2, applies gridline and print settings, renames the sheet and leaves A4 selected. The
 * Application property must be set before the form loads, and every Excel object obtained is
 * passed to _comReferenceHelper, whose ReleaseAll runs after each batch of Excel work and again on
 * closing.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinSchedule;
using JalviVio.BEL;
using Microsoft.Office.Interop.Excel;


namespace JalviVio.BIExcelTools.Forms
{
    /// <summary>
    /// This form creates a report worksheet.
    /// </summary>
    public class frmReportWizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Sentinel text kept as entry 0 of the destination list. Because it occupies position 0,
        /// list position k lines up with Excel's 1-based sheet index k, which both validation and
        /// Finish rely on.
        /// </summary>
        private const string NEW_WORKSHEET            = "<New Worksheet>";
        /// <summary>
        /// Row where the selection is left after Finish and which is repeated at the top of printed
        /// pages; 4 yields the title-row reference "$4:$4".
        /// </summary>
        private const int    DATA_DROP_ROW            = 4;
        /// <summary>
        /// Report names are cut to one less than this, so a 40-character report name becomes a
        /// 29-character sheet name before any numeric suffix is added.
        /// </summary>
        private const int    MAX_WORKSHEET_NAME_LENGTH = 30;

        #region Controls

        #region Variables

        private UltraTabControl utcWizard;
        private UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private System.Windows.Forms.Button bFinish;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.Button bNext;
        private System.Windows.Forms.Button bBack;
        private UltraTabPageControl ultraTabPageControl1;
        private UltraTabPageControl ultraTabPageControl2;
        private UltraTabPageControl ultraTabPageControl3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtReportName;
        private System.Windows.Forms.Label label10;
        private Infragistics.Win.UltraWinSchedule.UltraCalendarCombo uccReportDate;
        private System.Windows.Forms.CheckBox chkShowGridLines;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox chkRepeatHeaders;
        private System.Windows.Forms.GroupBox groupBox4;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox2;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
        private System.Windows.Forms.RadioButton rbLandscape;
        private System.Windows.Forms.RadioButton rbPortrait;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox lbDestinationWorksheet;
        private System.Windows.Forms.ToolTip toolTip;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Must be assigned before the form loads, since the Load handler reads ActiveWorkbook from
        /// it without a null check.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application _application = null;
        /// <summary>
        /// Collects every Excel object touched by this form so that ReleaseAll can be called once
        /// per batch of work, in finally blocks and on closing.
        /// </summary>
        private ComReferenceHelper _comReferenceHelper = new ComReferenceHelper();
        /// <summary>
        /// Target sheet name. It is set by PopulateWorksheetNameFromReportName on Finish and read
        /// by validation and by the final rename.
        /// </summary>
        private string _worksheetName = string.Empty;

        #endregion

        #endregion

        /// <summary>
        /// Button, Load and Closing handlers are attached here in code rather than in
        /// InitializeComponent.
        /// </summary>
        public frmReportWizard()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            //Controls Assognments
            this.bBack.Click += new EventHandler(bBack_Click);
            this.bNext.Click += new EventHandler(bNext_Click);
            this.bCancel.Click += new EventHandler(bCancel_Click);
            this.bFinish.Click += new EventHandler(bFinish_Click);
            this.Load += new EventHandler(frmReportWizard_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmReportWizard_Closing);
        }

        #region Properties

        /// <summary>
        /// The caller supplies the running Excel instance through this property; every workbook and
        /// sheet lookup in the form goes through it.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Application Application
        {
            get { return _application; }
            set { _application = value; }
        }

        /// <summary>
        /// Exposes the same helper instance the form uses, so the caller can see the references the
        /// form registered.
        /// </summary>
        public ComReferenceHelper ComReferenceHelper
        {
            get { return _comReferenceHelper; }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here; Excel references are handled through the
            // helper in the Closing handler.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds three tab pages keyed "ReportOptions", "PrintOptions" and "Destination". The four
        /// navigation buttons live on the shared-controls page, so they appear on every tab. Enter
        /// maps to Finish and Esc maps to Cancel, so Esc also brings up the export prompt.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmReportWizard));
            Infragistics.Win.UltraWinSchedule.CalendarCombo.DateButton dateButton1 = new Infragistics.Win.UltraWinSchedule.CalendarCombo.DateButton();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
            this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkShowGridLines = new System.Windows.Forms.CheckBox();
            this.uccReportDate = new Infragistics.Win.UltraWinSchedule.UltraCalendarCombo();
            this.label10 = new System.Windows.Forms.Label();
            this.txtReportName = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.bFinish = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.bNext = new System.Windows.Forms.Button();
            this.bBack = new System.Windows.Forms.Button();
            this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.ultraPictureBox2 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.rbLandscape = new System.Windows.Forms.RadioButton();
            this.rbPortrait = new System.Windows.Forms.RadioButton();
            this.chkRepeatHeaders = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ultraTabPageControl3 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lbDestinationWorksheet = new System.Windows.Forms.ListBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.utcWizard = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
            this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.ultraTabPageControl1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uccReportDate)).BeginInit();
            this.ultraTabPageControl2.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.ultraTabPageControl3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.utcWizard)).BeginInit();
            this.utcWizard.SuspendLayout();
            this.ultraTabSharedControlsPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraTabPageControl1
            // 
            this.ultraTabPageControl1.Controls.Add(this.groupBox1);
            this.ultraTabPageControl1.Controls.Add(this.bFinish);
            this.ultraTabPageControl1.Controls.Add(this.bCancel);
            this.ultraTabPageControl1.Controls.Add(this.bNext);
            this.ultraTabPageControl1.Controls.Add(this.bBack);
            this.ultraTabPageControl1.Location = new System.Drawing.Point(0, 0);
            this.ultraTabPageControl1.Name = "ultraTabPageControl1";
            this.ultraTabPageControl1.Size = new System.Drawing.Size(559, 424);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkShowGridLines);
            this.groupBox1.Controls.Add(this.uccReportDate);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.txtReportName);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(19, 18);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(519, 342);
            this.groupBox1.TabIndex = 100;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Report Options";
            // 
            // chkShowGridLines
            // 
            this.chkShowGridLines.Checked = true;
            this.chkShowGridLines.CheckState = System.Windows.Forms.CheckState.Checked;
            this.helpProvider1.SetHelpString(this.chkShowGridLines, "Select this checkbox if you wish grid lines to appear on the worksheet.");
            this.chkShowGridLines.Location = new System.Drawing.Point(19, 212);
            this.chkShowGridLines.Name = "chkShowGridLines";
            this.helpProvider1.SetShowHelp(this.chkShowGridLines, true);
            this.chkShowGridLines.Size = new System.Drawing.Size(231, 28);
            this.chkShowGridLines.TabIndex = 3;
            this.chkShowGridLines.Text = "Show grid lines on worksheet.";
            // 
            // uccReportDate
            // 
            dateButton1.Caption = "Today";
            this.uccReportDate.DateButtons.Add(dateButton1);
            this.helpProvider1.SetHelpString(this.uccReportDate, "Select the date you would like to use for this report.");
            this.uccReportDate.Location = new System.Drawing.Point(173, 175);
            this.uccReportDate.Name = "uccReportDate";
            this.uccReportDate.NonAutoSizeHeight = 8;
            this.helpProvider1.SetShowHelp(this.uccReportDate, true);
            this.uccReportDate.Size = new System.Drawing.Size(288, 25);
            this.uccReportDate.TabIndex = 2;
            // 
            // label10
            // 
            this.helpProvider1.SetHelpString(this.label10, "Select the date you would like to use for this report.");
            this.label10.Location = new System.Drawing.Point(19, 178);
            this.label10.Name = "label10";
            this.helpProvider1.SetShowHelp(this.label10, true);
            this.label10.Size = new System.Drawing.Size(135, 18);
            this.label10.TabIndex = 27;
            this.label10.Text = "Report Date";
            // 
            // txtReportName
            // 
            this.helpProvider1.SetHelpString(this.txtReportName, "Enter the name of your Report in this text box.");
            this.txtReportName.Location = new System.Drawing.Point(173, 138);
            this.txtReportName.MaxLength = 256;
            this.txtReportName.Name = "txtReportName";
            this.helpProvider1.SetShowHelp(this.txtReportName, true);
            this.txtReportName.Size = new System.Drawing.Size(288, 22);
            this.txtReportName.TabIndex = 0;
            this.txtReportName.Text = "";
            // 
            // label9
            // 
            this.helpProvider1.SetHelpString(this.label9, "Enter the name of your Report in this text box.");
            this.label9.Location = new System.Drawing.Point(19, 141);
            this.label9.Name = "label9";
            this.helpProvider1.SetShowHelp(this.label9, true);
            this.label9.Size = new System.Drawing.Size(135, 18);
            this.label9.TabIndex = 26;
            this.label9.Text = "Report Name";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(10, 111);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(336, 18);
            this.label7.TabIndex = 24;
            this.label7.Text = "Please enter your Report configuration options:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(10, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(494, 64);
            this.label1.TabIndex = 0;
            this.label1.Text = "The Report Wizard will help you create a specialized Excel worksheet.  The works" +
                "heet will contain the data from the results of a SolmeTra query and special for" +
                "matting options that you choose.  On this panel, select what you want the report" +
                " to look like.";
            // 
            // bFinish
            // 
            this.bFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bFinish.Location = new System.Drawing.Point(451, 378);
            this.bFinish.Name = "bFinish";
            this.bFinish.Size = new System.Drawing.Size(96, 32);
            this.bFinish.TabIndex = 13;
            this.bFinish.Text = "&Finish";
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.Location = new System.Drawing.Point(134, 378);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(96, 32);
            this.bCancel.TabIndex = 10;
            this.bCancel.Text = "&Cancel";
            // 
            // bNext
            // 
            this.bNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bNext.Location = new System.Drawing.Point(345, 378);
            this.bNext.Name = "bNext";
            this.bNext.Size = new System.Drawing.Size(96, 32);
            this.bNext.TabIndex = 12;
            this.bNext.Text = "&Next >";
            // 
            // bBack
            // 
            this.bBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bBack.Location = new System.Drawing.Point(240, 378);
            this.bBack.Name = "bBack";
            this.bBack.Size = new System.Drawing.Size(96, 32);
            this.bBack.TabIndex = 11;
            this.bBack.Text = "< &Back";
            // 
            // ultraTabPageControl2
            // 
            this.ultraTabPageControl2.Controls.Add(this.groupBox2);
            this.ultraTabPageControl2.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl2.Name = "ultraTabPageControl2";
            this.ultraTabPageControl2.Size = new System.Drawing.Size(559, 424);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.groupBox4);
            this.groupBox2.Controls.Add(this.chkRepeatHeaders);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Location = new System.Drawing.Point(19, 18);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(519, 342);
            this.groupBox2.TabIndex = 200;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Report Print Options";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.ultraPictureBox2);
            this.groupBox4.Controls.Add(this.ultraPictureBox1);
            this.groupBox4.Controls.Add(this.rbLandscape);
            this.groupBox4.Controls.Add(this.rbPortrait);
            this.groupBox4.Location = new System.Drawing.Point(19, 138);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(442, 84);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Print Orientation";
            // 
            // ultraPictureBox2
            // 
            this.ultraPictureBox2.BorderShadowColor = System.Drawing.Color.Empty;
            this.ultraPictureBox2.Image = ((object)(resources.GetObject("ultraPictureBox2.Image")));
            this.ultraPictureBox2.ImageTransparentColor = System.Drawing.Color.Red;
            this.ultraPictureBox2.Location = new System.Drawing.Point(240, 28);
            this.ultraPictureBox2.Name = "ultraPictureBox2";
            this.ultraPictureBox2.Size = new System.Drawing.Size(38, 37);
            this.ultraPictureBox2.TabIndex = 38;
            // 
            // ultraPictureBox1
            // 
            this.ultraPictureBox1.BorderShadowColor = System.Drawing.Color.Empty;
            this.ultraPictureBox1.Image = ((object)(resources.GetObject("ultraPictureBox1.Image")));
            this.ultraPictureBox1.ImageTransparentColor = System.Drawing.Color.Red;
            this.ultraPictureBox1.Location = new System.Drawing.Point(48, 28);
            this.ultraPictureBox1.Name = "ultraPictureBox1";
            this.ultraPictureBox1.Size = new System.Drawing.Size(38, 37);
            this.ultraPictureBox1.TabIndex = 37;
            // 
            // rbLandscape
            // 
            this.helpProvider1.SetHelpString(this.rbLandscape, "Select this radio button to specify Landscape orientation.");
            this.rbLandscape.Location = new System.Drawing.Point(298, 37);
            this.rbLandscape.Name = "rbLandscape";
            this.helpProvider1.SetShowHelp(this.rbLandscape, true);
            this.rbLandscape.Size = new System.Drawing.Size(96, 28);
            this.rbLandscape.TabIndex = 99;
            this.rbLandscape.Text = "Landscape";
            // 
            // rbPortrait
            // 
            this.rbPortrait.Checked = true;
            this.helpProvider1.SetHelpString(this.rbPortrait, "Select this radio button to specify Portrait orientation.");
            this.rbPortrait.Location = new System.Drawing.Point(106, 37);
            this.rbPortrait.Name = "rbPortrait";
            this.helpProvider1.SetShowHelp(this.rbPortrait, true);
            this.rbPortrait.Size = new System.Drawing.Size(76, 28);
            this.rbPortrait.TabIndex = 0;
            this.rbPortrait.TabStop = true;
            this.rbPortrait.Text = "Portrait";
            // 
            // chkRepeatHeaders
            // 
            this.chkRepeatHeaders.Checked = true;
            this.chkRepeatHeaders.CheckState = System.Windows.Forms.CheckState.Checked;
            this.helpProvider1.SetHelpString(this.chkRepeatHeaders, "Select this checkbox to have Column headers printed at the head of each page.");
            this.chkRepeatHeaders.Location = new System.Drawing.Point(19, 231);
            this.chkRepeatHeaders.Name = "chkRepeatHeaders";
            this.helpProvider1.SetShowHelp(this.chkRepeatHeaders, true);
            this.chkRepeatHeaders.Size = new System.Drawing.Size(336, 27);
            this.chkRepeatHeaders.TabIndex = 1;
            this.chkRepeatHeaders.Text = "Print Column Headers on each printed report page.";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(10, 111);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(336, 18);
            this.label11.TabIndex = 29;
            this.label11.Text = "Please enter your Report Print configuration options:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(10, 28);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(494, 64);
            this.label3.TabIndex = 28;
            this.label3.Text = "On this panel you can customize how the Report will print.";
            // 
            // ultraTabPageControl3
            // 
            this.ultraTabPageControl3.Controls.Add(this.groupBox3);
            this.ultraTabPageControl3.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabPageControl3.Name = "ultraTabPageControl3";
            this.ultraTabPageControl3.Size = new System.Drawing.Size(559, 424);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.lbDestinationWorksheet);
            this.groupBox3.Controls.Add(this.label2);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Location = new System.Drawing.Point(19, 18);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(519, 342);
            this.groupBox3.TabIndex = 300;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Report Destination Worksheet";
            // 
            // lbDestinationWorksheet
            // 
            this.helpProvider1.SetHelpString(this.lbDestinationWorksheet, "Select the destination worksheet from this list box.  If you wish to place the r" +
                    "eport on a new worksheet select <New Worksheet>.");
            this.lbDestinationWorksheet.ItemHeight = 16;
            this.lbDestinationWorksheet.Location = new System.Drawing.Point(19, 138);
            this.lbDestinationWorksheet.Name = "lbDestinationWorksheet";
            this.helpProvider1.SetShowHelp(this.lbDestinationWorksheet, true);
            this.lbDestinationWorksheet.Size = new System.Drawing.Size(288, 164);
            this.lbDestinationWorksheet.TabIndex = 1;
            // 
            // label2
            // 
            this.helpProvider1.SetHelpString(this.label2, "Select the destination worksheet from this list box.  If you wish to place the r" +
                    "eport on a new worksheet select <New Worksheet>.");
            this.label2.Location = new System.Drawing.Point(10, 111);
            this.label2.Name = "label2";
            this.helpProvider1.SetShowHelp(this.label2, true);
            this.label2.Size = new System.Drawing.Size(307, 18);
            this.label2.TabIndex = 30;
            this.label2.Text = "Select the destination worksheet for this report:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(10, 28);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(494, 46);
            this.label5.TabIndex = 22;
            this.label5.Text = "On this panel, you will select which worksheet will be used for this report.  You" +
                " must also provide a name for that worksheet.  If you choose an existing Workshe" +
                "et, the contents of that worksheet will be cleared.";
            // 
            // utcWizard
            // 
            this.utcWizard.Controls.Add(this.ultraTabSharedControlsPage1);
            this.utcWizard.Controls.Add(this.ultraTabPageControl1);
            this.utcWizard.Controls.Add(this.ultraTabPageControl2);
            this.utcWizard.Controls.Add(this.ultraTabPageControl3);
            this.utcWizard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.utcWizard.Location = new System.Drawing.Point(0, 0);
            this.utcWizard.Name = "utcWizard";
            this.utcWizard.SharedControls.AddRange(new System.Windows.Forms.Control[] {
                                                                                          this.bFinish,
                                                                                          this.bCancel,
                                                                                          this.bNext,
                                                                                          this.bBack});
            this.utcWizard.SharedControlsPage = this.ultraTabSharedControlsPage1;
            this.utcWizard.Size = new System.Drawing.Size(559, 424);
            this.utcWizard.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.VisualStudio7;
            this.utcWizard.TabIndex = 1000;
            ultraTab1.Key = "ReportOptions";
            ultraTab1.TabPage = this.ultraTabPageControl1;
            ultraTab1.Text = "ReportOptions";
            ultraTab2.Key = "PrintOptions";
            ultraTab2.TabPage = this.ultraTabPageControl2;
            ultraTab2.Text = "PrintOptions";
            ultraTab3.Key = "Destination";
            ultraTab3.TabPage = this.ultraTabPageControl3;
            ultraTab3.Text = "Destination";
            this.utcWizard.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
                                                                                                ultraTab1,
                                                                                                ultraTab2,
                                                                                                ultraTab3});
            this.utcWizard.TabStop = false;
            // 
            // ultraTabSharedControlsPage1
            // 
            this.ultraTabSharedControlsPage1.Controls.Add(this.bFinish);
            this.ultraTabSharedControlsPage1.Controls.Add(this.bCancel);
            this.ultraTabSharedControlsPage1.Controls.Add(this.bNext);
            this.ultraTabSharedControlsPage1.Controls.Add(this.bBack);
            this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
            this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(559, 424);
            // 
            // frmReportWizard
            // 
            this.AcceptButton = this.bFinish;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(559, 424);
            this.Controls.Add(this.utcWizard);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmReportWizard";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Report Wizard";
            this.ultraTabPageControl1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.uccReportDate)).EndInit();
            this.ultraTabPageControl2.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ultraTabPageControl3.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.utcWizard)).EndInit();
            this.utcWizard.ResumeLayout(false);
            this.ultraTabSharedControlsPage1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Shared modal error box used for every validation failure and for the print-setup
        /// warning.
        /// </summary>
        private void DisplayError(string message)
        {
            System.Windows.Forms.MessageBox.Show(message, "Report Wizard Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #region Validation

        /// <summary>
        /// Validates the first tab, and it runs first when Finish validates everything. An empty
        /// report name is therefore reported before any sheet-name check.
        /// </summary>
        private void ValidateOptions()
        {
            // Only an empty string fails; a name made of spaces passes.
            if (this.txtReportName.Text.Length == 0)
                throw new ReportWizardException("Please enter a Report Name.");
        }

        /// <summary>
        /// Checks the target name for Excel's forbidden characters and for clashes with existing
        /// sheets. Any problem surfaces as a ReportWizardException carrying the message to show.
        /// </summary>
        private void ValidateDestinationWorksheet()
        {
            if (_worksheetName.Length == 0)
            {
                // With no derived name, the sentinel entry has no usable name, so the user must
                // pick or name a sheet.
                if (lbDestinationWorksheet.Items[lbDestinationWorksheet.SelectedIndex].ToString() == NEW_WORKSHEET)
                    throw new ReportWizardException("Please enter a Worksheet Name.");

                // Falls back to the selected existing sheet's own name.
                _worksheetName = lbDestinationWorksheet.Items[lbDestinationWorksheet.SelectedIndex].ToString();
            }

            // These are the characters Excel rejects in sheet names; for example "Q1/Q2" fails
            // here.
            if (_worksheetName.IndexOfAny(new char[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0)
                throw new ReportWizardException("The Worksheet Name cannot contain any of these characters:  : \\ / ? * [ ]");

            try
            {
                // If no workbook is open, no clash is possible and the loop below is skipped.
                Microsoft.Office.Interop.Excel.Workbook workbook = _application.ActiveWorkbook;
                _comReferenceHelper.Add(workbook);

                if (workbook != null)
                {
                    Microsoft.Office.Interop.Excel.Sheets worksheets = workbook.Worksheets;
                    _comReferenceHelper.Add(worksheets);

                    foreach (Microsoft.Office.Interop.Excel.Worksheet worksheet in worksheets)
                    {
                        _comReferenceHelper.Add(worksheet);

                        if (string.Compare(_worksheetName, worksheet.Name, true, CultureInfo.InvariantCulture) == 0)
                        {
                            // A case-insensitive match is allowed only when it is the sheet the
                            // user selected. For example, with sheets Data and Summary, picking
                            // Summary gives list index 2, which equals Summary's Index 2, so it
                            // passes. Asking for a new sheet named "summary" fails.
                            if ((lbDestinationWorksheet.Items[lbDestinationWorksheet.SelectedIndex].ToString() == NEW_WORKSHEET) ||
                                (lbDestinationWorksheet.SelectedIndex != worksheet.Index))
                                throw new ReportWizardException("The Worksheet Name matches the name of an existing worksheet.  Please enter a unique name.");
                        }
                    }
                }
            }
            finally
            {
                // Runs whether or not a clash was thrown, so references gathered during the scan
                // are handed back before the exception reaches the caller.
                _comReferenceHelper.ReleaseAll();
            }
        }

        /// <summary>
        /// With validateAll false, only the active tab's checks run; the print tab has none. Finish
        /// passes true so that all tabs are checked regardless of which tab is showing.
        /// </summary>
        private void ValidateConfiguration(bool validateAll)
        {
            if (validateAll || utcWizard.ActiveTab.Key == "ReportOptions")
                ValidateOptions();

            if (validateAll || utcWizard.ActiveTab.Key == "Destination")
                ValidateDestinationWorksheet();
        }

        #endregion


        /// <summary>
        /// Refills the destination list from scratch with the sentinel followed by each worksheet
        /// name in workbook order. It ends with the sentinel selected, so a new sheet is the
        /// default.
        /// </summary>
        private void PopulateDestinationSheetListBox()
        {
            lbDestinationWorksheet.Items.Clear();
            // Added first so positions of real sheets match their 1-based Excel index.
            lbDestinationWorksheet.Items.Add(NEW_WORKSHEET);

            Microsoft.Office.Interop.Excel.Workbook workbook = _application.ActiveWorkbook;
            _comReferenceHelper.Add(workbook);
            // With no active workbook only the sentinel is listed.
            if (workbook != null)
            {
                try
                {
                    Microsoft.Office.Interop.Excel.Sheets worksheets = workbook.Worksheets;
                    _comReferenceHelper.Add(worksheets);

                    foreach (Microsoft.Office.Interop.Excel.Worksheet worksheet in worksheets)
                    {
                        lbDestinationWorksheet.Items.Add(worksheet.Name);
                        _comReferenceHelper.Add(worksheet);
                    }
                }
                finally
                {
                    _comReferenceHelper.ReleaseAll();
                }
            }

            // Selecting index 0 guarantees SelectedIndex is valid for the lookups in validation
            // and Finish.
            lbDestinationWorksheet.SelectedIndex = 0;
        }

        /// <summary>
        /// Sets _worksheetName before Finish validates. An existing sheet keeps its own name. For a
        /// new sheet, the name is the report name, shortened if needed, plus the first free numeric
        /// suffix starting at 2.
        /// </summary>
        private void PopulateWorksheetNameFromReportName()
        {
            Microsoft.Office.Interop.Excel.Sheets worksheets = null;
            Microsoft.Office.Interop.Excel.Workbook workbook = null;

            // For an existing sheet this is the final value; the branch below runs only for the
            // sentinel.
            _worksheetName = lbDestinationWorksheet.Items[lbDestinationWorksheet.SelectedIndex].ToString();

            if (_worksheetName == NEW_WORKSHEET)
            {
                // Cuts to MAX_WORKSHEET_NAME_LENGTH - 1 characters, so anything over 29 characters
                // is truncated.
                if (this.txtReportName.Text.Length > (MAX_WORKSHEET_NAME_LENGTH -1))
                    _worksheetName = this.txtReportName.Text.Substring(0, (MAX_WORKSHEET_NAME_LENGTH -1));
                else
                    _worksheetName = this.txtReportName.Text;

                // Without an active workbook there is nothing to collide with, and the shortened
                // report name is used as it stands.
                workbook = _application.ActiveWorkbook;
                _comReferenceHelper.Add(workbook);

                if (workbook != null)
                {
                    bool blnSearch = true;
                    // The suffix starts at 2, so the first duplicate of "Sales" becomes "Sales2"
                    // rather than "Sales1".
                    int intIterator = 2;
                    string formattedSheetName = _worksheetName;

                    worksheets = workbook.Worksheets;
                    _comReferenceHelper.Add(worksheets);

                    // Rescans every sheet for each candidate. For example, with Sales and Sales2
                    // present, "Sales" and then "Sales2" are found, and the loop stops at
                    // "Sales3".
                    while (blnSearch)
                    {
                        bool blnFoundExistingSheet = false;

                        foreach (Microsoft.Office.Interop.Excel.Worksheet worksheet in worksheets)
                        {
                            _comReferenceHelper.Add(worksheet);

                            if (formattedSheetName == worksheet.Name)
                            {
                                blnFoundExistingSheet = true;
                                break;
                            }
                        }

                        if (blnFoundExistingSheet)
                        {
                            // The suffix is always appended to the shortened base name, not to the
                            // previous candidate, giving Sales2, Sales3 and so on rather than
                            // Sales23.
                            formattedSheetName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", _worksheetName, intIterator++);
                        }
                        else
                            blnSearch = false;
                    }

                    _worksheetName = formattedSheetName;
                }
            }
        }

        /// <summary>
        /// For example, on the second tab Index is 1 and Count is 3, giving "Step 2 of 3".
        /// </summary>
        private void SetWizardTitle()
        {
            this.Text = string.Format(CultureInfo.InvariantCulture, "Quick Report Wizard - Step {0} of {1}", 
                                      utcWizard.ActiveTab.Index + 1, utcWizard.Tabs.Count);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Moves left without validating, since going back loses nothing.
        /// </summary>
        private void bBack_Click(object sender, EventArgs e)
        {

            this.utcWizard.PerformAction(UltraTabControlAction.SelectNextTabLeft);
            SetWizardTitle();

            // On the first tab there is nowhere further back; on any other tab Next is re-enabled,
            // because leaving the last tab makes Next meaningful again.
            if (utcWizard.ActiveTab.Index == 0)
                bBack.Enabled = false;
            else
                bNext.Enabled = true;
        }

        /// <summary>
        /// Validates the current tab before moving right; a failed check leaves the wizard on the
        /// same tab and shows the message.
        /// </summary>
        private void bNext_Click(object sender, EventArgs e)
        {
            try 
            {
                // Must precede the tab change, because ValidateConfiguration decides what to check
                // from the active tab's key.
                ValidateConfiguration(false);

                this.utcWizard.PerformAction(UltraTabControlAction.SelectNextTabRight);
                SetWizardTitle();

                // Reaching the last tab swaps Next for Finish.
                if (utcWizard.ActiveTab.Index == (utcWizard.Tabs.Count - 1))
                {
                    bNext.Enabled = false;
                    bFinish.Enabled = true;
                }

                bBack.Enabled = true;
            }
            catch (ReportWizardException ex)
            {
                DisplayError(ex.Message);
            }
        }

        /// <summary>
        /// Cancel offers a choice instead of closing outright; either answer closes the form.
        /// </summary>
        private void bCancel_Click(object sender, EventArgs e)
        {
            string message = string.Format(CultureInfo.InvariantCulture, "You have chosen to abort the Report Wizard.{0}" + 
                                                                          "Would you still like to export the results of your query to the Active Cell?",
                                                                          Environment.NewLine);
            
            // The default button is the second one (No), so pressing Enter at the prompt yields a
            // plain cancel.
            DialogResult dr = Win32MessageBox.Show(message, 
                                                   "Report Wizard Confirmation", 
                                                   System.Windows.Forms.MessageBoxButtons.YesNo, 
                                                   System.Windows.Forms.MessageBoxIcon.Question, 
                                                   System.Windows.Forms.MessageBoxDefaultButton.Button2);

            // Yes closes with OK, the same result Finish gives, even though no worksheet was
            // prepared; the caller tells the two cases apart only by its own state.
            if (dr == DialogResult.Yes)
                base.DialogResult = DialogResult.OK;
            else
                base.DialogResult = DialogResult.Cancel;

            this.Close();
        }

        /// <summary>
        /// Builds the report sheet. Validation failures show a message and keep the form open.
        /// Declining the overwrite prompt raises ReportCreationException, which is caught silently
        /// so the form also stays open. The finally block always restores Excel's screen updating
        /// and user control and calls ReleaseAll.
        /// </summary>
        private void bFinish_Click(object sender, EventArgs e)
        {
            try
            {
                Microsoft.Office.Interop.Excel.Worksheet sheet       = null;
                Microsoft.Office.Interop.Excel.Range     currentCell = null;
                Microsoft.Office.Interop.Excel.Range     cells       = null;
                Microsoft.Office.Interop.Excel.Font      cellFont    = null;
                Microsoft.Office.Interop.Excel.PageSetup pageSetup   = null;

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // Must run before validation, because ValidateDestinationWorksheet checks the name
                // this produces.
                PopulateWorksheetNameFromReportName();                
                // Validates every tab, so a missing report name is caught even when Finish is
                // pressed on another tab.
                ValidateConfiguration(true);

                // Turned off for the batch of edits below and restored in finally, including when
                // validation or the overwrite prompt ends the method early.
                _application.ScreenUpdating = false;
                _application.UserControl    = false;


                Microsoft.Office.Interop.Excel.Workbook workbook = _application.ActiveWorkbook;
                _comReferenceHelper.Add(workbook);
                
                Microsoft.Office.Interop.Excel.Sheets worksheets = workbook.Worksheets;
                _comReferenceHelper.Add(worksheets);

                Microsoft.Office.Interop.Excel.Window window = _application.ActiveWindow;
                _comReferenceHelper.Add(window);

                //--------------------------------------------------------------------------------------
                //              Create Worksheet and Set Alignment Properties
                //--------------------------------------------------------------------------------------
                if (lbDestinationWorksheet.Items[lbDestinationWorksheet.SelectedIndex].ToString() == NEW_WORKSHEET)
                {
                    // The optional-argument value stands in for "no After sheet" when the workbook
                    // has no worksheets.
                    object lastWorksheet = ExcelFunctions.OptionalArgument;

                    if (worksheets.Count > 0)
                    {
                        // Excel collections are 1-based, so index Count is the last worksheet.
                        lastWorksheet = worksheets[worksheets.Count];
                        _comReferenceHelper.Add(lastWorksheet);
                    }

                    // Arguments are Before, After, Count and Type: one worksheet placed after the
                    // last sheet, and adding it makes it the active sheet.
                    sheet = (Microsoft.Office.Interop.Excel.Worksheet)worksheets.Add(ExcelFunctions.OptionalArgument, lastWorksheet, 1, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);
                    _comReferenceHelper.Add(sheet);
                }
                else
                {
                    // The list position is used directly as the 1-based sheet index, which works
                    // only because the sentinel occupies position 0.
                    sheet = (Microsoft.Office.Interop.Excel.Worksheet)worksheets[lbDestinationWorksheet.SelectedIndex];
                    _comReferenceHelper.Add(sheet);

                    string msg;

                    // The rename wording is chosen only when the target name differs from the
                    // selected sheet's current name.
                    if ((_worksheetName.Length != 0) && (_worksheetName != lbDestinationWorksheet.Items[lbDestinationWorksheet.SelectedIndex].ToString()))
                        msg = string.Format(CultureInfo.InvariantCulture, 
                                            "The contents of worksheet '{0}' will be cleared and the worksheet will be renamed to '{1}' prior to " +
                                            "the report being created.{2}Are you sure you wish to change this worksheet?", sheet.Name, _worksheetName, Environment.NewLine);
                    else 
                        msg = string.Format(CultureInfo.InvariantCulture, 
                                            "The contents of worksheet '{0}' will be cleared prior to the report being created.{1}Are you sure you wish to change this worksheet?",
                            sheet.Name, Environment.NewLine);

                    DialogResult dr = Win32MessageBox.Show(msg, 
                                                           "Report Wizard Confirmation", 
                                                           System.Windows.Forms.MessageBoxButtons.YesNo, 
                                                           System.Windows.Forms.MessageBoxIcon.Question, 
                                                           System.Windows.Forms.MessageBoxDefaultButton.Button2);

                    // Declining is signalled by ReportCreationException, which the outer catch
                    // swallows, so nothing is cleared and the form stays open.
                    if (dr == DialogResult.No)
                        throw new ReportCreationException("User aborted overwrite of worksheet");

                    // Activating matters because the window's DisplayGridlines setting below
                    // applies to whichever sheet is active in that window.
                    sheet.Activate();
                }
                
                cells = sheet.Cells;
                _comReferenceHelper.Add(cells);
                // Clears values and formatting on the whole sheet, which is why the existing-sheet
                // path asks for confirmation first.
                cells.Select();
                cells.Clear();


                pageSetup = sheet.PageSetup;
                _comReferenceHelper.Add(pageSetup);


                //----------------------------------------------------------
                //          Enter and Format Report Name
                //----------------------------------------------------------
                currentCell = (Microsoft.Office.Interop.Excel.Range)cells[1, 1];
                _comReferenceHelper.Add(currentCell);

                // The font is taken from cell A1 after it has been fetched from the sheet's cells.
                cellFont = currentCell.Font;
                _comReferenceHelper.Add(cellFont);

                currentCell.Select();
                // The report name goes into A1 and is formatted as an 18-point bold heading.
                currentCell.Value2 = this.txtReportName.Text;
                cellFont.Size = 18;
                cellFont.Bold = true;

                //----------------------------------------------------------
                //          Enter and Format Report Date
                //----------------------------------------------------------
                currentCell = (Microsoft.Office.Interop.Excel.Range)cells[2, 1];
                _comReferenceHelper.Add(currentCell);

                cellFont = currentCell.Font;
                _comReferenceHelper.Add(cellFont);

                currentCell.Select();
                // The date is written as the control's display text rather than a date value, then
                // italicised.
                currentCell.Value2 = this.uccReportDate.Text;
                cellFont.Italic = true;

                //----------------------------------------------------------
                //          Perform Global Report Formatting Actions
                //----------------------------------------------------------
                currentCell = sheet.Columns;
                _comReferenceHelper.Add(currentCell);

                // Runs after A1 and A2 are filled, so column A widens to fit the 18-point title.
                currentCell.AutoFit();
                // Applies to the active sheet, which is the new or just-activated report sheet.
                window.DisplayGridlines = this.chkShowGridLines.Checked;

                try
                {
                    if (this.rbPortrait.Checked)
                    {
                        // Portrait fits the report to one page wide; setting FitToPagesTall to
                        // false lets it run onto as many pages down as needed.
                        pageSetup.Orientation      = XlPageOrientation.xlPortrait;
                        pageSetup.FitToPagesWide   = 1;
                        pageSetup.FitToPagesTall   = false;
                    }
                    else
                    {
                        // Landscape is the reverse: one page tall, with any number of pages
                        // across.
                        pageSetup.Orientation      = XlPageOrientation.xlLandscape;
                        pageSetup.FitToPagesWide   = false;
                        pageSetup.FitToPagesTall   = 1;
                    }

                    // With repeat headers on, row DATA_DROP_ROW is printed on every page as
                    // "$4:$4"; otherwise the title-row setting is cleared.
                    if (chkRepeatHeaders.Checked)
                        pageSetup.PrintTitleRows = string.Format(CultureInfo.InvariantCulture, "${0}:${1}",DATA_DROP_ROW, DATA_DROP_ROW);
                    else
                        pageSetup.PrintTitleRows = "";

                    pageSetup.PrintTitleColumns = "";
                    pageSetup.PrintArea = "";
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    // Page setup can throw when no printer is available. The error is shown and
                    // the build continues, so the sheet still gets its name and selection.
                    DisplayError("Could not set print options, please confirm that you have a printer configured." + Environment.NewLine +
                                 "Report creation will continue, but print options will not be set.");
                }


                // Set Worksheet Name
                sheet.Name = _worksheetName;

                // Renaming happens only after formatting; the selection is then left on A4, the
                // first column of DATA_DROP_ROW.
                currentCell = (Microsoft.Office.Interop.Excel.Range)cells[DATA_DROP_ROW, 1];
                _comReferenceHelper.Add(currentCell);
                currentCell.Select();

                // OK is set only after every step succeeded; any earlier exception skips it and
                // leaves the form open.
                this.DialogResult = DialogResult.OK;
                this.Close();                
            }
            catch (ReportWizardException rwe)
            {
                DisplayError(rwe.Message);
            }
            catch (ReportCreationException)
            {
            }
            finally
            {
                // Runs on success, on validation errors and on a declined overwrite alike, so
                // Excel is never left with screen updating or user control switched off.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                _application.ScreenUpdating = true;
                _application.UserControl    = true;
                _comReferenceHelper.ReleaseAll();
            }
        }

        private void frmReportWizard_Load(object sender, EventArgs e)
        {
            // Starts input on the report name, the first value validation requires.
            this.ActiveControl = this.txtReportName;

            // Reads the active workbook through Application, so that property must already be set.
            PopulateDestinationSheetListBox();
            SetWizardTitle();
        }

        #endregion

        /// <summary>
        /// Closing by any route, whether Finish, Cancel or the window's close box, calls ReleaseAll
        /// once more for any references still registered.
        /// </summary>
        private void frmReportWizard_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _comReferenceHelper.ReleaseAll();
        }
    }
}
