/*
 * Provides a modal dialog for editing a SqlDelimiters object: the quoting pair for table and
 * column names and the separator between them. On load, the combo boxes are filled from the object
 * passed in. Every text or selection change rebuilds a sample SELECT in a read-only box through
 * displaySqlString, which works on a throwaway SqlDelimiters so the held object is not altered.
 * Only OK writes the combo values back through populate and sets DialogResult.OK, while Cancel
 * leaves the object as it was.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace JalviVio.DataNavigatorInterface.Forms 
{
	public class EditSqlDelimiters : System.Windows.Forms.Form {
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox gbSampleSql;
		private System.Windows.Forms.TextBox tbSampleSql;
		private System.Windows.Forms.GroupBox gbSqlDelimiters;
		private System.Windows.Forms.Button bOk;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Label lStartDelimiter;
		private System.Windows.Forms.ComboBox cbStartDelimiter;
		private System.Windows.Forms.Button bUseDefaults;
		private System.Windows.Forms.Label lFieldSeparator;
		private System.Windows.Forms.ComboBox cbFieldSeparator;
		/// <summary>
		/// The object edited in place when OK is pressed; the SqlDelimiters property returns this
		/// same reference.
		/// </summary>
		private JalviVio.BEL.SqlDelimiters _sqlDelimiters;
	    /// <summary>
	    /// Only read, by Use Defaults, to refill the combo boxes; this form never writes to it.
	    /// </summary>
	    private JalviVio.BEL.SqlDelimiters _defaultSqlDelimiters;

		public EditSqlDelimiters(JalviVio.BEL.SqlDelimiters sqlDelimiters, 
								JalviVio.BEL.SqlDelimiters defaultSqlDelimiters) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			this._sqlDelimiters = sqlDelimiters;
			this._defaultSqlDelimiters = defaultSqlDelimiters;
		}

		public JalviVio.BEL.SqlDelimiters SqlDelimiters {
			get { 
				return this._sqlDelimiters;
			}
			set {
				this._sqlDelimiters = value;
			}
		}

        /// <summary>
        /// Splits the delimiter box into a start and end character: the first character is the
        /// start and the last is the end, so "[]" gives "[" and "]", and a single quote character
        /// serves as both. An empty box clears both delimiters, and the separator is copied as
        /// typed.
        /// </summary>
        private void populate(JalviVio.BEL.SqlDelimiters sd) {
			if (cbStartDelimiter.Text.Length > 0) {
				sd.StartDelimiter = cbStartDelimiter.Text[0].ToString();
				sd.EndDelimiter = cbStartDelimiter.Text[cbStartDelimiter.Text.Length-1].ToString();
			} else {
				sd.StartDelimiter = "";
				sd.EndDelimiter = "";
			}
			sd.FieldSeparator = cbFieldSeparator.Text;
		}

		private void displaySqlString() {
			JalviVio.BEL.SqlDelimiters sd = new JalviVio.BEL.SqlDelimiters("","","");
			populate(sd);
			// With "[]" and "." this yields SELECT [table].[column] FROM [table].
			string tmp = "SELECT " + sd.StartDelimiter + "table" + sd.EndDelimiter 
											  + this.cbFieldSeparator.Text + sd.StartDelimiter + "column" + sd.EndDelimiter 
											  + " FROM " + sd.StartDelimiter + "table" + sd.EndDelimiter;
			tbSampleSql.Text = tmp;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EditSqlDelimiters));
            this.gbSampleSql = new System.Windows.Forms.GroupBox();
            this.tbSampleSql = new System.Windows.Forms.TextBox();
            this.gbSqlDelimiters = new System.Windows.Forms.GroupBox();
            this.lFieldSeparator = new System.Windows.Forms.Label();
            this.lStartDelimiter = new System.Windows.Forms.Label();
            this.bUseDefaults = new System.Windows.Forms.Button();
            this.cbFieldSeparator = new System.Windows.Forms.ComboBox();
            this.cbStartDelimiter = new System.Windows.Forms.ComboBox();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.gbSampleSql.SuspendLayout();
            this.gbSqlDelimiters.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSampleSql
            // 
            this.gbSampleSql.Controls.Add(this.tbSampleSql);
            this.gbSampleSql.Location = new System.Drawing.Point(12, 12);
            this.gbSampleSql.Name = "gbSampleSql";
            this.gbSampleSql.Size = new System.Drawing.Size(258, 60);
            this.gbSampleSql.TabIndex = 0;
            this.gbSampleSql.TabStop = false;
            this.gbSampleSql.Text = "Sample SQL";
            // 
            // tbSampleSql
            // 
            this.tbSampleSql.Location = new System.Drawing.Point(12, 24);
            this.tbSampleSql.Name = "tbSampleSql";
            this.tbSampleSql.ReadOnly = true;
            this.tbSampleSql.Size = new System.Drawing.Size(234, 20);
            this.tbSampleSql.TabIndex = 0;
            this.tbSampleSql.TabStop = false;
            this.tbSampleSql.Text = "SELECT table.column FROM table";
            this.tbSampleSql.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // gbSqlDelimiters
            // 
            this.gbSqlDelimiters.Controls.Add(this.lFieldSeparator);
            this.gbSqlDelimiters.Controls.Add(this.lStartDelimiter);
            this.gbSqlDelimiters.Controls.Add(this.bUseDefaults);
            this.gbSqlDelimiters.Controls.Add(this.cbFieldSeparator);
            this.gbSqlDelimiters.Controls.Add(this.cbStartDelimiter);
            this.gbSqlDelimiters.Location = new System.Drawing.Point(12, 84);
            this.gbSqlDelimiters.Name = "gbSqlDelimiters";
            this.gbSqlDelimiters.Size = new System.Drawing.Size(258, 144);
            this.gbSqlDelimiters.TabIndex = 1;
            this.gbSqlDelimiters.TabStop = false;
            this.gbSqlDelimiters.Text = "SQL Delimiters";
            // 
            // lFieldSeparator
            // 
            this.lFieldSeparator.Location = new System.Drawing.Point(12, 66);
            this.lFieldSeparator.Name = "lFieldSeparator";
            this.lFieldSeparator.Size = new System.Drawing.Size(180, 23);
            this.lFieldSeparator.TabIndex = 6;
            this.lFieldSeparator.Text = "Table and column name separator";
            this.lFieldSeparator.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lStartDelimiter
            // 
            this.lStartDelimiter.Location = new System.Drawing.Point(12, 30);
            this.lStartDelimiter.Name = "lStartDelimiter";
            this.lStartDelimiter.Size = new System.Drawing.Size(180, 23);
            this.lStartDelimiter.TabIndex = 4;
            this.lStartDelimiter.Text = "Table and column name delimiters";
            this.lStartDelimiter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bUseDefaults
            // 
            this.bUseDefaults.Location = new System.Drawing.Point(90, 102);
            this.bUseDefaults.Name = "bUseDefaults";
            this.bUseDefaults.Size = new System.Drawing.Size(84, 23);
            this.bUseDefaults.TabIndex = 3;
            this.bUseDefaults.Text = "Use Defaults";
            this.bUseDefaults.Click += new System.EventHandler(this.bUseDefaults_Click);
            // 
            // cbFieldSeparator
            // 
            this.cbFieldSeparator.Items.AddRange(new object[] {
            "."});
            this.cbFieldSeparator.Location = new System.Drawing.Point(198, 66);
            this.cbFieldSeparator.MaxLength = 1;
            this.cbFieldSeparator.Name = "cbFieldSeparator";
            this.cbFieldSeparator.Size = new System.Drawing.Size(48, 21);
            this.cbFieldSeparator.TabIndex = 2;
            this.cbFieldSeparator.TextChanged += new System.EventHandler(this.cbFieldSeparator_TextChanged);
            this.cbFieldSeparator.SelectedIndexChanged += new System.EventHandler(this.cbFieldSeparator_SelectedIndexChanged);
            // 
            // cbStartDelimiter
            // 
            this.cbStartDelimiter.Items.AddRange(new object[] {
            "[]",
            "\"\"",
            "\'\'"});
            this.cbStartDelimiter.Location = new System.Drawing.Point(198, 30);
            this.cbStartDelimiter.MaxLength = 2;
            this.cbStartDelimiter.Name = "cbStartDelimiter";
            this.cbStartDelimiter.Size = new System.Drawing.Size(48, 21);
            this.cbStartDelimiter.TabIndex = 0;
            this.cbStartDelimiter.TextChanged += new System.EventHandler(this.cbStartDelimiter_TextChanged);
            this.cbStartDelimiter.SelectedIndexChanged += new System.EventHandler(this.cbStartDelimiter_SelectedIndexChanged);
            // 
            // bOk
            // 
            this.bOk.Location = new System.Drawing.Point(48, 240);
            this.bOk.Name = "bOk";
            this.bOk.TabIndex = 2;
            this.bOk.Text = "OK";
            this.bOk.Click += new System.EventHandler(this.bOk_Click);
            // 
            // bCancel
            // 
            this.bCancel.Location = new System.Drawing.Point(156, 240);
            this.bCancel.Name = "bCancel";
            this.bCancel.TabIndex = 3;
            this.bCancel.Text = "Cancel";
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // EditSqlDelimiters
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(278, 276);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOk);
            this.Controls.Add(this.gbSqlDelimiters);
            this.Controls.Add(this.gbSampleSql);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EditSqlDelimiters";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit SQL Delimiters";
            this.Load += new System.EventHandler(this.EditSqlDelimiters_Load);
            this.gbSampleSql.ResumeLayout(false);
            this.gbSqlDelimiters.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		private void bCancel_Click(object sender, System.EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void bOk_Click(object sender, System.EventArgs e) {
			// Writes into the held object itself, so a caller holding the same reference sees the
			// edits.
			populate(this._sqlDelimiters);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void EditSqlDelimiters_Load(object sender, System.EventArgs e) {
			this.cbStartDelimiter.Focus();
			// Joins start and end into one string, such as "[" and "]" into "[]", which populate
			// later splits again; setting Text raises TextChanged, which refreshes the sample.
			this.cbStartDelimiter.Text = _sqlDelimiters.StartDelimiter + _sqlDelimiters.EndDelimiter;
			this.cbFieldSeparator.Text = _sqlDelimiters.FieldSeparator;
		}

		private void cbStartDelimiter_SelectedIndexChanged(object sender, System.EventArgs e) {
			displaySqlString();
		}

		private void cbEndDelimiter_SelectedIndexChanged(object sender, System.EventArgs e) {
			displaySqlString();
		}

		private void cbFieldSeparator_SelectedIndexChanged(object sender, System.EventArgs e) {
			displaySqlString();
		}

		private void cbStartDelimiter_TextChanged(object sender, System.EventArgs e) {
			displaySqlString();
		}

		private void cbEndDelimiter_TextChanged(object sender, System.EventArgs e) {
			displaySqlString();
		}

		private void cbFieldSeparator_TextChanged(object sender, System.EventArgs e) {
			displaySqlString();
		}

		private void bUseDefaults_Click(object sender, System.EventArgs e) {
			// Only the combo boxes change here; the held object is updated only if OK follows.
			cbStartDelimiter.Text = _defaultSqlDelimiters.StartDelimiter + this._defaultSqlDelimiters.EndDelimiter;
			cbFieldSeparator.Text = _defaultSqlDelimiters.FieldSeparator;
			this.displaySqlString();
		}
	}
}
