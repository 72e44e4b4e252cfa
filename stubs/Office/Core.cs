// Stands in for the Office shared object library (Microsoft.Office.Core): command bars with
// their buttons and popups, kept in memory by the host, and the host's list of COM add-ins.
// A button's Click is raised by Execute() (the host window calls it when the button is clicked).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Extensibility;

namespace Microsoft.Office.Core
{
	/// <summary>Counts changes to the host's objects so that its window knows when to redraw.</summary>
	internal static class Changes
	{
		private static int _count;
		internal static int Count { get { return _count; } }
		internal static void Touch() { Interlocked.Increment(ref _count); }

		/// <summary>Office answers an unknown name or index with E_INVALIDARG, an ArgumentException in .NET.</summary>
		internal static ArgumentException NotFound(object index)
		{
			return new ArgumentException("The value '" + index + "' was not found in the collection.");
		}

		/// <summary>Captions and names match without their '&amp;' accelerator marks and case.</summary>
		internal static bool SameName(string a, string b)
		{
			return string.Equals((a ?? "").Replace("&", ""), (b ?? "").Replace("&", ""), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>An item by name (see SameName) or 1-based index; NotFound when there is none.</summary>
		internal static T Find<T>(List<T> items, object index, Func<T, string> name)
		{
			if (index is int)
			{
				int i = (int)index;
				if (i >= 1 && i <= items.Count)
					return items[i - 1];
			}
			else
			{
				foreach (T item in items)
					if (SameName(name(item), Convert.ToString(index)))
						return item;
			}
			throw NotFound(index);
		}

		internal static bool IsMissing(object value)
		{
			return value == null || value is System.Reflection.Missing;
		}
	}

	public class CommandBars : IEnumerable
	{
		internal readonly List<CommandBar> Items = new List<CommandBar>();

		public int Count { get { return Items.Count; } }

		/// <summary>A bar by name or 1-based index; ArgumentException when there is none.</summary>
		public CommandBar this[object Index]
		{
			get { return Changes.Find(Items, Index, bar => bar.Name); }
		}

		/// <summary>The menu bar shown at the top of the host window.</summary>
		public CommandBar ActiveMenuBar
		{
			get { return Items.Find(bar => bar.IsMenuBar && bar.Visible); }
		}

		public CommandBar Add([Optional] object Name, [Optional] object Position, [Optional] object MenuBar, [Optional] object Temporary)
		{
			string name = Changes.IsMissing(Name) ? "Custom " + (Items.Count + 1) : Convert.ToString(Name);
			if (Items.Exists(b => Changes.SameName(b.Name, name)))
				throw new ArgumentException("A toolbar named '" + name + "' already exists.");
			CommandBar bar = new CommandBar(this, name, !Changes.IsMissing(MenuBar) && Convert.ToBoolean(MenuBar));
			if (!Changes.IsMissing(Position))
				bar.Position = (MsoBarPosition)Convert.ToInt32(Position);
			bar.Visible = false;
			Items.Add(bar);
			Changes.Touch();
			return bar;
		}

		public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
	}

	public class CommandBar
	{
		private readonly CommandBars _bars;
		private readonly CommandBarControls _controls;
		private bool _visible = true, _enabled = true;

		internal CommandBar(CommandBars bars, string name, bool isMenuBar)
		{
			_bars = bars;
			Name = name;
			IsMenuBar = isMenuBar;
			Position = isMenuBar ? MsoBarPosition.msoBarMenuBar : MsoBarPosition.msoBarTop;
			_controls = new CommandBarControls { Bars = bars };
		}

		internal bool IsMenuBar { get; private set; }
		public string Name { get; set; }
		public MsoBarPosition Position { get; set; }
		public CommandBarControls Controls { get { return _controls; } }
		public bool Visible { get { return _visible; } set { _visible = value; Changes.Touch(); } }
		public bool Enabled { get { return _enabled; } set { _enabled = value; Changes.Touch(); } }

		public void Delete()
		{
			_bars.Items.Remove(this);
			Changes.Touch();
		}
	}

	public class CommandBarControls : IEnumerable
	{
		internal readonly List<CommandBarControl> Items = new List<CommandBarControl>();
		internal CommandBars Bars;

		public int Count { get { return Items.Count; } }

		/// <summary>A control by caption or 1-based index; ArgumentException when there is none.</summary>
		public CommandBarControl this[object Index]
		{
			get { return Changes.Find(Items, Index, control => control.Caption); }
		}

		/// <summary>Adds a button (the default) or a popup, before the 1-based index Before or at the end.</summary>
		public CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary)
		{
			MsoControlType type = Changes.IsMissing(Type) ? MsoControlType.msoControlButton : (MsoControlType)Convert.ToInt32(Type);
			CommandBarControl control;
			if (type == MsoControlType.msoControlButton)
				control = new CommandBarButton();
			else if (type == MsoControlType.msoControlPopup)
				control = new CommandBarPopup();
			else
				throw new ArgumentException("Control type " + type + " is not supported.");
			if (!Changes.IsMissing(Parameter))
				control.Parameter = Convert.ToString(Parameter);
			int before = Changes.IsMissing(Before) ? Items.Count + 1 : Convert.ToInt32(Before);
			if (before < 1 || before > Items.Count + 1)
				throw Changes.NotFound(Before);
			control.Parent = this;
			if (control is CommandBarPopup)
				((CommandBarPopup)control).Controls.Bars = Bars;
			Items.Insert(before - 1, control);
			Changes.Touch();
			return control;
		}

		public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
	}

