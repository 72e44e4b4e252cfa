// Stands in for the Excel object library (Microsoft.Office.Interop.Excel): the application with
// its workbooks, worksheets, windows and page setup, all kept in memory. Workbooks.Open reads a
// workbook file in a plain XML format of its own (see WorkbookFile); the host start-up and its
// window are in Host.cs, cells and ranges in Range.cs, query and pivot tables in Tables.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
	public class Application
	{
		private readonly Workbooks _workbooks;
		private readonly CommandBars _commandBars = new CommandBars();
		private readonly COMAddIns _addIns = new COMAddIns();
		private XlMousePointer _cursor = XlMousePointer.xlDefault;
		private bool _visible;
		internal Workbook Active;
		internal readonly Dictionary<string, int> Counters = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		internal HostWindow Window;
		internal int RotCookie;

		internal Application()
		{
			_workbooks = new Workbooks(this);
			Caption = "Excel";
			DisplayAlerts = true;
			ScreenUpdating = true;
			HostWindow.AddBuiltInBars(this, _commandBars);
		}

		/// <summary>
		/// This stub always gives "11.0", whatever is running; Excel's Version gives the version of
		/// the Excel application that answers the call.
		/// </summary>
		public string Version { get { return "11.0"; } }
		public string Caption { get; set; }
		public bool DisplayAlerts { get; set; }
		public bool ScreenUpdating { get; set; }
		public bool UserControl { get; set; }
		public Workbooks Workbooks { get { return _workbooks; } }
		public CommandBars CommandBars { get { return _commandBars; } }
		public COMAddIns COMAddIns { get { return _addIns; } }
		public Workbook ActiveWorkbook { get { return Active; } }
		public object ActiveSheet { get { return Active == null ? null : Active.ActiveSheet; } }
		public Sheets Sheets { get { return Active == null ? null : Active.Worksheets; } }
		public Window ActiveWindow { get { return Active == null ? null : new Window(Active); } }

		/// <summary>The active cell of the active sheet; null when no workbook is open.</summary>
		public Range ActiveCell
		{
			get { return Active == null ? null : Active.ActiveWorksheet.ActiveCell; }
		}

		public Range Columns
		{
			get
			{
				if (Active == null)
					throw new COMException("Method 'Columns' of object '_Application' failed", unchecked((int)0x800A03EC));
				return Active.ActiveWorksheet.Columns;
			}
		}

		public XlMousePointer Cursor
		{
			get { return _cursor; }
			set { _cursor = value; Changes.Touch(); }
		}

		/// <summary>Showing the host shows its window (created on the calling thread).</summary>
		public bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				if (value && Window == null)
					Window = new HostWindow(this);
				if (Window != null && !Window.IsDisposed)
				{
					if (value)
					{
						Window.Show();
						Window.Activate();
					}
					else
						Window.Hide();
				}
			}
		}

		/// <summary>The handle of the host window, 0 while it has none.</summary>
		public int Hwnd
		{
			get { return Window != null && !Window.IsDisposed && Window.IsHandleCreated ? Window.Handle.ToInt32() : 0; }
		}

		/// <summary>Shuts the add-ins down, closes every workbook and the window.</summary>
		public void Quit()
		{
			foreach (COMAddIn addIn in _addIns.Items)
			{
				if (!addIn.Connect)
					continue;
				try
				{
					addIn.Unload(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("COM add-in '{0}' failed to shut down: {1}", addIn.ProgId, e);
				}
			}
			// Workbooks are closed here with no save prompt, whatever DisplayAlerts says, and
			// nothing is written; Excel, with DisplayAlerts true, asks whether to save each
			// changed workbook before it quits.
			while (_workbooks.Items.Count > 0)
				_workbooks.Items[0].Close();
			RunningObjects.Revoke(ref RotCookie);
			_visible = false;
			if (Window != null && !Window.IsDisposed)
				Window.Dispose();
			Window = null;
		}

		/// <summary>
		/// Runs a macro of an open workbook. There is no VBA engine in this host: a macro that
		/// exists cannot run, and one that does not is reported as missing.
		/// </summary>
		public object Run(object Macro, [Optional] object Arg1, [Optional] object Arg2, [Optional] object Arg3, [Optional] object Arg4,
			[Optional] object Arg5, [Optional] object Arg6, [Optional] object Arg7, [Optional] object Arg8, [Optional] object Arg9,
			[Optional] object Arg10, [Optional] object Arg11, [Optional] object Arg12, [Optional] object Arg13, [Optional] object Arg14,
			[Optional] object Arg15, [Optional] object Arg16, [Optional] object Arg17, [Optional] object Arg18, [Optional] object Arg19,
			[Optional] object Arg20, [Optional] object Arg21, [Optional] object Arg22, [Optional] object Arg23, [Optional] object Arg24,
			[Optional] object Arg25, [Optional] object Arg26, [Optional] object Arg27, [Optional] object Arg28, [Optional] object Arg29)
		{
			// Arg1 to Arg29 are ignored in this stub, and no macro ever runs or returns a value;
			// Excel runs the named macro with those arguments and returns its result.
			string macro = Convert.ToString(Macro, CultureInfo.InvariantCulture);
			foreach (Workbook workbook in _workbooks.Items)
				foreach (Vbe.Interop.VBComponent component in workbook.VBProject.VBComponents.Items)
					if (component.CodeModule.Text.IndexOf("Sub " + macro + "(", StringComparison.OrdinalIgnoreCase) >= 0)
						throw new COMException("The macro '" + macro + "' cannot be run: macros are disabled in this host.", unchecked((int)0x800A03EC));
			throw new COMException("The macro '" + macro + "' cannot be found.", unchecked((int)0x800A03EC));
		}

		/// <summary>The next number of a session-wide series (Book1, Book2, ...; Sheet4, ...).</summary>
		internal int Next(string series)
		{
			int n;
			Counters.TryGetValue(series, out n);
			Counters[series] = ++n;
			return n;
		}
	}

	public class Workbooks : IEnumerable
	{
		private readonly Application _application;
		internal readonly List<Workbook> Items = new List<Workbook>();

		internal Workbooks(Application application) { _application = application; }

		public int Count { get { return Items.Count; } }

		public Workbook this[object Index]
		{
			get
			{
				if (Index is int && (int)Index >= 1 && (int)Index <= Items.Count)
					return Items[(int)Index - 1];
				Workbook found = Items.Find(w => string.Equals(w.Name, Convert.ToString(Index, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase));
				if (found == null)
					throw Sheets.BadIndex();
				return found;
			}
		}

		/// <summary>A new workbook of three sheets, or a copy of a template file.</summary>
		public Workbook Add([Optional] object Template)
		{
			Workbook workbook;
			if (Template is string)
			{
				string path = WorkbookFile.Normalize((string)Template);
				string name = Path.GetFileNameWithoutExtension(path);
				workbook = WorkbookFile.Read(_application, path, name + _application.Next(name), string.Empty);
			}
			else
			{
				workbook = new Workbook(_application, "Book" + _application.Next("Book"), string.Empty);
				int sheets = Changes.IsMissing(Template) ? 3 : 1;
				for (int i = 1; i <= sheets; i++)
					workbook.Worksheets.Insert(new Worksheet(workbook, "Sheet" + i), i - 1);
			}
			return Attach(workbook);
		}

		/// <summary>
		/// Opens a workbook file; an open one is activated. A template (.xlt) opens as a new
		/// workbook based on it unless Editable is true.
		/// </summary>
		public Workbook Open(string Filename, [Optional] object UpdateLinks, [Optional] object ReadOnly, [Optional] object Format,
			[Optional] object Password, [Optional] object WriteResPassword, [Optional] object IgnoreReadOnlyRecommended,
			[Optional] object Origin, [Optional] object Delimiter, [Optional] object Editable, [Optional] object Notify,
			[Optional] object Converter, [Optional] object AddToMru, [Optional] object Local, [Optional] object CorruptLoad)
		{
			// Of the optional arguments only ReadOnly and Editable are used here; UpdateLinks,
			// Password, Format, Delimiter and the rest are ignored, while Excel uses them to open
			// protected, delimited or linked files.
			string path = Path.GetFullPath(WorkbookFile.Normalize(Filename));
			Workbook open = Items.Find(w => w.FullName == path);
			if (open != null)
			{
				open.Activate();
				return open;
			}
			bool template = Path.GetExtension(path).StartsWith(".xlt", StringComparison.OrdinalIgnoreCase);
			if (template && (Changes.IsMissing(Editable) || !Convert.ToBoolean(Editable)))
				return Add(path);
			Workbook workbook = WorkbookFile.Read(_application, path, Path.GetFileName(path), path);
			workbook.ReadOnly = !Changes.IsMissing(ReadOnly) && Convert.ToBoolean(ReadOnly);
			return Attach(workbook);
		}

		private Workbook Attach(Workbook workbook)
		{
			Items.Add(workbook);
			workbook.RotCookie = RunningObjects.Register(workbook);
			workbook.Activate();
			return workbook;
		}

		public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
	}

	public class Workbook
	{
		private readonly Application _application;
		private readonly Sheets _sheets;
		private readonly PivotCaches _pivotCaches = new PivotCaches();
		private readonly Vbe.Interop.VBProject _project = new Vbe.Interop.VBProject();
		internal Worksheet ActiveWorksheet;
		internal int RotCookie;

		internal Workbook(Application application, string name, string fullName)
		{
			_application = application;
			_sheets = new Sheets(this);
			Name = name;
			FullName = fullName.Length > 0 ? fullName : name;
		}

		public Application Application { get { return _application; } }
		public string Name { get; private set; }
		public string FullName { get; private set; }
		public bool ReadOnly { get; internal set; }
		public Sheets Worksheets { get { return _sheets; } }
		public Sheets Sheets { get { return _sheets; } }
		public object ActiveSheet { get { return ActiveWorksheet; } }
		public Vbe.Interop.VBProject VBProject { get { return _project; } }
		public PivotCaches PivotCaches() { return _pivotCaches; }

		public void Activate()
		{
			_application.Active = this;
			Changes.Touch();
		}

		public void Close([Optional] object SaveChanges, [Optional] object Filename, [Optional] object RouteWorkbook)
		{
			// SaveChanges, Filename and RouteWorkbook are ignored in this stub, so closing never
			// writes a file; Excel saves the workbook, under Filename when one is given, if
			// SaveChanges is true.
			_application.Workbooks.Items.Remove(this);
			RunningObjects.Revoke(ref RotCookie);
			if (_application.Active == this)
				_application.Active = _application.Workbooks.Items.Count > 0 ? _application.Workbooks.Items[_application.Workbooks.Items.Count - 1] : null;
			Changes.Touch();
		}
	}

	public class Sheets : IEnumerable
	{
		private readonly Workbook _workbook;
		internal readonly List<Worksheet> Items = new List<Worksheet>();

		internal Sheets(Workbook workbook) { _workbook = workbook; }

		internal static COMException BadIndex()
		{
			return new COMException("Invalid index.", unchecked((int)0x8002000B));
		}

		public int Count { get { return Items.Count; } }

		/// <summary>A sheet by 1-based index or by name.</summary>
		public object this[object Index]
		{
			get
			{
				if (Index is int)
				{
					if ((int)Index < 1 || (int)Index > Items.Count)
						throw BadIndex();
					return Items[(int)Index - 1];
				}
				Worksheet found = Find(Convert.ToString(Index, CultureInfo.InvariantCulture));
				if (found == null)
					throw BadIndex();
				return found;
			}
		}

		/// <summary>Adds Count new sheets before Before or after After (default: before the active sheet); the last added is activated and returned.</summary>
		public object Add([Optional] object Before, [Optional] object After, [Optional] object Count, [Optional] object Type)
		{
			// Excel's Sheets.Add also adds chart and macro sheets chosen by Type; this stub
			// accepts only worksheets and throws for any other Type.
			if (!Changes.IsMissing(Type) && Convert.ToInt32(Type) != (int)XlSheetType.xlWorksheet)
				throw new COMException("Only worksheets can be added in this host.", unchecked((int)0x800A03EC));
			int position;
			if (Before is Worksheet)
				position = Items.IndexOf((Worksheet)Before);
			else if (After is Worksheet)
				position = Items.IndexOf((Worksheet)After) + 1;
			else
				position = _workbook.ActiveWorksheet == null ? 0 : Items.IndexOf(_workbook.ActiveWorksheet);
			if (position < 0)
				throw BadIndex();
			int count = Changes.IsMissing(Count) ? 1 : Convert.ToInt32(Count);
			Worksheet sheet = null;
			for (int i = 0; i < count; i++)
			{
				string name;
				do
					name = "Sheet" + _workbook.Application.Next(_workbook.FullName + "/Sheet");
				while (Find(name) != null);
				sheet = new Worksheet(_workbook, name);
				Insert(sheet, position++);
			}
			sheet.Activate();
			return sheet;
		}

		internal void Insert(Worksheet sheet, int position)
		{
			Items.Insert(position, sheet);
			if (_workbook.ActiveWorksheet == null)
				_workbook.ActiveWorksheet = sheet;
			// New workbooks number their next sheet after the ones they start with.
			int n;
			if (sheet.Name.StartsWith("Sheet") && int.TryParse(sheet.Name.Substring(5), out n))
			{
				string series = _workbook.FullName + "/Sheet";
				int last;
				if (!_workbook.Application.Counters.TryGetValue(series, out last) || last < n)
					_workbook.Application.Counters[series] = n;
			}
			Changes.Touch();
		}

		internal Worksheet Find(string name)
		{
			return Items.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
	}

	public class Window
	{
		private readonly Workbook _workbook;
		internal Window(Workbook workbook) { _workbook = workbook; }

		/// <summary>Grid lines of the sheet the window shows at the time of the call.</summary>
		public bool DisplayGridlines
		{
			get { return _workbook.ActiveWorksheet.DisplayGridlines; }
			set { _workbook.ActiveWorksheet.DisplayGridlines = value; Changes.Touch(); }
		}
	}

	/// <summary>Print settings: kept as they are set.</summary>
	public class PageSetup
	{
		public XlPageOrientation Orientation { get; set; } = XlPageOrientation.xlPortrait;
		public object FitToPagesWide { get; set; } = 1;
		public object FitToPagesTall { get; set; } = 1;
		public string PrintTitleRows { get; set; } = string.Empty;
		public string PrintTitleColumns { get; set; } = string.Empty;
		public string PrintArea { get; set; } = string.Empty;
	}

	/// <summary>
	/// The workbook file format of this host: an XML document
	/// &lt;workbook&gt;&lt;sheet name="..." protected="true|false"&gt;&lt;cell ref="A1" type="number|text"&gt;value&lt;/cell&gt;...&lt;/sheet&gt;...&lt;/workbook&gt;.
	/// </summary>
	internal static class WorkbookFile
	{
		/// <summary>Paths written with Windows separators name the same file here.</summary>
		internal static string Normalize(string path)
		{
			return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
		}

		internal static Workbook Read(Application application, string path, string name, string fullName)
		{
			XmlDocument document = new XmlDocument();
			try
			{
				document.Load(path);
			}
			catch (Exception e)
			{
				if (e is FileNotFoundException || e is DirectoryNotFoundException)
					throw new COMException("'" + path + "' could not be found.", unchecked((int)0x800A03EC));
				throw new COMException("'" + path + "' is not in a recognizable format. " + e.Message, unchecked((int)0x800A03EC));
			}
			if (document.DocumentElement.Name != "workbook")
				throw new COMException("'" + path + "' is not in a recognizable format.", unchecked((int)0x800A03EC));
			Workbook workbook = new Workbook(application, name, fullName);
			foreach (XmlElement sheetElement in document.DocumentElement.SelectNodes("sheet"))
			{
				Worksheet sheet = new Worksheet(workbook, sheetElement.GetAttribute("name"));
				foreach (XmlElement cell in sheetElement.SelectNodes("cell"))
				{
					int row, column;
					Range.ParseCell(cell.GetAttribute("ref"), out row, out column);
					object value = cell.GetAttribute("type") == "number" ? (object)double.Parse(cell.InnerText, CultureInfo.InvariantCulture) : cell.InnerText;
					sheet.Put(row, column, value);
				}
				sheet.ProtectContents = sheetElement.GetAttribute("protected") == "true";
				workbook.Worksheets.Insert(sheet, workbook.Worksheets.Count);
			}
			if (workbook.Worksheets.Count == 0)
				throw new COMException("'" + path + "' holds no sheets.", unchecked((int)0x800A03EC));
			return workbook;
		}
	}
}
