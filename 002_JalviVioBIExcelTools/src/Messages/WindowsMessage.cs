/*
 * Delivers a string to another window through WM_COPYDATA. SendMessage copies the text into
 * unmanaged ANSI memory, describes it with a COPYDATASTRUCT, and sends it with the source window
 * handle as wParam. Because SendMessage returns only after the receiving window has processed the
 * message, the buffer is freed right after the call.
 */
using System;
using System.Runtime.InteropServices;

namespace JalviVio.BIExcelTools.Messages
{
    public sealed class WindowsMessage
    {
        #region attributes

        public const int WM_COPYDATA = 0x4A;
        #endregion

        #region structors

        #endregion

        #region methods
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, [MarshalAs(UnmanagedType.U4)] int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        private WindowsMessage() { }

        public static IntPtr SendMessage(string message, IntPtr destForm, IntPtr sourceForm)
        {
            IntPtr returnResult = IntPtr.Zero;

            WindowsMessage.COPYDATASTRUCT copyData = new WindowsMessage.COPYDATASTRUCT();
            copyData.lpData = Marshal.StringToHGlobalAnsi(message);
            // cbData is the character count of the string. It does not include the terminating
            // null that StringToHGlobalAnsi appends, so the receiver must read exactly this many
            // bytes.
            copyData.cbData = message.Length;

            SendMessage(destForm, WindowsMessage.WM_COPYDATA, sourceForm, ref copyData);
            Marshal.FreeHGlobal(copyData.lpData);

            // returnResult is never reassigned, so the caller gets IntPtr.Zero whatever the
            // receiving window returns.
            return returnResult;
        }
        #endregion

        #region inner classes
        /// <summary>
        /// The field order and widths (pointer-sized dwData, 32-bit cbData, pointer lpData) mirror
        /// the native structure, because a reference to it is passed directly to SendMessage as
        /// lParam.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            #region attributes
            private IntPtr dwDataInternal;
            [MarshalAs(UnmanagedType.U4)]
            private int cbDataInternal;
            private IntPtr lpDataInternal;
            #endregion

            #region properties
            public int dwData
            {
                set
                {
                    dwDataInternal = new IntPtr(value);
                }
                get
                {
                    return dwDataInternal.ToInt32();
                }
            }
            public int cbData
            {
                set
                {
                    cbDataInternal = value;
                }
                get
                {
                    return cbDataInternal;
                }
            }
            public IntPtr lpData
            {
                set
                {
                    lpDataInternal = value;
                }
                get
                {
                    return lpDataInternal;
                }
            }
            #endregion
        }
        #endregion
    }
}
