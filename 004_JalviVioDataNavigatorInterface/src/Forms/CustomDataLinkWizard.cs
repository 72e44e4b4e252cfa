/*
 * Parses an existing ODBC connection string into separate text boxes and, on OK, puts the
 * non-empty boxes back together as the string exposed through ConnectionString. Parsing splits
 * attributes in a brace-aware way, matches keys without regard to case, and accepts either DBQ or
 * DATABASE for the database box. Building writes that box under the key chosen from the provider
 * in the constructor. Only five keys are read back, so any other attribute in the original string
 * is dropped from the result.
 */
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
		private System.Windows.Forms.Label lDriver;
		private System.Windows.Forms.Label lDsn;
		private System.Windows.Forms.Label lDatabase;
		private System.Windows.Forms.Label lUserName;
		private System.Windows.Forms.Label lPassword;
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

			// The key is chosen here but used only when building, so a CSV string that held
			// DATABASE comes back with DBQ.
			if (dataSourceProvider == DataSourceProvider.CsvFiles)
			{
				_databaseKey = "DBQ";
			}

			if (existingConnectionString != null)
			{
				foreach (string attribute in SplitAttributes(existingConnectionString))
				{
					int index = attribute.IndexOf('=');

					// This skips any piece with no '=' or with an empty key, such as the empty
					// piece left after a trailing ';'.
					if (index > 0)
					{
						string key = attribute.Substring(0, index).Trim().ToUpperInvariant();
						string value = attribute.Substring(index + 1).Trim();

						if (key == "DRIVER")
						{
							// The braces are stripped for display and bOK_Click adds them back, so
							// 'Driver={X}' keeps the same form.
							this.tbDriver.Text = value.Trim('{', '}');
						}
						else if (key == "DSN")
						{
							this.tbDsn.Text = value;
						}
						else if (key == "DBQ" || key == "DATABASE")
						{
							this.tbDatabase.Text = value;
						}
						else if (key == "UID")
						{
							this.tbUserName.Text = value;
						}
						else if (key == "PWD")
						{
							this.tbPassword.Text = value;
						}
					}
				}
			}
		}

		private void InitializeComponent()
		{
			this.lDriver = new Label();
			this.tbDriver = new TextBox();
			this.lDsn = new Label();
			this.tbDsn = new TextBox();
			this.lDatabase = new Label();
			this.tbDatabase = new TextBox();
			this.lUserName = new Label();
			this.tbUserName = new TextBox();
			this.lPassword = new Label();
			this.tbPassword = new TextBox();
			this.bOK = new Button();
			this.bCancel = new Button();
			this.SuspendLayout();
			// 
			// lDriver
			// 
			this.lDriver.Location = new Point(12, 15);
			this.lDriver.Name = "lDriver";
			this.lDriver.Size = new Size(150, 20);
			this.lDriver.Text = "ODBC &Driver:";
			// 
			// tbDriver
			// 
			this.tbDriver.Location = new Point(165, 12);
			this.tbDriver.Name = "tbDriver";
			this.tbDriver.Size = new Size(255, 20);
			this.tbDriver.TabIndex = 0;
			// 
			// lDsn
			// 
			this.lDsn.Location = new Point(12, 45);
			this.lDsn.Name = "lDsn";
			this.lDsn.Size = new Size(150, 20);
			this.lDsn.Text = "Data Source &Name (DSN):";
			// 
			// tbDsn
			// 
			this.tbDsn.Location = new Point(165, 42);
			this.tbDsn.Name = "tbDsn";
			this.tbDsn.Size = new Size(255, 20);
			this.tbDsn.TabIndex = 1;
			// 
			// lDatabase
			// 
			this.lDatabase.Location = new Point(12, 75);
			this.lDatabase.Name = "lDatabase";
			this.lDatabase.Size = new Size(150, 20);
			this.lDatabase.Text = "Data&base / Folder:";
			// 
			// tbDatabase
			// 
			this.tbDatabase.Location = new Point(165, 72);
			this.tbDatabase.Name = "tbDatabase";
			this.tbDatabase.Size = new Size(255, 20);
			this.tbDatabase.TabIndex = 2;
			// 
			// lUserName
			// 
			this.lUserName.Location = new Point(12, 105);
			this.lUserName.Name = "lUserName";
			this.lUserName.Size = new Size(150, 20);
			this.lUserName.Text = "&User Name:";
			// 
			// tbUserName
			// 
			this.tbUserName.Location = new Point(165, 102);
			this.tbUserName.Name = "tbUserName";
			this.tbUserName.Size = new Size(255, 20);
			this.tbUserName.TabIndex = 3;
			// 
			// lPassword
			// 
			this.lPassword.Location = new Point(12, 135);
			this.lPassword.Name = "lPassword";
			this.lPassword.Size = new Size(150, 20);
			this.lPassword.Text = "&Password:";
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new Point(165, 132);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new Size(255, 20);
			this.tbPassword.TabIndex = 4;
			// 
			// bOK
			// 
			this.bOK.Location = new Point(264, 170);
			this.bOK.Name = "bOK";
			this.bOK.TabIndex = 5;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = DialogResult.Cancel;
			this.bCancel.Location = new Point(345, 170);
			this.bCancel.Name = "bCancel";
			this.bCancel.TabIndex = 6;
			this.bCancel.Text = "&Cancel";
			// 
			// CustomDataLinkWizard
			// 
			this.AcceptButton = this.bOK;
			this.CancelButton = this.bCancel;
			this.ClientSize = new Size(432, 205);
			this.Controls.Add(this.lDriver);
			this.Controls.Add(this.tbDriver);
			this.Controls.Add(this.lDsn);
			this.Controls.Add(this.tbDsn);
			this.Controls.Add(this.lDatabase);
			this.Controls.Add(this.tbDatabase);
			this.Controls.Add(this.lUserName);
			this.Controls.Add(this.tbUserName);
			this.Controls.Add(this.lPassword);
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.bCancel);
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

			// The loop runs one step past the end so the last piece is added without needing a
			// separator. 'A=1;B=2' gives 'A=1' and 'B=2', while 'A=1;' gives 'A=1' and an empty
			// piece.
			for (int i = 0; i <= connectionString.Length; i++)
			{
				if (i == connectionString.Length || (connectionString[i] == ';' && depth == 0))
				{
					attributes.Add(connectionString.Substring(start, i - start));
					start = i + 1;
				}
				else if (connectionString[i] == '{')
				{
					depth++;
				}
				else if (connectionString[i] == '}' && depth > 0)
				{
					depth--;
				}
			}

			return (string[])attributes.ToArray(typeof(string));
		}

		private void bOK_Click(object sender, System.EventArgs e)
		{
			string connectionString = string.Empty;

			// Keys are always written in the order DSN, Driver, database, UID, PWD, whatever their
			// order was in the original string. The user name and password are not trimmed, so
			// their spaces are kept.
			if (this.tbDsn.Text.Trim().Length != 0)
			{
				connectionString += "DSN=" + this.tbDsn.Text.Trim() + ";";
			}
			if (this.tbDriver.Text.Trim().Length != 0)
			{
				connectionString += "Driver={" + this.tbDriver.Text.Trim() + "};";
			}
			if (this.tbDatabase.Text.Trim().Length != 0)
			{
				connectionString += _databaseKey + "=" + this.tbDatabase.Text.Trim() + ";";
			}
			if (this.tbUserName.Text.Length != 0)
			{
				connectionString += "UID=" + this.tbUserName.Text + ";";
			}
			if (this.tbPassword.Text.Length != 0)
			{
				connectionString += "PWD=" + this.tbPassword.Text + ";";
			}

			// Every part ends with ';', so dropping the last one gives, for example,
			// 'DSN=x;UID=y'. If all boxes are empty the result is an empty string.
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
