// Stand-in for the Infragistics WinForms status bar (UltraStatusBar), built on the WinForms
// StatusStrip: text panels are status labels, a progress panel is a label that paints its bar.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ProgressBarStyle = Infragistics.Win.UltraWinProgressBar.ProgressBarStyle;

namespace Infragistics.Win.UltraWinStatusBar
{
	public enum PanelSizingMode { Fixed, Automatic, Spring }
	public enum PanelStyle { Text, ProgressBar }

	public class UltraStatusBar : StatusStrip
	{
		readonly StatusPanelsCollection _panels;

		public UltraStatusBar()
		{
			_panels = new StatusPanelsCollection(this);
		}

		public StatusPanelsCollection Panels { get { return _panels; } }
		public UIElementBorderStyle BorderStyle { get; set; }
		public DefaultableBoolean SizeGripVisible
		{
			get { return SizingGrip ? DefaultableBoolean.True : DefaultableBoolean.False; }
			set { SizingGrip = value != DefaultableBoolean.False; }
		}
	}

	public class StatusPanelsCollection
	{
		readonly UltraStatusBar _owner;
		readonly List<UltraStatusPanel> _items = new List<UltraStatusPanel>();

		internal StatusPanelsCollection(UltraStatusBar owner) { _owner = owner; }

		public UltraStatusPanel this[string key] { get { return _items.Find(p => p.Key == key); } }

		public void AddRange(UltraStatusPanel[] panels)
		{
			foreach (UltraStatusPanel panel in panels)
			{
				_items.Add(panel);
				_owner.Items.Add(panel.CreateItem());
			}
		}
	}

	/// <summary>A panel of the bar; its ToolStripItem is made when the panel is added to a bar.</summary>
	public class UltraStatusPanel : Infragistics.Shared.KeyedObjectBase
	{
		string _text = "";
		bool _visible = true;
		int _width;
		ToolStripItem _item;

		public UltraStatusPanel()
		{
			ProgressBarInfo = new ProgressBarInfo(this);
		}

		public ProgressBarInfo ProgressBarInfo { get; }
		public PanelSizingMode SizingMode { get; set; }
		public PanelStyle Style { get; set; }

		public string Text
		{
			get { return _text; }
			set { _text = value; if (_item is ToolStripStatusLabel) _item.Text = value; }
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; if (_item != null) _item.Visible = value; }
		}

		public int Width
		{
			get { return _width; }
			set { _width = value; if (_item != null && SizingMode != PanelSizingMode.Spring) { _item.AutoSize = false; _item.Width = value; } }
		}

		internal ProgressItem Bar { get { return _item as ProgressItem; } }

		internal ToolStripItem CreateItem()
		{
			if (Style == PanelStyle.ProgressBar)
			{
				_item = new ProgressItem();
				ProgressBarInfo.Apply();
			}
			else
			{
				ToolStripStatusLabel label = new ToolStripStatusLabel(_text);
				label.Spring = SizingMode == PanelSizingMode.Spring;
				label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
				label.BorderSides = ToolStripStatusLabelBorderSides.All;
				_item = label;
			}
			_item.Visible = _visible;
			if (_width > 0 && SizingMode != PanelSizingMode.Spring)
			{
				_item.AutoSize = false;
				_item.Width = _width;
			}
			return _item;
		}
	}

	/// <summary>Range and position of a progress panel. Value keeps exactly what was set.</summary>
	public class ProgressBarInfo
	{
		readonly UltraStatusPanel _panel;
		int _maximum = 100, _value;
		ProgressBarStyle _style;

		internal ProgressBarInfo(UltraStatusPanel panel) { _panel = panel; }

		public int Maximum { get { return _maximum; } set { _maximum = value; Apply(); } }
		public int Value { get { return _value; } set { _value = value; Apply(); } }
		public bool ShowLabel { get; set; }
		public ProgressBarStyle Style { get { return _style; } set { _style = value; Apply(); } }

		internal void Apply()
		{
			ProgressItem bar = _panel.Bar;
			if (bar == null) return;
			bar.Fraction = _maximum <= 0 ? 0 : Math.Min(1, Math.Max(0, (double)_value / _maximum));
			bar.Invalidate();
		}
	}

	/// <summary>The bar of a progress panel: a status label that fills the done part. (A hosted
	/// ProgressBar is not used: Mono's finalizer of an undisposed ToolStripControlHost fails.)</summary>
	internal class ProgressItem : ToolStripStatusLabel
	{
		internal double Fraction;

		public ProgressItem() { AutoSize = false; Width = 100; }

		protected override void OnPaint(PaintEventArgs e)
		{
			System.Drawing.Rectangle r = new System.Drawing.Rectangle(1, 3, Width - 3, Height - 7);
			e.Graphics.DrawRectangle(System.Drawing.SystemPens.ControlDark, r);
			e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Highlight, r.X + 1, r.Y + 1, (int)((r.Width - 1) * Fraction), r.Height - 1);
		}
	}
}
