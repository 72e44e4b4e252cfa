// Stands in for the OLE DB Data Link dialog (the MSDASC library's DataLinksClass): a small
// dialog that asks for the provider and the data source file and gives back an ADO connection
// with that connection string, or edits the string of the one passed in.
using System;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace MSDASC
{
	public class DataLinksClass
	{
		/// <summary>The OLE DB providers installed here (those the ADODB stand-in serves).</summary>
		internal static readonly string[] Providers = { "Microsoft.Jet.OLEDB.4.0" };

		/// <summary>The window that owns the dialog.</summary>
		public int hWnd { get; set; }

		/// <summary>A new ADODB.Connection with the string built in the dialog, or null when cancelled.</summary>
		public object PromptNew()
		{
			DbConnectionStringBuilder keys = new DbConnectionStringBuilder();
			if (!Prompt(keys))
				return null;
			ADODB.Connection connection = new ADODB.Connection();
			connection.ConnectionString = Build(keys);
			return connection;
		}

		/// <summary>
		/// Shows the dialog filled from the ADODB.Connection's string and, on OK, sets the edited
		/// string on it. A string whose provider is not installed here cannot be edited.
		/// </summary>
		public bool PromptEdit(ref object pADOConnection)
		{
			ADODB.Connection connection = pADOConnection as ADODB.Connection;
			if (connection == null)
				throw new ArgumentException("The object to edit is not an ADO Connection.", "pADOConnection");
			DbConnectionStringBuilder keys = new DbConnectionStringBuilder();
			try
			{
				keys.ConnectionString = connection.ConnectionString;
			}
			catch (ArgumentException e)
			{
				throw new COMException("Initialization string is not in the OLE DB format. " + e.Message, unchecked((int)0x80040E73));
			}
			object provider;
			if (keys.TryGetValue("Provider", out provider) && Array.IndexOf(Providers, Convert.ToString(provider, CultureInfo.InvariantCulture).Trim()) < 0)
				throw new COMException("Initialization string names a provider that is not installed: " + provider, unchecked((int)0x80040154));
			if (!Prompt(keys))
				return false;
			connection.ConnectionString = Build(keys);
			return true;
		}

		private bool Prompt(DbConnectionStringBuilder keys)
		{
			using (DataLinkDialog dialog = new DataLinkDialog(keys))
			{
				Control owner = hWnd == 0 ? null : Control.FromHandle(new IntPtr(hWnd));
				return (owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner)) == DialogResult.OK;
			}
		}

		/// <summary>"Provider=...;Data Source=..." followed by the string's other keys.</summary>
		private static string Build(DbConnectionStringBuilder keys)
		{
			StringBuilder text = new StringBuilder();
			DbConnectionStringBuilder.AppendKeyValuePair(text, "Provider", Convert.ToString(keys["Provider"], CultureInfo.InvariantCulture));
			text.Append(';');
			DbConnectionStringBuilder.AppendKeyValuePair(text, "Data Source", Convert.ToString(keys["Data Source"], CultureInfo.InvariantCulture));
			foreach (string key in keys.Keys)
			{
				if (string.Equals(key, "Provider", StringComparison.OrdinalIgnoreCase) || string.Equals(key, "Data Source", StringComparison.OrdinalIgnoreCase))
					continue;
				text.Append(';');
				DbConnectionStringBuilder.AppendKeyValuePair(text, CultureInfo.InvariantCulture.TextInfo.ToTitleCase(key), Convert.ToString(keys[key], CultureInfo.InvariantCulture));
			}
			return text.ToString();
		}
	}

	/// <summary>The dialog: provider, data source file (with Browse), OK and Cancel.</summary>
	internal class DataLinkDialog : Form
	{
		private readonly DbConnectionStringBuilder _keys;
		private readonly ComboBox _provider = new ComboBox();
		private readonly TextBox _dataSource = new TextBox();

		internal DataLinkDialog(DbConnectionStringBuilder keys)
		{
			_keys = keys;
			Text = "Data Link Properties";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(440, 150);

			Label providerLabel = new Label { Text = "&Provider:", Location = new Point(12, 15), AutoSize = true };
			_provider.DropDownStyle = ComboBoxStyle.DropDownList;
			_provider.Items.AddRange(DataLinksClass.Providers);
			_provider.SetBounds(110, 12, 318, 21);
			object value;
			_provider.SelectedIndex = keys.TryGetValue("Provider", out value) ? Math.Max(0, Array.IndexOf(DataLinksClass.Providers, Convert.ToString(value, CultureInfo.InvariantCulture).Trim())) : 0;

			Label dataSourceLabel = new Label { Text = "&Data source:", Location = new Point(12, 49), AutoSize = true };
			_dataSource.SetBounds(110, 46, 230, 21);
			_dataSource.Text = keys.TryGetValue("Data Source", out value) ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
			Button browse = new Button { Text = "&Browse...", DialogResult = DialogResult.None };
			browse.SetBounds(348, 44, 80, 25);
			browse.Click += (s, e) => Browse();

			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			ok.SetBounds(266, 110, 75, 25);
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			cancel.SetBounds(353, 110, 75, 25);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.AddRange(new Control[] { providerLabel, _provider, dataSourceLabel, _dataSource, browse, ok, cancel });
			FormClosing += OnClosing;
		}

		private void Browse()
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Database files (*.mdb)|*.mdb|All files (*.*)|*.*";
				dialog.FileName = _dataSource.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
					_dataSource.Text = dialog.FileName;
			}
		}

		/// <summary>OK needs a data source; it then stores the choices in the keys.</summary>
		private void OnClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult != DialogResult.OK)
				return;
			if (_dataSource.Text.Trim().Length == 0)
			{
				MessageBox.Show(this, "Enter the data source file.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				e.Cancel = true;
				return;
			}
			_keys["Provider"] = _provider.SelectedItem;
			_keys["Data Source"] = _dataSource.Text.Trim();
		}
	}
}
