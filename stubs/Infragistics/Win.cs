// Stand-in for the Infragistics WinForms controls: the shared types (appearances, value lists,
// enums) and the small controls (button, progress bar, picture box, calendar combo), built on
// plain System.Windows.Forms. Only what the project's code calls; appearance-only settings are
// plain properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Shared
{
	/// <summary>An item that can be found by a string key in its collection.</summary>
	public abstract class KeyedObjectBase
	{
		public string Key { get; set; }
		public object Tag { get; set; }
	}
}

namespace Infragistics.Win
{
	public enum AlphaBlendMode { Disabled, DragImage }
	public enum DefaultableBoolean { Default, True, False }
	public enum GradientStyle { None, Horizontal, Vertical }
	public enum UIElementBorderStyle { Default, None, Solid, WindowsXPButton }
	public enum UIElementButtonStyle { Default, Button3D, Flat }

	/// <summary>Colours and image of a control part. Image is an Image or an index into the owner's ImageList.</summary>
	public class Appearance : Infragistics.Shared.KeyedObjectBase
	{
		public Appearance() { }
		public Appearance(string key, int handle) { Key = key; }
		object _image;
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public GradientStyle BackGradientStyle { get; set; }
		public object Image { get { return _image; } set { _image = value; if (Changed != null) Changed(this, EventArgs.Empty); } }

		/// <summary>Raised when Image changes, for an owner that shows it.</summary>
		internal event EventHandler Changed;

		/// <summary>The image to show: Image itself, or that entry of the list.</summary>
		internal Image GetImage(ImageList list)
		{
			if (Image is Image) return (Image)Image;
			if (Image is int && list != null && (int)Image >= 0 && (int)Image < list.Images.Count) return list.Images[(int)Image];
			return null;
		}
	}

	public class AppearancesCollection
	{
		readonly List<Appearance> _items = new List<Appearance>();
		public Appearance this[string key] { get { return _items.Find(a => a.Key == key); } }
		public void AddRange(Appearance[] appearances) { _items.AddRange(appearances); }
	}

	public interface IValueList
	{
		/// <summary>Index of the last item picked from the list, -1 when none.</summary>
		int SelectedItemIndex { get; }
	}

	public class ValueList : Infragistics.Shared.KeyedObjectBase, IValueList
	{
		readonly ValueListItemsCollection _items = new ValueListItemsCollection();
		public ValueListItemsCollection ValueListItems { get { return _items; } }
		public int SelectedItemIndex { get; internal set; } = -1;

		internal ValueListItem Find(object dataValue)
		{
			foreach (ValueListItem item in _items) if (object.Equals(item.DataValue, dataValue)) return item;
			return null;
		}

		internal ValueListItem FindByText(string text)
		{
			foreach (ValueListItem item in _items) if (item.ToString() == text) return item;
			return null;
		}
	}

	public class ValueListItem
	{
		readonly Appearance _appearance = new Appearance();
		public object DataValue { get; set; }
		public string DisplayText { get; set; }
		public object Tag { get; set; }
		public Appearance Appearance { get { return _appearance; } }
		public override string ToString() { return DisplayText ?? Convert.ToString(DataValue); }
	}

	public class ValueListItemsCollection : IEnumerable
	{
		readonly List<ValueListItem> _items = new List<ValueListItem>();
		public ValueListItem this[int index] { get { return _items[index]; } }
		public int Count { get { return _items.Count; } }
		public ValueListItem Add(ValueListItem item) { _items.Add(item); return item; }
		internal int IndexOf(ValueListItem item) { return _items.IndexOf(item); }
		public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
	}
}

namespace Infragistics.Win.Misc
{
	/// <summary>A push button whose image is Appearance.Image: an index into ImageList, or an Image.</summary>
	public class UltraButton : Button
	{
		Appearance _appearance = new Appearance();
		public Appearance Appearance
		{
			get { return _appearance; }
			set
			{
				_appearance = value ?? new Appearance();
				if (_appearance.Image is int) ImageIndex = (int)_appearance.Image;
				else if (_appearance.Image is Image) Image = (Image)_appearance.Image;
			}
		}
		public UIElementButtonStyle ButtonStyle { get; set; }
		public new Size Padding { get; set; }
		public bool ShowFocusRect { get; set; }
		public bool ShowOutline { get; set; }
		public bool SupportThemes { get; set; }
	}
}

namespace Infragistics.Win.UltraWinProgressBar
{
	public enum ProgressBarStyle { Default, Continuous, Segmented, Marquee }

	/// <summary>A progress bar; Value, Step and PerformStep behave as the WinForms bar (clamped at both ends).</summary>
	public class UltraProgressBar : ProgressBar
	{
	}
}

namespace Infragistics.Win.UltraWinEditors
{
	public class UltraPictureBox : PictureBox
	{
		public Color BorderShadowColor { get; set; }
		public Color ImageTransparentColor { get; set; }
		public new object Image { get { return base.Image; } set { base.Image = value as Image; } }
	}
}

namespace Infragistics.Win.UltraWinSchedule
{
	public class DateButton
	{
		public string Caption { get; set; }
	}

	/// <summary>The quick-pick buttons under the calendar (kept, not shown).</summary>
	public class DateButtonsCollection
	{
		readonly List<DateButton> _items = new List<DateButton>();
		public DateButton Add(DateButton button) { _items.Add(button); return button; }
	}

	/// <summary>A date picker whose Text is the chosen date (today until one is picked), shown or not.</summary>
	public class UltraCalendarCombo : DateTimePicker, ISupportInitialize
	{
		readonly DateButtonsCollection _dateButtons = new DateButtonsCollection();
		public DateButtonsCollection DateButtons { get { return _dateButtons; } }
		public int NonAutoSizeHeight { get; set; }
		public override string Text { get { return Value.ToShortDateString(); } set { base.Text = value; } }
		public void BeginInit() { }
		public void EndInit() { }
	}
}

namespace Infragistics.Win.UltraWinSchedule.CalendarCombo
{
	public class DateButton : Infragistics.Win.UltraWinSchedule.DateButton
	{
	}
}
