#region Using directives

using System;
using System.Globalization;
using Microsoft.Win32;
using Microsoft.Office.Core;
using System.Text.RegularExpressions;

#endregion

namespace JalviVio.BIExcelTools
{
	/// <summary>
	/// Utility class for getting and setting JalviVio Excel Add-In settings
	/// in the registry of the local machine running the JalviVio Excel Add-In.
	/// Remove those settings when the application is uninstalled.
	/// </summary>
	public sealed class RegistrySettings
	{
		/// <summary>
		/// Hide default Constructor.
		/// </summary>
		private RegistrySettings() {}

		/// <summary>
		/// Gets whether the JalviVio Toolbar is visible.
		/// </summary>
		/// <returns></returns>
		public static bool GetToolbarVisible()
		{
			// Defaults to visible when any key in the path is missing, so a fresh install shows
			// the toolbar.
			bool retVal = true;
			if (Registry.LocalMachine.OpenSubKey(SoftwareKey) != null)
			{
				if (Registry.LocalMachine.OpenSubKey(SoftwareKey).OpenSubKey(JalviVioKey) != null)
				{
					if (Registry.LocalMachine.OpenSubKey(SoftwareKey).OpenSubKey(JalviVioKey).OpenSubKey(ExcelAddInKey) != null)
					{
						// A missing ToolbarVisible value falls back to the default true.
						retVal = Convert.ToBoolean(Registry.LocalMachine.OpenSubKey(SoftwareKey).OpenSubKey(JalviVioKey).OpenSubKey(ExcelAddInKey).GetValue(ToolbarVisibleKey, retVal), CultureInfo.InvariantCulture);
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Sets toolbar visible in registry.
		/// </summary>
		/// <param name="toolbarVisible"></param>
		public static void SetToolbarVisible(bool toolbarVisible)
		{
			// The SOFTWARE and JalviVio keys are never created here; if either is missing, or
			// the user may not write to the machine hive, the setting is silently dropped.
			if (OpenSoftwareKeyForWriting() != null)
			{
				if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true) != null)
				{
					if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).OpenSubKey(ExcelAddInKey, true) == null)
					{
						// Only the Excel AddIn key is created on demand; the reopen below picks it
						// up after creation.
						Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).CreateSubKey(ExcelAddInKey);
					}
					if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).OpenSubKey(ExcelAddInKey, true) != null)
					{
						// Stored as the boolean's string form, which Convert.ToBoolean reads back.
						Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).OpenSubKey(ExcelAddInKey, true).SetValue(ToolbarVisibleKey, toolbarVisible);
					}
				}
			}
		}

		/// <summary>
		/// Gets the JalviVio toolbar position.
		/// </summary>
		/// <returns></returns>
		public static MsoBarPosition GetToolbarPosition()
		{
			// Defaults to the top position when the key or the value is missing.
			MsoBarPosition retVal = MsoBarPosition.msoBarTop;
			if (Registry.LocalMachine.OpenSubKey(SoftwareKey) != null)
			{
				if (Registry.LocalMachine.OpenSubKey(SoftwareKey).OpenSubKey(JalviVioKey) != null)
				{
					if (Registry.LocalMachine.OpenSubKey(SoftwareKey).OpenSubKey(JalviVioKey).OpenSubKey(ExcelAddInKey) != null)
					{
						object positionValue = Registry.LocalMachine.OpenSubKey(SoftwareKey).OpenSubKey(JalviVioKey).OpenSubKey(ExcelAddInKey).GetValue(ToolbarPositionKey);
						if (positionValue != null)
						{
							// The value is stored as the enum member name, so parsing ignores
							// case; a name that is not a member makes Enum.Parse throw.
							retVal = (MsoBarPosition) Enum.Parse(typeof(MsoBarPosition), positionValue.ToString(), true);
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Sets JalviVio toolbar position in registry.
		/// </summary>
		/// <param name="msoBarPosition"></param>
		public static void SetToolbarPosition(MsoBarPosition msoBarPosition)
		{
			if (OpenSoftwareKeyForWriting() != null)
			{
				if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true) != null)
				{
					if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).OpenSubKey(ExcelAddInKey, true) == null)
					{
						Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).CreateSubKey(ExcelAddInKey);
					}
					if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).OpenSubKey(ExcelAddInKey, true) != null)
					{
						// Writes the enum member name rather than its number, to match the parse
						// in GetToolbarPosition.
						Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).OpenSubKey(ExcelAddInKey, true).SetValue(ToolbarPositionKey, msoBarPosition.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Gets whether the JalviVio Toolbar button is visible.
		/// </summary>
		/// <returns></returns>
		public static bool GetToolbarButtonVisible(string buttonName)
		{
			bool retVal = true;
			if (Registry.LocalMachine.OpenSubKey(SoftwareKey) != null)
			{
				if (Registry.LocalMachine.OpenSubKey(SoftwareKey).OpenSubKey(JalviVioKey) != null)
				{
					if (Registry.LocalMachine.OpenSubKey(SoftwareKey).OpenSubKey(JalviVioKey).OpenSubKey(ExcelAddInKey) != null)
					{
						// Remove all non alphabetic characters from string to create a registry key
						string keyName = Regex.Replace(buttonName, @"[^A-Za-z ]", "");
						// Like GetToolbarVisible, a missing button value falls back to the
						// default true, so a button without a stored value stays visible.
						retVal = Convert.ToBoolean(Registry.LocalMachine.OpenSubKey(SoftwareKey).OpenSubKey(JalviVioKey).OpenSubKey(ExcelAddInKey).GetValue(keyName, retVal), CultureInfo.InvariantCulture);
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Sets toolbar button visible in registry.
		/// </summary>
		/// <param name="buttonName"></param>
		/// <param name="toolbarButtonVisible"></param>
		public static void SetToolbarButtonVisible(string buttonName, bool toolbarButtonVisible)
		{
			if (OpenSoftwareKeyForWriting() != null)
			{
				if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true) != null)
				{
					if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).OpenSubKey(ExcelAddInKey, true) == null)
					{
						Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).CreateSubKey(ExcelAddInKey);
					}
					if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).OpenSubKey(ExcelAddInKey, true) != null)
					{
						// Remove all non alphabetic characters from string to create a registry key
						string keyName = Regex.Replace(buttonName, @"[^A-Za-z ]", "");
						// The key name must be built the same way as in GetToolbarButtonVisible;
						// names that differ only in digits or punctuation share one value.
						Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).OpenSubKey(ExcelAddInKey, true).SetValue(keyName, toolbarButtonVisible);
					}
				}
			}
		}

		/// <summary>
		/// Remove all JalviVio Excel Add-In settings from registry.
		/// </summary>
		public static void RemoveExcelAddInKey()
		{
			if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true) != null)
			{
				if (Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true) != null)
				{
					// Passing false means no exception is thrown when the key is already gone, so
					// uninstall can run more than once.
					Registry.LocalMachine.OpenSubKey(SoftwareKey, true).OpenSubKey(JalviVioKey, true).DeleteSubKey(ExcelAddInKey, false);
				}
			}
		}

		/// <summary>
		/// Opens SOFTWARE for writing, or returns null when the user has no write access to the
		/// local machine hive.
		/// </summary>
		private static RegistryKey OpenSoftwareKeyForWriting()
		{
			try
			{
				return Registry.LocalMachine.OpenSubKey(SoftwareKey, true);
			}
			catch (System.Security.SecurityException)
			{
				return null;
			}
		}

		#region Class constants

		// Software
		private const string SoftwareKey = "SOFTWARE";

		// JalviVio Registry key
		private const string JalviVioKey = "JalviVio";

		// JalviVio Add-In Registry key
		private const string ExcelAddInKey = "Excel AddIn";

		// JalviVio Add-In Registry key sub keys
		private const string ToolbarVisibleKey = "ToolbarVisible";
		private const string ToolbarPositionKey = "ToolbarPosition";

		#endregion
	}
}