	public class CommandBarControl
	{
		private string _caption = string.Empty;
		private bool _visible = true;
		internal CommandBarControls Parent;
		/// <summary>What a built-in control of the host does when executed.</summary>
		internal Action BuiltIn;

		public string Caption { get { return _caption; } set { _caption = value ?? string.Empty; Changes.Touch(); } }
		public string TooltipText { get; set; }
		public string Tag { get; set; }
		public string Parameter { get; set; }
		public bool BeginGroup { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Visible { get { return _visible; } set { _visible = value; Changes.Touch(); } }

		/// <summary>1-based position among the parent's controls.</summary>
		public int Index { get { return Parent == null ? 0 : Parent.Items.IndexOf(this) + 1; } }

		public virtual void Execute()
		{
			if (BuiltIn != null)
				BuiltIn();
		}

		public void Delete([Optional] object Temporary)
		{
			if (Parent != null)
				Parent.Items.Remove(this);
			Parent = null;
			Changes.Touch();
		}
	}

	public class CommandBarPopup : CommandBarControl
	{
		private readonly CommandBarControls _controls = new CommandBarControls();
		public CommandBarControls Controls { get { return _controls; } }
	}

	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public class _CommandBarButton : CommandBarControl
	{
		private stdole.IPictureDisp _picture;
		public MsoButtonStyle Style { get; set; }
		public stdole.IPictureDisp Picture { get { return _picture; } set { _picture = value; Changes.Touch(); } }
		public stdole.IPictureDisp Mask { get; set; }
		/// <summary>The face image pasted from the clipboard (shown by the host window).</summary>
		internal Image Face;

		/// <summary>
		/// Takes the button face from the bitmap on the clipboard. Mono's clipboard carries text
		/// only, so a bitmap put there does not come back: without one the face stays as it is.
		/// </summary>
		public void PasteFace()
		{
			IDataObject data = Clipboard.GetDataObject();
			Image image = data == null ? null : data.GetData(DataFormats.Bitmap) as Image;
			if (image != null)
			{
				Face = new Bitmap(image);
				Changes.Touch();
			}
		}
	}

	public class CommandBarButton : _CommandBarButton
	{
		public event _CommandBarButtonEvents_ClickEventHandler Click;

