// Stands in for Excel's entries in the running-object table (ole32, here the Win32 stand-in
// stubs/Win32/win32stub.c): like Excel, the host registers its Application under the item moniker
// "!{00024500-0000-0000-C000-000000000046}" and each open workbook under a file moniker of its full
// name, and revokes them when the workbook is closed or the application quits. Mono hands a program
// that looks the moniker up the registered object itself, so it casts to Application or Workbook.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Microsoft.Office.Interop.Excel
{
	internal static class RunningObjects
	{
		[DllImport("ole32.dll")]
		private static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable table);

		[DllImport("ole32.dll", CharSet = CharSet.Unicode)]
		private static extern int CreateItemMoniker(string delimiter, string item, out IMoniker moniker);

		[DllImport("ole32.dll", CharSet = CharSet.Unicode)]
		private static extern int CreateFileMoniker(string path, out IMoniker moniker);

		[DllImport("ole32.dll")]
		private static extern void SetEnumMonikerWrapper(WrapEnumerator wrap);

		/// <summary>
		/// Mono copies no [Out] array of interfaces back from native code, so IEnumMoniker.Next of
		/// the table's own enumerator cannot fill a managed caller's array: the table hands out each
		/// enumerator wrapped in a MonikerEnumerator instead.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		private delegate UCOMIEnumMoniker WrapEnumerator([MarshalAs(UnmanagedType.Interface)] INativeEnumMoniker native);

		private static readonly WrapEnumerator Wrap = native => new MonikerEnumerator(native);

		static RunningObjects()
		{
			SetEnumMonikerWrapper(Wrap);
		}

		internal static int Register(Application application)
		{
			IMoniker moniker;
			Marshal.ThrowExceptionForHR(CreateItemMoniker("!", "{00024500-0000-0000-C000-000000000046}", out moniker));
			return Register(application, moniker);
		}

		internal static int Register(Workbook workbook)
		{
			IMoniker moniker;
			Marshal.ThrowExceptionForHR(CreateFileMoniker(workbook.FullName, out moniker));
			return Register(workbook, moniker);
		}

		private static int Register(object item, IMoniker moniker)
		{
			return Table().Register(1 /* ROTFLAGS_REGISTRATIONKEEPSALIVE */, item, moniker);
		}

		/// <summary>Revokes a registration once; 0 is none.</summary>
		internal static void Revoke(ref int cookie)
		{
			if (cookie != 0)
				Table().Revoke(cookie);
			cookie = 0;
		}

		private static IRunningObjectTable Table()
		{
			IRunningObjectTable table;
			Marshal.ThrowExceptionForHR(GetRunningObjectTable(0, out table));
			return table;
		}
	}

	/// <summary>IEnumMoniker as the native enumerator is called here: one moniker at a time.</summary>
	[ComImport, Guid("00000102-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface INativeEnumMoniker
	{
		[PreserveSig]
		int Next(int celt, [MarshalAs(UnmanagedType.Interface)] out UCOMIMoniker moniker, IntPtr fetched);
		[PreserveSig]
		int Skip(int celt);
		[PreserveSig]
		int Reset();
		void Clone(out INativeEnumMoniker clone);
	}

	internal class MonikerEnumerator : UCOMIEnumMoniker
	{
		private readonly INativeEnumMoniker _native;

		internal MonikerEnumerator(INativeEnumMoniker native) { _native = native; }

		/// <summary>S_OK (0) when all celt monikers were fetched, else S_FALSE (1).</summary>
		public int Next(int celt, UCOMIMoniker[] rgelt, out int pceltFetched)
		{
			for (pceltFetched = 0; pceltFetched < celt && _native.Next(1, out rgelt[pceltFetched], IntPtr.Zero) == 0; pceltFetched++)
			{
			}
			return pceltFetched == celt ? 0 : 1;
		}

		public int Skip(int celt) { return _native.Skip(celt); }
		public int Reset() { return _native.Reset(); }

		public void Clone(out UCOMIEnumMoniker ppenum)
		{
			INativeEnumMoniker clone;
			_native.Clone(out clone);
			ppenum = new MonikerEnumerator(clone);
		}
	}
}
