/*
 * Shows a read-only usage guide as an owned window and keeps the user's startup choice in a
 * per-user registry value. The constructor reads that value before it wires CheckedChanged, so
 * loading the stored choice does not write it back. Each later toggle of the box writes it. The
 * Load and Closed handlers set the flag that tells callers whether the window is still open.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace JalviVio.DataNavigatorInterface.Forms
{
	/// <summary>
	/// The quick start guide, shown modeless beside the main window on its first activation (while
	/// ShowOnStartup is set) and from the Help menu. The check box choice is kept for the user in
	/// the registry.
	/// </summary>
	public class QuickStart : System.Windows.Forms.Form
	{
		private const string SettingsKey = @"Software\JalviVio\Settings";
		private const string ShowOnStartupValue = "ShowQuickStartOnStartup";

		private bool _isActive = false;
		private System.Windows.Forms.TextBox txtGuide;
		private System.Windows.Forms.CheckBox chkShowOnStartup;
		private System.Windows.Forms.Button btnClose;

		public QuickStart(Form owner)
		{
			InitializeComponent();
			this.Owner = owner;

			RegistryKey settings = Registry.CurrentUser.OpenSubKey(SettingsKey);
			if (settings != null)
			{
				// A missing value counts as true. The value is stored as the text "True" or
				// "False", which Convert.ToBoolean parses. When the key itself is absent, the
				// designer's Checked = true stays.
				chkShowOnStartup.Checked = Convert.ToBoolean(settings.GetValue(ShowOnStartupValue, true), System.Globalization.CultureInfo.InvariantCulture);
				settings.Close();
			}
			chkShowOnStartup.CheckedChanged += new System.EventHandler(this.chkShowOnStartup_CheckedChanged);
		}

		/// <summary>
		/// True from the time the guide is loaded until it is closed, also while it is minimized.
		/// </summary>
		public bool IsActive
		{
			get { return _isActive; }
		}

		public bool ShowOnStartup
		{
			get { return chkShowOnStartup.Checked; }
		}

		private void InitializeComponent()
		{
			this.txtGuide = new System.Windows.Forms.TextBox();
			this.chkShowOnStartup = new System.Windows.Forms.CheckBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtGuide
			// 
			this.txtGuide.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtGuide.BackColor = System.Drawing.SystemColors.Window;
			this.txtGuide.Location = new System.Drawing.Point(8, 8);
			this.txtGuide.Multiline = true;
			this.txtGuide.Name = "txtGuide";
			this.txtGuide.ReadOnly = true;
			this.txtGuide.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtGuide.Size = new System.Drawing.Size(284, 376);
			this.txtGuide.TabStop = false;
			this.txtGuide.Text = 
				"1. Choose a data source" + Environment.NewLine + 
				"Click a data source in the DataSources tree. Its tables and views are loaded into the Database tree. " + 
				"Use DataSources > New DataSource to add your own." + Environment.NewLine + Environment.NewLine + 
				"2. Select fields" + Environment.NewLine + 
				"Expand a table to see its fields and related tables. Drag tables or fields onto the Selection tab, or right-click them." + Environment.NewLine + Environment.NewLine + 
				"3. Join tables" + Environment.NewLine + 
				"The Relationships tab holds the joins between the selected tables; add your own or import the declared ones." + Environment.NewLine + Environment.NewLine + 
				"4. Add criteria" + Environment.NewLine + 
				"Drag a field onto the Criteria tab, then pick a criteria and a value." + Environment.NewLine + Environment.NewLine + 
				"5. Preview" + Environment.NewLine + 
				"File > Preview shows the first rows; View > View SQL shows the query." + Environment.NewLine + Environment.NewLine + 
				"6. Export and save" + Environment.NewLine + 
				"File > Export sends the results to Excel, XML or CSV. File > Save keeps the query for later.";
			// 
			// chkShowOnStartup
			// 
			this.chkShowOnStartup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkShowOnStartup.Checked = true;
			this.chkShowOnStartup.Location = new System.Drawing.Point(8, 394);
			this.chkShowOnStartup.Name = "chkShowOnStartup";
			this.chkShowOnStartup.Size = new System.Drawing.Size(192, 20);
			this.chkShowOnStartup.TabIndex = 1;
			this.chkShowOnStartup.Text = "&Show this guide on startup";
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(217, 392);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 0;
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// QuickStart
			// 
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(300, 424);
			this.Controls.Add(this.txtGuide);
			this.Controls.Add(this.chkShowOnStartup);
			this.Controls.Add(this.btnClose);
			this.MaximizeBox = false;
			this.Name = "QuickStart";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Quick Start Guide";
			this.Load += new System.EventHandler(this.QuickStart_Load);
			this.Closed += new System.EventHandler(this.QuickStart_Closed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void QuickStart_Load(object sender, System.EventArgs e)
		{
			_isActive = true;
		}

		private void QuickStart_Closed(object sender, System.EventArgs e)
		{
			_isActive = false;
		}

		private void chkShowOnStartup_CheckedChanged(object sender, System.EventArgs e)
		{
			RegistryKey settings = Registry.CurrentUser.CreateSubKey(SettingsKey);
			settings.SetValue(ShowOnStartupValue, chkShowOnStartup.Checked.ToString());
			settings.Close();
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
