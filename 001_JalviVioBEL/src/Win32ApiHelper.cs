/*
 * Declares the Windows functions the program calls through P/Invoke, along with the constants and
 * the structure they take. Each call goes straight to user32 or ole32, and the class holds no
 * state and cannot be created.
 */
using System;
using System.Runtime.InteropServices;

namespace JalviVio.BEL
{
	/// <summary>
	/// The user32 and ole32 functions that the program calls.
	/// </summary>
	public sealed class Win32ApiHelper
	{
		public enum ShowWindowConstants
		{
			SW_SHOWNORMAL = 1,
			SW_SHOWMINIMIZED = 2,
			SW_MAXIMIZE = 3,
			SW_RESTORE = 9
		}

		public enum PlacementFlagsConstants
		{
			WPF_SETMINPOSITION = 1,
			WPF_RESTORETOMAXIMIZED = 2
		}

		[StructLayout(LayoutKind.Sequential)]
		public class ManagedWindowPlacement
		{
			/// <summary>
			/// GetWindowPlacement needs length set to the structure's size before the call, and the
			/// fields below follow WINDOWPLACEMENT's order, with its points and rectangle flattened
			/// into ints, so they must not be reordered.
			/// </summary>
			public int length = Marshal.SizeOf(typeof(ManagedWindowPlacement));
			public PlacementFlagsConstants flags;
			public int showCmd;
			public int minPositionX;
			public int minPositionY;
			public int maxPositionX;
			public int maxPositionY;
			public int normalLeft;
			public int normalTop;
			public int normalRight;
			public int normalBottom;
		}

		private Win32ApiHelper()
		{
		}

		[DllImport("user32.dll")]
		public static extern uint GetForegroundWindow();

		[DllImport("user32.dll")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// Ansi makes the call bind to FindWindowA and marshal both names as ANSI strings.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Ansi)]
		public static extern IntPtr FindWindow(string className, string windowName);

		[DllImport("user32.dll")]
		public static extern bool GetWindowPlacement(IntPtr hWnd, [In, Out] ManagedWindowPlacement windowPlacement);

		[DllImport("ole32.dll")]
		public static extern int GetRunningObjectTable(int reserved, out UCOMIRunningObjectTable runningObjectTable);

		[DllImport("ole32.dll")]
		public static extern int CreateBindCtx(int reserved, out UCOMIBindCtx bindCtx);
	}
}