		/// <summary>
		/// Raises Click as a user's click does: on this button and on every other button of the
		/// host with the same Tag; a built-in action runs unless a handler cancels it.
		/// </summary>
		public override void Execute()
		{
			bool cancel = false;
			List<CommandBarButton> buttons = new List<CommandBarButton> { this };
			if (!string.IsNullOrEmpty(Tag) && Parent != null && Parent.Bars != null)
				foreach (CommandBar bar in Parent.Bars.Items)
					Collect(bar.Controls, buttons);
			foreach (CommandBarButton button in buttons)
			{
				_CommandBarButtonEvents_ClickEventHandler click = button.Click;
				if (click != null)
					click(this, ref cancel);
			}
			if (!cancel)
				base.Execute();
		}

		private void Collect(CommandBarControls controls, List<CommandBarButton> buttons)
		{
			foreach (CommandBarControl control in controls.Items)
			{
				if (control is CommandBarPopup)
					Collect(((CommandBarPopup)control).Controls, buttons);
				else if (control != this && control is CommandBarButton && control.Tag == Tag)
					buttons.Add((CommandBarButton)control);
			}
		}
	}

	public class COMAddIns : IEnumerable
	{
		internal readonly List<COMAddIn> Items = new List<COMAddIn>();

		public int Count { get { return Items.Count; } }

		/// <summary>An add-in by ProgId or 1-based index; ArgumentException when there is none.</summary>
		public COMAddIn Item(ref object Index)
		{
			return Changes.Find(Items, Index, addIn => addIn.ProgId);
		}

		public void Update() { }

		public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
	}

	/// <summary>
	/// One registered add-in. Connect = true creates the add-in class and calls OnConnection with
	/// this object, whose Object the add-in sets to what it hands out; Connect = false disconnects it.
	/// </summary>
	public class COMAddIn
	{
		private readonly Type _type;

		internal COMAddIn(object application, Type type, string progId)
		{
			Application = application;
			_type = type;
			ProgId = progId;
			Guid = type.GUID.ToString("B").ToUpperInvariant();
			Description = type.FullName;
		}

		public object Application { get; private set; }
		public string ProgId { get; private set; }
		public string Guid { get; private set; }
		public string Description { get; set; }
		public object Object { get; set; }
		internal IDTExtensibility2 Instance { get; private set; }

		public bool Connect
		{
			get { return Instance != null; }
			set
			{
				if (value && Instance == null)
				{
					if (Load(ext_ConnectMode.ext_cm_AfterStartup))
						Changes.Touch();
				}
				else if (!value && Instance != null)
					Unload(ext_DisconnectMode.ext_dm_UserClosed);
			}
		}

		/// <summary>Creates and connects the add-in; a failure leaves it unloaded, as the host reports it.</summary>
		internal bool Load(ext_ConnectMode mode)
		{
			try
			{
				IDTExtensibility2 instance = (IDTExtensibility2)Activator.CreateInstance(_type);
				Array custom = new object[0];
				instance.OnConnection(Application, mode, this, ref custom);
				Instance = instance;
				return true;
			}
			catch (Exception e)
			{
				Object = null;
				Console.Error.WriteLine("COM add-in '{0}' not loaded: a runtime error occurred during loading. {1}", ProgId, e);
				return false;
			}
		}

		internal void StartupComplete()
		{
			Array custom = new object[0];
			if (Instance != null)
				Instance.OnStartupComplete(ref custom);
		}

		internal void Unload(ext_DisconnectMode mode)
		{
			Array custom = new object[0];
			IDTExtensibility2 instance = Instance;
			Instance = null;
			try
			{
				if (mode == ext_DisconnectMode.ext_dm_HostShutdown)
					instance.OnBeginShutdown(ref custom);
				instance.OnDisconnection(mode, ref custom);
			}
			finally
			{
				Object = null;
				Changes.Touch();
			}
		}
	}
}
