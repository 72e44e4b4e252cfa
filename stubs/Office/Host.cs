// Stands in for the Excel program itself as the host of COM add-ins. "new ApplicationClass()"
// starts a host: it finds each registered add-in class by its ProgId (among the loaded assemblies,
// else in "<first part of the ProgId>.dll" beside this assembly or the add-in's own), creates it,
// calls OnConnection (the add-in sets COMAddIn.Object) and then OnStartupComplete; Quit() shuts
// them down. Like Excel, it registers itself and its open workbooks in the running-object table
// (RunningObjects.cs). Making the application Visible shows its window: the menu bar and the visible
// toolbars (clicking a button raises its Click) above the active sheet's cells.
// "mono Office.exe [workbook files] [button captions]" runs the host on its own (see Host).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
	public class ApplicationClass : Application
	{
		/// <summary>The ProgIds of the COM add-ins registered to load at start-up.</summary>
		internal static readonly List<string> RegisteredAddIns = new List<string> { "BIExcelTools.Connect" };

		public ApplicationClass()
		{
			RotCookie = RunningObjects.Register(this);
			// Excel reads which add-ins to load, and their LoadBehavior, from the registry; this
			// host loads every ProgId of the fixed RegisteredAddIns list, in list order.
			foreach (string progId in RegisteredAddIns)
			{
				Type type = FindAddIn(progId);
				if (type == null)
				{
					Console.Error.WriteLine("COM add-in '{0}' is registered but its class cannot be found.", progId);
					continue;
				}
				COMAddIn addIn = new COMAddIn(this, type, progId);
				COMAddIns.Items.Add(addIn);
				addIn.Load(ext_ConnectMode.ext_cm_Startup);
			}
			foreach (COMAddIn addIn in COMAddIns.Items)
			{
				try
				{
					addIn.StartupComplete();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("COM add-in '{0}' failed at start-up: {1}", addIn.ProgId, e);
				}
			}
		}

		private static readonly Dictionary<string, Type> Found = new Dictionary<string, Type>();

		/// <summary>The add-in class marked [ProgId(progId)], or null.</summary>
		internal static Type FindAddIn(string progId)
		{
			lock (Found)
			{
				Type type;
				if (Found.TryGetValue(progId, out type))
					return type;
				// Excel resolves a ProgId through its registry entries; here the first matching
				// [ProgId] class is used, searched first in a loaded assembly named by the part
				// before the first dot, then in that DLL beside this assembly, then in every
				// loaded assembly.
				string library = progId.Split('.')[0];
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					if (assembly.GetName().Name == library && (type = Search(assembly, progId)) != null)
						return Found[progId] = type;
				Assembly own = typeof(ApplicationClass).Assembly;
				foreach (string directory in new[] { Path.GetDirectoryName(own.Location), Path.GetDirectoryName(new Uri(own.CodeBase).LocalPath) })
				{
					string file = Path.Combine(directory, library + ".dll");
					if (File.Exists(file) && (type = Search(Assembly.LoadFrom(file), progId)) != null)
						return Found[progId] = type;
				}
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					if (!assembly.IsDynamic && (type = Search(assembly, progId)) != null)
						return Found[progId] = type;
				return null;
			}
		}

		private static Type Search(Assembly assembly, string progId)
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			foreach (Type type in types)
			{
				if (type == null || !type.IsClass || type.IsAbstract || !typeof(IDTExtensibility2).IsAssignableFrom(type))
					continue;
				ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
				if (attribute != null && attribute.Value == progId)
					return type;
			}
			return null;
		}
	}

	/// <summary>
	/// Runs the host on its own: opens the workbook files named (or a new workbook) and shows the
	/// window. Arguments that name no file are captions of toolbar buttons: the host then clicks
	/// them in turn, writes the active sheet's cells to standard output and shuts down.
	/// </summary>
	internal static class Host
	{
		[STAThread]
		private static void Main(string[] args)
		{
			ApplicationClass application = new ApplicationClass();
			List<string> captions = new List<string>();
			foreach (string arg in args)
				if (File.Exists(arg))
					application.Workbooks.Open(arg);
				else
					captions.Add(arg);
			if (application.Workbooks.Count == 0)
				application.Workbooks.Add();
			if (captions.Count == 0)
			{
				application.Visible = true;
				application.UserControl = true;
				System.Windows.Forms.Application.Run(application.Window);
				return;
			}
			foreach (string caption in captions)
				Click(application, caption);
			List<KeyValuePair<long, Cell>> cells = application.ActiveWorkbook.ActiveWorksheet.Snapshot();
			cells.Sort((a, b) => a.Key.CompareTo(b.Key));
			foreach (KeyValuePair<long, Cell> cell in cells)
				Console.WriteLine("{0}{1}\t{2}", Range.ColumnName((int)(cell.Key % 1024)), cell.Key / 1024, cell.Value.Value);
			application.Quit();
		}

		/// <summary>Clicks the button with this caption on the first toolbar that has one.</summary>
		private static void Click(Application application, string caption)
		{
			foreach (CommandBar bar in application.CommandBars)
				foreach (CommandBarControl control in bar.Controls)
					if (!bar.IsMenuBar && Changes.SameName(control.Caption, caption))
					{
						HostWindow.Execute(control);
						return;
					}
			Console.Error.WriteLine("No toolbar has a button '{0}'.", caption);
		}
	}

	/// <summary>The host's window: menu bar, toolbars, the active sheet's cells and its sheet tabs.</summary>
	internal class HostWindow : Form
	{
		private readonly Application _application;
		private readonly MenuStrip _menu = new MenuStrip();
		private readonly List<ToolStrip> _toolbars = new List<ToolStrip>();
		private readonly DataGridView _grid = new DataGridView();
		private readonly ToolStrip _tabs = new ToolStrip();
		private readonly Timer _timer = new Timer();
		private int _shown = -1;
		private bool _drawing;

		internal HostWindow(Application application)
		{
			_application = application;
			Size = new Size(900, 600);
			_grid.Dock = DockStyle.Fill;
			_grid.AllowUserToAddRows = false;
			_grid.AllowUserToDeleteRows = false;
			_grid.RowHeadersWidth = 60;
			_grid.CellClick += (s, e) => OnCellChosen();
			_grid.KeyUp += (s, e) => OnCellChosen();
			_grid.CellEndEdit += (s, e) => OnCellEdited(e.RowIndex, e.ColumnIndex);
			_tabs.Dock = DockStyle.Bottom;
			Controls.Add(_grid);
			Controls.Add(_tabs);
			Controls.Add(_menu);
			MainMenuStrip = _menu;
			_timer.Interval = 300;
			_timer.Tick += (s, e) => Redraw();
			_timer.Start();
			Shown += (s, e) => { _shown = -1; Redraw(); };
			FormClosed += (s, e) => { if (_application.Window == this) _application.Quit(); };
			Redraw();
		}

		/// <summary>The menu bar and toolbars of a new host, with the built-in commands this window offers.</summary>
		internal static void AddBuiltInBars(Application application, CommandBars bars)
		{
			CommandBar menu = bars.Add("Worksheet Menu Bar", MsoBarPosition.msoBarMenuBar, true, Missing.Value);
			menu.Visible = true;
			// Only File (four commands) and Format (AutoFormat) get items; the other popups stay
			// empty, unlike Excel's full menus.
			foreach (string caption in new[] { "&File", "&Edit", "&View", "&Insert", "F&ormat", "&Tools", "&Data", "&Window", "&Help" })
				menu.Controls.Add(MsoControlType.msoControlPopup).Caption = caption;
			CommandBarControls file = ((CommandBarPopup)menu.Controls["&File"]).Controls;
			file.Add().Caption = "&New";
			file[1].BuiltIn = () => application.Workbooks.Add();
			file.Add().Caption = "&Open...";
			file[2].BuiltIn = () =>
			{
				using (OpenFileDialog dialog = new OpenFileDialog())
					if (dialog.ShowDialog() == DialogResult.OK)
						application.Workbooks.Open(dialog.FileName);
			};
			file.Add().Caption = "&Close";
			file[3].BuiltIn = () => { if (application.ActiveWorkbook != null) application.ActiveWorkbook.Close(); };
			file.Add().Caption = "E&xit";
			file[4].BuiltIn = () => application.Quit();
			CommandBarControls format = ((CommandBarPopup)menu.Controls["F&ormat"]).Controls;
			format.Add().Caption = "&AutoFormat...";
			format[1].BuiltIn = () => AutoFormat(application);
			// These toolbars start without the buttons Excel gives them, and DrawBars skips a bar
			// with no controls, so they show only once an add-in adds some.
			bars.Add("Standard", MsoBarPosition.msoBarTop, false, Missing.Value).Visible = true;
			bars.Add("Formatting", MsoBarPosition.msoBarTop, false, Missing.Value).Visible = true;
		}

		/// <summary>Gives the header row of the table under the active cell a bold font.</summary>
		private static void AutoFormat(Application application)
		{
			Range cell = application.ActiveCell;
			if (cell == null)
				return;
			Worksheet sheet = cell.Worksheet;
			QueryTable query = sheet.QueryTables.Items.Find(t => t.Contains(cell.Row, cell.Column));
			PivotTable pivot = sheet.PivotTableList.Items.Find(t => t.Contains(cell.Row, cell.Column));
			// Excel's AutoFormat formats the whole current region; here the header row of a query
			// table, or the whole TableRange1 of a pivot table, under the active cell turns bold,
			// and elsewhere nothing changes.
			if (query != null)
				new Range(sheet, query.Top, query.Left, query.Top, query.Left + query.Columns - 1).Font.Bold = true;
			else if (pivot != null)
				pivot.TableRange1.Font.Bold = true;
		}

		private void Redraw()
		{
			if (_shown == Changes.Count || _drawing)
				return;
			_drawing = true;
			try
			{
				_shown = Changes.Count;
				// Only xlWait changes the pointer; xlIBeam and xlNorthwestArrow show the default
				// cursor, where Excel shows those shapes.
				Cursor = _application.Cursor == XlMousePointer.xlWait ? Cursors.WaitCursor : Cursors.Default;
				Workbook workbook = _application.ActiveWorkbook;
				Text = _application.Caption + (workbook == null ? string.Empty : " - " + workbook.Name);
				DrawBars();
				DrawTabs(workbook);
				DrawSheet(workbook == null ? null : workbook.ActiveWorksheet);
			}
			catch (InvalidOperationException)
			{
				_shown = -1; // a collection changed while drawn: draw again on the next tick
			}
			finally
			{
				_drawing = false;
			}
		}

		private void DrawBars()
		{
			_menu.Items.Clear();
			CommandBar menuBar = _application.CommandBars.ActiveMenuBar;
			if (menuBar != null)
				foreach (CommandBarControl control in menuBar.Controls)
					if (control.Visible)
						_menu.Items.Add(Item(control, true));
			foreach (ToolStrip strip in _toolbars)
				Controls.Remove(strip);
			_toolbars.Clear();
			foreach (CommandBar bar in _application.CommandBars)
			{
				if (bar.IsMenuBar || !bar.Visible || bar.Controls.Count == 0)
					continue;
				ToolStrip strip = new ToolStrip { Enabled = bar.Enabled, Text = bar.Name };
				foreach (CommandBarControl control in bar.Controls)
					if (control.Visible)
					{
						if (control.BeginGroup && strip.Items.Count > 0)
							strip.Items.Add(new ToolStripSeparator());
						strip.Items.Add(Item(control, false));
					}
				_toolbars.Add(strip);
				Controls.Add(strip);
				strip.BringToFront();
			}
			_grid.BringToFront();
			_menu.SendToBack();
		}

		private ToolStripItem Item(CommandBarControl control, bool inMenu)
		{
			CommandBarPopup popup = control as CommandBarPopup;
			_CommandBarButton button = control as _CommandBarButton;
			ToolStripItem item = inMenu || popup != null ? (ToolStripItem)new ToolStripMenuItem(control.Caption) : new ToolStripButton(control.Caption);
			item.ToolTipText = string.IsNullOrEmpty(control.TooltipText) ? control.Caption.Replace("&", "") : control.TooltipText;
			item.Enabled = control.Enabled;
			if (button != null && button.Face != null)
			{
				item.Image = button.Face;
				if (!inMenu && (button.Style == MsoButtonStyle.msoButtonIcon || button.Style == MsoButtonStyle.msoButtonAutomatic))
					item.DisplayStyle = ToolStripItemDisplayStyle.Image;
			}
			if (popup != null)
			{
				ToolStripMenuItem menuItem = (ToolStripMenuItem)item;
				foreach (CommandBarControl child in popup.Controls)
					if (child.Visible)
					{
						if (child.BeginGroup && menuItem.DropDownItems.Count > 0)
							menuItem.DropDownItems.Add(new ToolStripSeparator());
						menuItem.DropDownItems.Add(Item(child, true));
					}
			}
			else
				item.Click += (s, e) => Execute(control);
			return item;
		}

		/// <summary>A click runs the control; an error in an add-in's handler is reported, not raised.</summary>
		internal static void Execute(CommandBarControl control)
		{
			try
			{
				control.Execute();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("The command '{0}' failed: {1}", control.Caption.Replace("&", ""), e);
			}
		}

		private void DrawTabs(Workbook workbook)
		{
			_tabs.Items.Clear();
			if (workbook == null)
				return;
			// Excel gives each workbook its own window; here the other open workbooks appear as
			// bracketed tabs ahead of the sheet tabs.
			foreach (Workbook other in _application.Workbooks.Items)
				if (other != workbook)
				{
					Workbook target = other;
					_tabs.Items.Add(new ToolStripButton("[" + other.Name + "]", null, (s, e) => target.Activate()));
				}
			foreach (Worksheet sheet in workbook.Worksheets.Items)
			{
				Worksheet target = sheet;
				_tabs.Items.Add(new ToolStripButton(sheet.Name, null, (s, e) => target.Activate()) { Checked = sheet == workbook.ActiveWorksheet });
			}
		}

		private void DrawSheet(Worksheet sheet)
		{
			_grid.Rows.Clear();
			_grid.Columns.Clear();
			if (sheet == null)
				return;
			int rows = 30, columns = 10;
			List<KeyValuePair<long, Cell>> cells = sheet.Snapshot();
			foreach (KeyValuePair<long, Cell> entry in cells)
			{
				rows = Math.Max(rows, (int)(entry.Key / 1024) + 5);
				columns = Math.Max(columns, (int)(entry.Key % 1024) + 2);
			}
			rows = Math.Min(rows, Worksheet.MaxRows);
			columns = Math.Min(columns, Worksheet.MaxColumns);
			for (int column = 1; column <= columns; column++)
			{
				int width;
				_grid.Columns.Add(Range.ColumnName(column), Range.ColumnName(column));
				_grid.Columns[column - 1].SortMode = DataGridViewColumnSortMode.NotSortable;
				// A width of 0, which hides a column in Excel, still shows it here at 40 pixels; a
				// width of 12 gives 12 × 8 + 10 = 106 pixels, capped at 400.
				if (sheet.ColumnWidths.TryGetValue(column, out width))
					_grid.Columns[column - 1].Width = Math.Max(40, Math.Min(400, width * 8 + 10));
			}
			_grid.Rows.Add(rows);
			_grid.CellBorderStyle = sheet.DisplayGridlines ? DataGridViewCellBorderStyle.Single : DataGridViewCellBorderStyle.None;
			// The whole grid turns read-only, whereas Excel still lets unlocked cells of a
			// protected sheet be edited.
			_grid.ReadOnly = sheet.ProtectContents;
			for (int row = 1; row <= rows; row++)
				_grid.Rows[row - 1].HeaderCell.Value = row.ToString(CultureInfo.InvariantCulture);
			foreach (KeyValuePair<long, Cell> entry in cells)
			{
				int row = (int)(entry.Key / 1024), column = (int)(entry.Key % 1024);
				DataGridViewCell cell = _grid.Rows[row - 1].Cells[column - 1];
				cell.Value = entry.Value.Value;
				bool bold = true.Equals(entry.Value.Bold), italic = true.Equals(entry.Value.Italic);
				if (bold || italic)
					cell.Style.Font = new System.Drawing.Font(_grid.Font, (bold ? FontStyle.Bold : 0) | (italic ? FontStyle.Italic : 0));
			}
			if (sheet.ActiveCell.Row <= rows && sheet.ActiveCell.Column <= columns)
				_grid.CurrentCell = _grid.Rows[sheet.ActiveCell.Row - 1].Cells[sheet.ActiveCell.Column - 1];
		}

		private void OnCellChosen()
		{
			Workbook workbook = _application.ActiveWorkbook;
			if (_drawing || workbook == null || _grid.CurrentCell == null)
				return;
			workbook.ActiveWorksheet.ActiveCell = new Range(workbook.ActiveWorksheet, _grid.CurrentCell.RowIndex + 1, _grid.CurrentCell.ColumnIndex + 1, _grid.CurrentCell.RowIndex + 1, _grid.CurrentCell.ColumnIndex + 1);
		}

		private void OnCellEdited(int row, int column)
		{
			Workbook workbook = _application.ActiveWorkbook;
			if (workbook == null)
				return;
			object text = _grid.Rows[row].Cells[column].Value;
			double number;
			// Only text that parses as a number in the current culture becomes a number; entries
			// Excel would convert, such as percentages, dates or formulas, stay text here.
			try
			{
				((Range)workbook.ActiveWorksheet.Cells[row + 1, column + 1]).Value2 = text is string && double.TryParse((string)text, NumberStyles.Float, CultureInfo.CurrentCulture, out number) ? (object)number : text;
			}
			catch (COMException e)
			{
				MessageBox.Show(this, e.Message, Text);
			}
		}
	}
}
