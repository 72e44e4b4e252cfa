// Stands in for the Office add-in interfaces (Extensibility: IDTExtensibility2 and its modes),
// stdole (the OLE picture interfaces a command bar button face takes) and the VBA project
// objects of Microsoft.Vbe.Interop (a workbook's modules and references, kept in memory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Extensibility
{
	public enum ext_ConnectMode { ext_cm_AfterStartup = 0, ext_cm_Startup = 1, ext_cm_External = 2, ext_cm_CommandLine = 3 }
	public enum ext_DisconnectMode { ext_dm_HostShutdown = 0, ext_dm_UserClosed = 1 }

	/// <summary>What a COM add-in implements; the host calls it (see ApplicationClass).</summary>
	public interface IDTExtensibility2
	{
		void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);
		void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom);
		void OnAddInsUpdate(ref Array custom);
		void OnStartupComplete(ref Array custom);
		void OnBeginShutdown(ref Array custom);
	}
}

namespace stdole
{
	public interface IPictureDisp
	{
		int Handle { get; }
		int hPal { get; set; }
		short Type { get; }
		int Width { get; }
		int Height { get; }
	}

	public interface StdPicture : IPictureDisp
	{
	}
}

namespace Microsoft.Vbe.Interop
{
	public enum vbext_ComponentType { vbext_ct_StdModule = 1, vbext_ct_ClassModule = 2, vbext_ct_MSForm = 3, vbext_ct_Document = 100 }

	public class VBProject
	{
		private readonly VBComponents _components = new VBComponents();
		private readonly References _references = new References();
		public VBComponents VBComponents { get { return _components; } }
		public References References { get { return _references; } }
	}

	public class VBComponents
	{
		internal readonly List<VBComponent> Items = new List<VBComponent>();
		public int Count { get { return Items.Count; } }

		public VBComponent Add(vbext_ComponentType ComponentType)
		{
			// Names come from the count of all components, so a module added after a class is
			// Module2, and forms are named Module too; the VBA editor numbers each kind on its own
			// and names forms UserForm.
			VBComponent component = new VBComponent(ComponentType, (ComponentType == vbext_ComponentType.vbext_ct_ClassModule ? "Class" : "Module") + (Items.Count + 1));
			Items.Add(component);
			return component;
		}

		public void Remove(VBComponent VBComponent)
		{
			if (!Items.Remove(VBComponent))
				throw new COMException("Subscript out of range", unchecked((int)0x800A0009));
		}
	}

	public class VBComponent
	{
		private readonly CodeModule _codeModule = new CodeModule();
		internal VBComponent(vbext_ComponentType type, string name) { Type = type; Name = name; }
		public vbext_ComponentType Type { get; private set; }
		public string Name { get; set; }
		public CodeModule CodeModule { get { return _codeModule; } }
	}

	public class CodeModule
	{
		private string _text = string.Empty;
		/// <summary>
		/// The text is always appended here; in VBA, AddFromString inserts it before the module's
		/// first procedure and appends only when the module has none.
		/// </summary>
		public void AddFromString(string String) { _text += String + Environment.NewLine; }
		internal string Text { get { return _text; } }
	}

	public class References
	{
		private readonly List<Reference> _items = new List<Reference>();
		public int Count { get { return _items.Count; } }

		/// <summary>Adds a reference to a type library file; the file must exist.</summary>
		public Reference AddFromFile(string FileName)
		{
			if (!File.Exists(FileName))
				throw new COMException("Error in loading DLL", unchecked((int)0x800A0030));
			Reference reference = new Reference(FileName);
			_items.Add(reference);
			return reference;
		}

		public void Remove(Reference Reference)
		{
			if (!_items.Remove(Reference))
				throw new COMException("Subscript out of range", unchecked((int)0x800A0009));
		}
	}

	public class Reference
	{
		internal Reference(string fullPath) { FullPath = fullPath; }
		public string FullPath { get; private set; }
	}
}
