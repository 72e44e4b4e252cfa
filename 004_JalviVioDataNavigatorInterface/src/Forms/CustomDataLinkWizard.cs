using System;
using System.Drawing;
using System.Windows.Forms;
using JalviVio.BEL;

namespace JalviVio.DataNavigatorInterface.Forms
{
	/// <summary>
	/// Builds an ODBC connection string (driver or DSN, database, user and password) for the
	/// providers that connect through ODBC, starting from an existing string when there is one.
	/// </summary>
	public class CustomDataLinkWizard : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tbDriver;
		private System.Windows.Forms.TextBox tbDsn;
		private System.Windows.Forms.TextBox tbDatabase;
		private System.Windows.Forms.TextBox tbUserName;
		private System.Windows.Forms.TextBox tbPassword;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;

		/// <summary>
		/// Text files are read by the Jet engine's ODBC text driver, which takes the folder as DBQ.
		/// </summary>
		private string _databaseKey = "Database";
		private string _connectionString = string.Empty;

		public CustomDataLinkWizard(DataSourceProvider dataSourceProvider, string existingConnectionString)
		{
			InitializeComponent();

			if (dataSourceProvider == DataSourceProvider.CsvFiles)
			{
				_databaseKey = "DBQ";
				this.tbDriver.Text = "Microsoft Text Driver (*.txt; *.csv)";
			}

			if (existingConnectionString != null)
			{
				foreach (string attribute in SplitAttributes(existingConnectionString))
				{
					int index = attribute.IndexOf('=');

					if (index > 0)
					{
						string key = attribute.Substring(0, index).Trim().ToUpperInvariant();
						string value = attribute.Substring(index + 1).Trim();

						if (key == "DRIVER") this.tbDriver.Text = value.Trim('{', '}');
						else if (key == "DSN") this.tbDsn.Text = value;
						else if (key == "DBQ" || key == "DATABASE") this.tbDatabase.Text = value;
						else if (key == "UID") this.tbUserName.Text = value;
						else if (key == "PWD") this.tbPassword.Text = value;
					}
				}
			}
		}

		private void InitializeComponent()
		{
			string[] captions = { "ODBC &Driver:", "Data Source &Name (DSN):", "Data&base / Folder:", "&User Name:", "&Password:" };
			TextBox[] boxes = { tbDriver = new TextBox(), tbDsn = new TextBox(), tbDatabase = new TextBox(), tbUserName = new TextBox(), tbPassword = new TextBox() };

			this.SuspendLayout();

			for (int i = 0; i < boxes.Length; i++)
			{
				Label label = new Label();
				label.Text = captions[i];
				label.Location = new Point(12, 15 + i * 30);
				label.Size = new Size(150, 20);
				boxes[i].Location = new Point(165, 12 + i * 30);
				boxes[i].Size = new Size(255, 20);
				boxes[i].TabIndex = i;
				this.Controls.Add(label);
				this.Controls.Add(boxes[i]);
			}

			this.tbPassword.PasswordChar = '*';

			this.bOK = new Button();
			this.bOK.Text = "OK";
			this.bOK.Location = new Point(264, 170);
			this.bOK.TabIndex = 5;
			this.bOK.Click += new System.EventHandler(this.bOK_Click);

			this.bCancel = new Button();
			this.bCancel.Text = "&Cancel";
			this.bCancel.DialogResult = DialogResult.Cancel;
			this.bCancel.Location = new Point(345, 170);
			this.bCancel.TabIndex = 6;

			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bCancel);
			this.AcceptButton = this.bOK;
			this.CancelButton = this.bCancel;
			this.ClientSize = new Size(432, 205);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomDataLinkWizard";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "ODBC Connection";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Splits "key=value" pairs at ';', except inside braces, as in
		/// "Driver={Microsoft Text Driver (*.txt; *.csv)}".
		/// </summary>
		private static string[] SplitAttributes(string connectionString)
		{
			System.Collections.ArrayList attributes = new System.Collections.ArrayList();
			int depth = 0;
			int start = 0;

			for (int i = 0; i <= connectionString.Length; i++)
			{
				if (i == connectionString.Length || (connectionString[i] == ';' && depth == 0))
				{
					attributes.Add(connectionString.Substring(start, i - start));
					start = i + 1;
				}
				else if (connectionString[i] == '{') depth++;
				else if (connectionString[i] == '}' && depth > 0) depth--;
			}

			return (string[])attributes.ToArray(typeof(string));
		}

		private void bOK_Click(object sender, System.EventArgs e)
		{
			if (this.tbDriver.Text.Trim().Length == 0 && this.tbDsn.Text.Trim().Length == 0)
			{
				MessageBox.Show("Please enter an ODBC Driver or a Data Source Name.", "ODBC Connection", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			string connectionString = string.Empty;

			if (this.tbDsn.Text.Trim().Length != 0) connectionString += "DSN=" + this.tbDsn.Text.Trim() + ";";
			if (this.tbDriver.Text.Trim().Length != 0) connectionString += "Driver={" + this.tbDriver.Text.Trim() + "};";
			if (this.tbDatabase.Text.Trim().Length != 0) connectionString += _databaseKey + "=" + this.tbDatabase.Text.Trim() + ";";
			if (this.tbUserName.Text.Length != 0) connectionString += "UID=" + this.tbUserName.Text + ";";
			if (this.tbPassword.Text.Length != 0) connectionString += "PWD=" + this.tbPassword.Text + ";";

			_connectionString = connectionString.TrimEnd(';');
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// The string built when the user pressed OK; empty otherwise.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				return _connectionString;
			}
		}
	}
}
