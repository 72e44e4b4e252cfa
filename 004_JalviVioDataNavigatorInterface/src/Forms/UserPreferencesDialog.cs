/*
 * Shows an Options dialog that edits the owner form's UserPreferences object. On load the controls
 * are filled from that object; OK or Apply validates the two numeric boxes, copies every control
 * back into the same object and serializes it to a file. Validation failures travel as
 * OptionsException from ValidateOptions to the button handlers, which show them in a message box
 * instead of saving. Edits enable the Apply button, and a successful Apply disables it again. A
 * MaxNumberOfRows of 0 means the row limit is unchecked, both on load and on save.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;

using JalviVio.BEL;
using JalviVio.ReportEngine;
using JalviVio.ReportEngine.LegacyReportReader;

namespace JalviVio.DataNavigatorInterface.Forms
{
	public class UserPreferencesDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnApply;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl ultraTabControl1;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
		private System.Windows.Forms.Panel panelGeneralOptions;
		private System.Windows.Forms.NumericUpDown nudNoOfQueries;
		private System.Windows.Forms.CheckBox chkLimitQuerySize;
		private System.Windows.Forms.NumericUpDown nudConnetionTimeOut;
		private System.Windows.Forms.Label lblConnectionTimeOut;
		private System.Windows.Forms.CheckBox chkShowSchemaErrors;
		private System.Windows.Forms.CheckBox chkDisplayInvalidFieldsWarning;
		private System.Windows.Forms.CheckBox chkUseColumnDescriptions;
		private System.Windows.Forms.CheckBox chkHoldConnectionsOpen;
		private System.Windows.Forms.CheckBox chkUseANSI89;
		private System.Windows.Forms.CheckBox chkImportRelatedTables;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Owner form whose UserPreferences instance is read on load and written in place on save.
		/// </summary>
		private DataNavigatorUserInterface _mainForm = null;

		/// <summary>
		/// The given form must be a DataNavigatorUserInterface, or the cast at the end throws
		/// InvalidCastException after the handlers are already wired.
		/// </summary>
		public UserPreferencesDialog(Form form)
		{
			InitializeComponent();


			btnCancel.Click+=new EventHandler(btnCancel_Click);
			nudConnetionTimeOut.KeyPress+=new KeyPressEventHandler(nudConnetionTimeOut_KeyPress);
			nudConnetionTimeOut.ValueChanged+=new EventHandler(nudConnetionTimeOut_ValueChanged);
			nudNoOfQueries.ValueChanged+=new EventHandler(nudNoOfQueries_ValueChanged);
			nudNoOfQueries.KeyPress+=new KeyPressEventHandler(nudNoOfQueries_KeyPress);
			chkLimitQuerySize.CheckedChanged+=new EventHandler(chkLimitQuerySize_CheckedChanged);
			btnOk.Click+=new EventHandler(btnOk_Click);
			btnApply.Click+=new EventHandler(btnApply_Click);
			btnCancel.Click+=new EventHandler(btnCancel_Click);

			chkShowSchemaErrors.CheckedChanged+=new EventHandler(chkShowSchemaErrors_CheckedChanged);
			chkDisplayInvalidFieldsWarning.CheckedChanged+=new EventHandler(chkDisplayInvalidFieldsWarning_CheckedChanged);
			chkUseColumnDescriptions.CheckedChanged+=new EventHandler(chkUseColumnDescriptions_CheckedChanged);
			chkHoldConnectionsOpen.CheckedChanged+=new EventHandler(chkHoldConnectionsOpen_CheckedChanged);
			chkUseANSI89.CheckedChanged+=new EventHandler(chkUseANSI89_CheckedChanged);
			chkImportRelatedTables.CheckedChanged+=new EventHandler(chkImportRelatedTables_CheckedChanged);

			_mainForm = (DataNavigatorUserInterface)form;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
		/// Sets ranges that later code relies on. The timeout runs from 10 to 20 seconds and starts
		/// at 10. The row limit runs from 100 to 65535 in steps of 100 and starts at 65535. The row
		/// box and Apply both start disabled until a handler enables them.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.UltraWinTabControl.UltraTab _ultraTab = new Infragistics.Win.UltraWinTabControl.UltraTab();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UserPreferencesDialog));
			this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.panelGeneralOptions = new System.Windows.Forms.Panel();
			this.chkUseANSI89 = new System.Windows.Forms.CheckBox();
			this.chkHoldConnectionsOpen = new System.Windows.Forms.CheckBox();
			this.chkUseColumnDescriptions = new System.Windows.Forms.CheckBox();
			this.chkDisplayInvalidFieldsWarning = new System.Windows.Forms.CheckBox();
			this.chkShowSchemaErrors = new System.Windows.Forms.CheckBox();
			this.nudNoOfQueries = new System.Windows.Forms.NumericUpDown();
			this.chkLimitQuerySize = new System.Windows.Forms.CheckBox();
			this.nudConnetionTimeOut = new System.Windows.Forms.NumericUpDown();
			this.lblConnectionTimeOut = new System.Windows.Forms.Label();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.ultraTabControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.chkImportRelatedTables = new System.Windows.Forms.CheckBox();
			this.ultraTabPageControl2.SuspendLayout();
			this.panelGeneralOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudNoOfQueries)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudConnetionTimeOut)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraTabControl1)).BeginInit();
			this.ultraTabControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ultraTabPageControl2
			// 
			this.ultraTabPageControl2.Controls.Add(this.panelGeneralOptions);
			this.ultraTabPageControl2.Location = new System.Drawing.Point(1, 24);
			this.ultraTabPageControl2.Name = "ultraTabPageControl2";
			this.ultraTabPageControl2.Size = new System.Drawing.Size(342, 335);
			// 
			// panelGeneralOptions
			// 
			this.panelGeneralOptions.Controls.Add(this.chkImportRelatedTables);
			this.panelGeneralOptions.Controls.Add(this.chkUseANSI89);
			this.panelGeneralOptions.Controls.Add(this.chkHoldConnectionsOpen);
			this.panelGeneralOptions.Controls.Add(this.chkUseColumnDescriptions);
			this.panelGeneralOptions.Controls.Add(this.chkDisplayInvalidFieldsWarning);
			this.panelGeneralOptions.Controls.Add(this.chkShowSchemaErrors);
			this.panelGeneralOptions.Controls.Add(this.nudNoOfQueries);
			this.panelGeneralOptions.Controls.Add(this.chkLimitQuerySize);
			this.panelGeneralOptions.Controls.Add(this.nudConnetionTimeOut);
			this.panelGeneralOptions.Controls.Add(this.lblConnectionTimeOut);
			this.panelGeneralOptions.Location = new System.Drawing.Point(0, 0);
			this.panelGeneralOptions.Name = "panelGeneralOptions";
			this.panelGeneralOptions.Size = new System.Drawing.Size(341, 336);
			this.panelGeneralOptions.TabIndex = 0;
			// 
			// chkUseANSI89
			// 
			this.chkUseANSI89.Location = new System.Drawing.Point(24, 266);
			this.chkUseANSI89.Name = "chkUseANSI89";
			this.chkUseANSI89.Size = new System.Drawing.Size(224, 24);
			this.chkUseANSI89.TabIndex = 13;
			this.chkUseANSI89.Text = "Use ANSI 89 SQL";
			// 
			// chkHoldConnectionsOpen
			// 
			this.chkHoldConnectionsOpen.Location = new System.Drawing.Point(24, 228);
			this.chkHoldConnectionsOpen.Name = "chkHoldConnectionsOpen";
			this.chkHoldConnectionsOpen.Size = new System.Drawing.Size(232, 24);
			this.chkHoldConnectionsOpen.TabIndex = 12;
			this.chkHoldConnectionsOpen.Text = "Hold Connections Open";
			// 
			// chkUseColumnDescriptions
			// 
			this.helpProvider1.SetHelpString(this.chkUseColumnDescriptions, "Toggles the display of a columns description (if it exists).");
			this.chkUseColumnDescriptions.Location = new System.Drawing.Point(24, 186);
			this.chkUseColumnDescriptions.Name = "chkUseColumnDescriptions";
			this.helpProvider1.SetShowHelp(this.chkUseColumnDescriptions, true);
			this.chkUseColumnDescriptions.Size = new System.Drawing.Size(211, 28);
			this.chkUseColumnDescriptions.TabIndex = 5;
			this.chkUseColumnDescriptions.Text = "&View Column Descriptions";
			// 
			// chkDisplayInvalidFieldsWarning
			// 
			this.helpProvider1.SetHelpString(this.chkDisplayInvalidFieldsWarning, "Toggles the display of a message box reporting warnings that occur when trying to" +
				" add an unsupported field to the Selection or Criteria panel.  Unsupported fields" +
				" include fields of blob and binary type.");
			this.chkDisplayInvalidFieldsWarning.Location = new System.Drawing.Point(24, 144);
			this.chkDisplayInvalidFieldsWarning.Name = "chkDisplayInvalidFieldsWarning";
			this.helpProvider1.SetShowHelp(this.chkDisplayInvalidFieldsWarning, true);
			this.chkDisplayInvalidFieldsWarning.Size = new System.Drawing.Size(240, 28);
			this.chkDisplayInvalidFieldsWarning.TabIndex = 4;
			this.chkDisplayInvalidFieldsWarning.Text = "Display &Invalid Column Warnings";
			// 
			// chkShowSchemaErrors
			// 
			this.helpProvider1.SetHelpString(this.chkShowSchemaErrors, "Toggles the display of a message box reporting errors loading database schema inf" +
				"ormation.  Regardless of this setting, all errors are logged to schemaerror.log." +
				"");
			this.chkShowSchemaErrors.Location = new System.Drawing.Point(24, 102);
			this.chkShowSchemaErrors.Name = "chkShowSchemaErrors";
			this.helpProvider1.SetShowHelp(this.chkShowSchemaErrors, true);
			this.chkShowSchemaErrors.Size = new System.Drawing.Size(211, 28);
			this.chkShowSchemaErrors.TabIndex = 3;
			this.chkShowSchemaErrors.Text = "Display &Schema Load Errors";
			// 
			// nudNoOfQueries
			// 
			this.nudNoOfQueries.Enabled = false;
			this.helpProvider1.SetHelpString(this.nudNoOfQueries, "Enter the maximum number of rows that should be retrieved when executing a SQL Qu" +
				"ery.  The value entered must be between 100 and 65535.");
			this.nudNoOfQueries.Increment = new System.Decimal(new int[] {
																			 100,
																			 0,
																			 0,
																			 0});
			this.nudNoOfQueries.Location = new System.Drawing.Point(240, 64);
			this.nudNoOfQueries.Maximum = new System.Decimal(new int[] {
																		   65535,
																		   0,
																		   0,
																		   0});
			this.nudNoOfQueries.Minimum = new System.Decimal(new int[] {
																		   100,
																		   0,
																		   0,
																		   0});
			this.nudNoOfQueries.Name = "nudNoOfQueries";
			this.helpProvider1.SetShowHelp(this.nudNoOfQueries, true);
			this.nudNoOfQueries.Size = new System.Drawing.Size(86, 22);
			this.nudNoOfQueries.TabIndex = 2;
			this.nudNoOfQueries.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.nudNoOfQueries.Value = new System.Decimal(new int[] {
																		 65535,
																		 0,
																		 0,
																		 0});
			// 
			// chkLimitQuerySize
			// 
			this.helpProvider1.SetHelpString(this.chkLimitQuerySize, "Check to toggle Query Row Set Limits");
			this.chkLimitQuerySize.Location = new System.Drawing.Point(24, 62);
			this.chkLimitQuerySize.Name = "chkLimitQuerySize";
			this.helpProvider1.SetShowHelp(this.chkLimitQuerySize, true);
			this.chkLimitQuerySize.Size = new System.Drawing.Size(206, 27);
			this.chkLimitQuerySize.TabIndex = 1;
			this.chkLimitQuerySize.Text = "&Limit # of rows returned";
			// 
			// nudConnetionTimeOut
			// 
			this.helpProvider1.SetHelpString(this.nudConnetionTimeOut, "Enter a connection timeout value here.  This value is measured in seconds and mus" +
				"t be between 10 and 20 seconds.  The connection timeout is used to determine how" +
				" long SolmeTra tries to connect to your database before aborting the connectio" +
				"n attempt.");
			this.nudConnetionTimeOut.Location = new System.Drawing.Point(240, 25);
			this.nudConnetionTimeOut.Maximum = new System.Decimal(new int[] {
																				20,
																				0,
																				0,
																				0});
			this.nudConnetionTimeOut.Minimum = new System.Decimal(new int[] {
																				10,
																				0,
																				0,
																				0});
			this.nudConnetionTimeOut.Name = "nudConnetionTimeOut";
			this.helpProvider1.SetShowHelp(this.nudConnetionTimeOut, true);
			this.nudConnetionTimeOut.Size = new System.Drawing.Size(86, 22);
			this.nudConnetionTimeOut.TabIndex = 0;
			this.nudConnetionTimeOut.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.nudConnetionTimeOut.Value = new System.Decimal(new int[] {
																			  10,
																			  0,
																			  0,
																			  0});
			// 
			// lblConnectionTimeOut
			// 
			this.helpProvider1.SetHelpString(this.lblConnectionTimeOut, "Enter a connection timeout value here.  This value is measured in seconds and mus" +
				"t be between 10 and 20 seconds.  The connection timeout is used to determine how" +
				" long SolmeTra tries to connect to your database before aborting the connectio" +
				"n attempt.");
			this.lblConnectionTimeOut.Location = new System.Drawing.Point(24, 25);
			this.lblConnectionTimeOut.Name = "lblConnectionTimeOut";
			this.helpProvider1.SetShowHelp(this.lblConnectionTimeOut, true);
			this.lblConnectionTimeOut.Size = new System.Drawing.Size(214, 22);
			this.lblConnectionTimeOut.TabIndex = 11;
			this.lblConnectionTimeOut.Text = "Connection Time Out (in seconds)";
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(48, 384);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(90, 27);
			this.btnOk.TabIndex = 6;
			this.btnOk.Text = "&OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(154, 384);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(90, 27);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "&Cancel";
			// 
			// btnApply
			// 
			this.btnApply.Enabled = false;
			this.btnApply.Location = new System.Drawing.Point(259, 384);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(90, 27);
			this.btnApply.TabIndex = 8;
			this.btnApply.Text = "&Apply";
			// 
			// ultraTabControl1
			// 
			this.ultraTabControl1.Controls.Add(this.ultraTabSharedControlsPage1);
			this.ultraTabControl1.Controls.Add(this.ultraTabPageControl2);
			this.ultraTabControl1.Location = new System.Drawing.Point(6, 6);
			this.ultraTabControl1.Name = "ultraTabControl1";
			this.ultraTabControl1.SharedControlsPage = this.ultraTabSharedControlsPage1;
			this.ultraTabControl1.Size = new System.Drawing.Size(346, 362);
			this.ultraTabControl1.TabIndex = 10;
			_ultraTab.TabPage = this.ultraTabPageControl2;
			_ultraTab.Text = "General";
			this.ultraTabControl1.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
																									   _ultraTab});
			// 
			// ultraTabSharedControlsPage1
			// 
			this.ultraTabSharedControlsPage1.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
			this.ultraTabSharedControlsPage1.Size = new System.Drawing.Size(342, 335);
			// 
			// chkImportRelatedTables
			// 
			this.chkImportRelatedTables.Location = new System.Drawing.Point(24, 304);
			this.chkImportRelatedTables.Name = "chkImportRelatedTables";
			this.chkImportRelatedTables.Size = new System.Drawing.Size(224, 24);
			this.chkImportRelatedTables.TabIndex = 14;
			this.chkImportRelatedTables.Text = "Import Related Tables";
			// 
			// UserPreferencesDialog
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(358, 434);
			this.Controls.Add(this.ultraTabControl1);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserPreferencesDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.Load += new System.EventHandler(this.UserPreferencesDialog_Load);
			this.ultraTabPageControl2.ResumeLayout(false);
			this.panelGeneralOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudNoOfQueries)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudConnetionTimeOut)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraTabControl1)).EndInit();
			this.ultraTabControl1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		public void DisplayOptionsError(String error)
		{
			// pops up a message box displaying the given information.
			MessageBox.Show(error, "Options Error"
				,MessageBoxButtons.OK, MessageBoxIcon.Error
				,MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Copies each box's typed text into Value, so text the control has not yet committed is
		/// checked and used. Convert.ToInt32 throws FormatException for empty or non-numeric text
		/// and OverflowException beyond int range. A parsed number outside Minimum..Maximum makes
		/// the Value setter throw ArgumentOutOfRangeException, which is an ArgumentException. For
		/// example, row text "50" fails the 100 minimum and becomes an OptionsException naming 100
		/// and 65535. The row box is checked even when the limit is off.
		/// </summary>
		public void ValidateOptions()
		{
			try
			{
				nudNoOfQueries.Value = Convert.ToInt32(nudNoOfQueries.Text
					, CultureInfo.InvariantCulture);
			}
			catch(ArgumentException)
			{
				string msg = string.Format(CultureInfo.InvariantCulture
					,"Invalid row limit.  Please enter a value between {0} and {1}."
					,nudNoOfQueries.Minimum, nudNoOfQueries.Maximum);

				throw new OptionsException(msg);
			}
			catch(System.Exception e) when (e is System.OverflowException || e is System.FormatException)
			{
				string msg = string.Format(CultureInfo.InvariantCulture
					,"Invalid row limit.  Please enter a value between {0} and {1}."
					,nudNoOfQueries.Minimum, nudNoOfQueries.Maximum);

				throw new OptionsException(msg);
			}

			// Same conversion for the timeout, so "25" fails against the 20 maximum.
			try
			{
				nudConnetionTimeOut.Value = Convert.ToInt32(nudConnetionTimeOut.Text
					, CultureInfo.InvariantCulture);
			}
			catch(ArgumentException)
			{
				string msg = string.Format(CultureInfo.InvariantCulture
					,"Invalid connection timeout value.  Please enter a value between {0} and {1}."
					,nudConnetionTimeOut.Minimum, nudConnetionTimeOut.Maximum);
				throw new OptionsException(msg);
			}
			catch(System.Exception e) when (e is System.OverflowException || e is System.FormatException)
			{
				string msg = string.Format(CultureInfo.InvariantCulture
					,"Invalid connection timeout value.  Please enter a value between {0} and {1}."
					,nudConnetionTimeOut.Minimum, nudConnetionTimeOut.Maximum);
				throw new OptionsException(msg);
			}
		}

		/// <summary>
		/// Validation runs before saving, so bad input never reaches the preferences. The dialog
		/// closes only after both steps succeed; on OptionsException it stays open with its edits.
		/// Other exceptions are not caught here.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e)
		{
			try
			{
				ValidateOptions();
				SaveUserPreferences();
				this.Close();
			}
			catch(OptionsException Ex)
			{
				DisplayOptionsError( Ex.Message );
			}
		}

		/// <summary>
		/// Loads the stored row limit into the box, falling back to the 65535 maximum when it lies
		/// outside 100..65535. A stored 0 or 50 thus shows 65535, while 500 shows 500. Writing only
		/// in-range values avoids the Value setter's ArgumentOutOfRangeException.
		/// </summary>
		private void SetMaxNumberOfRows()
		{
			if( _mainForm.UserPreferences.MaxNumberOfRows >= nudNoOfQueries.Minimum
				&& _mainForm.UserPreferences.MaxNumberOfRows <= nudNoOfQueries.Maximum )
			{
				nudNoOfQueries.Value = _mainForm.UserPreferences.MaxNumberOfRows;
			}
			else
			{
				nudNoOfQueries.Value = nudNoOfQueries.Maximum;
			}
		}


		/// <summary>
		/// Writes straight into the owner's UserPreferences instance, so the main form sees the new
		/// values even before the file is written. It reads Value rather than Text, so
		/// ValidateOptions must run first for typed text to count.
		/// </summary>
		public void SaveUserPreferences()
		{
			string xmlFilePath;

			UserPreferences _userPreferences = _mainForm.UserPreferences;

			_userPreferences.UserInfoVersionNumber = UserInfoVersionNumbers.Version2;

			_userPreferences.ConnectionTimeOut = Convert.ToInt32( nudConnetionTimeOut.Value,
				CultureInfo.InvariantCulture );

			// An unchecked limit is stored as 0, which the load handler reads back as unchecked.
			if( chkLimitQuerySize.Checked == false )
			{
				_userPreferences.MaxNumberOfRows = 0;
			}
			else
			{
				_userPreferences.MaxNumberOfRows = Convert.ToInt32( nudNoOfQueries.Value,
					CultureInfo.InvariantCulture	);
			}

			_userPreferences.ShowSchemaErrors = chkShowSchemaErrors.Checked;
			_userPreferences.DisplayInvalidFieldsWarning = 
				chkDisplayInvalidFieldsWarning.Checked;
			_userPreferences.UseColumnDescriptions = chkUseColumnDescriptions.Checked;
			_userPreferences.HoldConnectionsOpen = chkHoldConnectionsOpen.Checked;
			_userPreferences.UseANSI89 = chkUseANSI89.Checked;
			_userPreferences.ImportRelatedTables = chkImportRelatedTables.Checked;

			UiInfoSerializer UserPreferencesXmlWrt = new UiInfoSerializer();
			// The configured file name is appended to the startup folder with no separator added
			// between them.
			xmlFilePath = Application.StartupPath 
				+ ConfigurationManager.Instance.UserPreferencesInfoFile;

			UserPreferencesXmlWrt.Serialize( _mainForm.UserPreferences, xmlFilePath );
		}

		/// <summary>
		/// The stored timeout must lie in 10..20, since the Value setter throws otherwise.
		/// </summary>
		private void UserPreferencesDialog_Load(object sender, EventArgs e)
		{
			// load user options
			nudConnetionTimeOut.Value = _mainForm.UserPreferences.ConnectionTimeOut;

			// Setting Checked to true fires chkLimitQuerySize_CheckedChanged, which enables the
			// row box. Setting it false fires nothing, because the box starts unchecked, so the
			// row box keeps its disabled designer state.
			if( _mainForm.UserPreferences.MaxNumberOfRows == 0 )
			{
				chkLimitQuerySize.Checked = false;
			}
			else
			{
				chkLimitQuerySize.Checked = true;
			}

			// Called here too because no event fires in the unchecked case.
			SetMaxNumberOfRows();

			UserPreferences _userPreferences = _mainForm.UserPreferences;

			chkShowSchemaErrors.Checked = _userPreferences.ShowSchemaErrors;

			chkDisplayInvalidFieldsWarning.Checked = 
				_userPreferences.DisplayInvalidFieldsWarning;
			chkUseColumnDescriptions.Checked = _userPreferences.UseColumnDescriptions;
			chkHoldConnectionsOpen.Checked = _userPreferences.HoldConnectionsOpen;
			chkUseANSI89.Checked = _userPreferences.UseANSI89;
			chkImportRelatedTables.Checked = _userPreferences.ImportRelatedTables;

			// The assignments above fire change handlers that enable Apply, so it is reset to show
			// that nothing is unsaved yet.
			btnApply.Enabled = false;

			Console.WriteLine( "con time out : "
				+ _mainForm.UserPreferences.ConnectionTimeOut.ToString
				(CultureInfo.InvariantCulture) ); 

			Console.WriteLine( "no of queries : " 
				+ _mainForm.UserPreferences.MaxNumberOfRows.ToString
				(CultureInfo.InvariantCulture) ); 
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Each toggle reloads the stored limit into the box, discarding any unsaved number typed
		/// there. It then enables the box only while the limit is on.
		/// </summary>
		private void chkLimitQuerySize_CheckedChanged(object sender, EventArgs e)
		{
			SetMaxNumberOfRows();

			if( chkLimitQuerySize.Checked == true )
			{
				nudNoOfQueries.Enabled = true;
			}
			else
			{
				nudNoOfQueries.Enabled = false;
			}

			btnApply.Enabled = true;
		}

		private void nudConnetionTimeOut_ValueChanged(object sender, EventArgs e)
		{
			btnApply.Enabled = true;
		}

		private void nudNoOfQueries_ValueChanged(object sender, EventArgs e)
		{
			btnApply.Enabled = true;
		}

		/// <summary>
		/// Same steps as OK but keeps the dialog open. Apply is disabled only after a successful
		/// save, so after an error it stays enabled.
		/// </summary>
		private void btnApply_Click(object sender, EventArgs e)
		{
			try
			{
				ValidateOptions();
				SaveUserPreferences();
				btnApply.Enabled = false;
			}
			catch(OptionsException Ex)
			{
				DisplayOptionsError( Ex.Message );
			}
		}

		private void chkShowSchemaErrors_CheckedChanged(object sender, EventArgs e)
		{
		    btnApply.Enabled = true;
		}

		private void chkDisplayInvalidFieldsWarning_CheckedChanged(object sender, EventArgs e)
		{
			btnApply.Enabled = true;
		}

		private void chkUseColumnDescriptions_CheckedChanged(object sender, EventArgs e)
		{
			btnApply.Enabled = true;
		}

		private void chkHoldConnectionsOpen_CheckedChanged(object sender, EventArgs e)
		{
			btnApply.Enabled = true;
		}

		private void chkUseANSI89_CheckedChanged(object sender, EventArgs e)
		{
			btnApply.Enabled = true;
		}

		private void chkImportRelatedTables_CheckedChanged(object sender, EventArgs e)
		{
			btnApply.Enabled = true;
		}
			
		/// <summary>
		/// Only digits and control characters such as Backspace reach the box. Anything else,
		/// including a minus sign or decimal point, is swallowed by setting Handled. An accepted
		/// key enables Apply even if the value ends up unchanged.
		/// </summary>
		private void nudConnetionTimeOut_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ( (e.KeyChar >= '0') && (e.KeyChar <= '9') || Char.IsControl(e.KeyChar) == true )
			{
				btnApply.Enabled = true;
			}
			else
			{
				// Mark key as handled so it will do nothing
				e.Handled = true;
			}
		}

		/// <summary>
		/// Same key filter as the timeout box.
		/// </summary>
		private void nudNoOfQueries_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ( (e.KeyChar >= '0') && (e.KeyChar <= '9') || Char.IsControl(e.KeyChar) == true )
			{
				btnApply.Enabled = true;
			}
			else
			{
				// Mark key as handled so it will do nothing
				e.Handled = true;
			}
		}
	}

	/// <summary>
	/// Carries a user-facing validation message from ValidateOptions to the button handlers. The
	/// protected constructor lets runtime serialization rebuild the exception.
	/// </summary>
	[Serializable]
	public class OptionsException : ApplicationException
	{
		public OptionsException() : base()
		{

		}

		public OptionsException( string message ) : base( message )
		{
		
		}

		public OptionsException( string message, Exception innerException )
			: base( message, innerException )
		{
		
		}

		protected OptionsException( System.Runtime.Serialization.SerializationInfo info,  System.Runtime.Serialization.StreamingContext context ) : base( info, context )
		{
		
		}
	}
}
