using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using stdole;

namespace JalviVio.BIExcelTools
{
    /// <summary>
    /// ButtonImage Library
    /// ~~~~~~~~~~~~~~~~~~~
    /// This modules copies a bitmap and its mask (if transparency is required) to
    /// the windows clipboard and then copies it to the command bar button face. By
    /// copying the image to the button face, the command bar manager will
    /// automatically cycle the transparent color as the user moves the mouse
    /// pointer over and off of the button.
    ///
    /// ----------------------------------------------------------------------------
    ///
    /// NOTE: A bitmap resource file must be attached to the project. You can do
    ///       this from the Project|Add Resource menu. The caption of the resource
    ///       file must match the name you pass to the CopyResourceGroupBitmap
    ///       Function and the resource itself, must be a bitmap group.
    /// </summary>
    public sealed class ButtonImage
    {
        #region structures

        /// <summary>
        /// These fields are declared with the widths of the matching Win32 fields, so the
        /// managed layout matches the native structure size.
        /// </summary>
        private struct BITMAP
        {
            public int bmType;
            public int bmWidth;
            public int bmHeight;
            public int bmWidthBytes;
            public short bmPlanes;
            public short bmBitsPixel;
            public IntPtr bmBits;
        }
        private struct BITMAPINFOHEADER
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            public int biClrImportant;
        }

        #endregion

        #region attributes
        #region constants

        /// <summary>
        /// CF_DIB is the standard clipboard format for a device-independent bitmap.
        /// </summary>
        private const int CF_DIB = 8;

        private const int GMEM_DDESHARE = 0x2000;
        /// <summary>
        /// Memory handed to SetClipboardData must come from GlobalAlloc with GMEM_MOVEABLE; the
        /// clipboard owns it once the call succeeds.
        /// </summary>
        private const int GMEM_MOVEABLE = 0x2;
        #endregion
        #endregion

        #region methods

        #region PInvokes

        /* GDI32.DLL is necessary to manipulate bitmaps, set the palette used by the
           device, and copy the bits around.
        */

        /* USER32.DLL API's are needed to copy the resulting bitmaps to the clipboard
           so that they can be assigned to the commandbar button face.
        */

        /* KERNEL32.DLL API's are needed to copy memory around from one memory
           location to another.
        */

        // IMAGE COPY PUBLIC FUNCTIONS

        [DllImport("user32.dll")]
        static extern long GetDC(long hwnd);

        /// <summary>
        /// A DC obtained with GetDC must be released with ReleaseDC on the same window handle, here
        /// 0 for the screen.
        /// </summary>
        [DllImport("user32.dll")]
        static extern long ReleaseDC(long hwnd, long hdc);

        [DllImport("gdi32.dll")]
        extern static long DeleteDC(long hdc);

        [DllImport("gdi32.dll")]
        extern static long CreateCompatibleDC(long hdc);

        [DllImport("gdi32.dll")]
        extern static long CreateCompatibleBitmap(long hdc, long nWidth, long nHeight);

        [DllImport("gdi32.dll")]
        extern static long CreateBitmap(
                    long nWidth,
                    long nHeight,
                    long nPlanes,
                    long nBitCount,
                    object lpBits
                    );

        [DllImport("gdi32.dll")]
        extern static long SelectObject(long hdc, long hObject);

        [DllImport("gdi32.dll")]
        extern static long DeleteObject(long hObject);

        [DllImport("gdi32.dll")]
        extern static long GetBkColor(long hdc);

        [DllImport("gdi32.dll")]
        extern static long SetBkColor(long hdc, long crColor);

        [DllImport("gdi32.dll")]
        extern static long GetTextColor(long hdc);

        [DllImport("gdi32.dll")]
        extern static long SetTextColor(long hdc, long crColor);

        [DllImport("gdi32.dll")]
        extern static long BitBlt(
                    long hDestDC,
                    long x,
                    long y,
                    long nWidth,
                    long nHeight,
                    long hSrcDC,
                    long xSrc,
                    long ySrc,
                    long dwRop
                    );

        [DllImport("gdi32.dll")]
        static extern long CreateHalftonePalette(
                           long hdc
                           );

        [DllImport("gdi32.dll")]
        static extern long SelectPalette(
                           long hdc,
                           long hPalette,
                           long bForceBackground
                           );

        [DllImport("gdi32.dll")]
        static extern long RealizePalette(
                           long hdc
                           );

        [DllImport("oleaut32.dll")]
        static extern long OleTranslateColor(
                           long lOleColor,
                           long lHPalette,
                           ref long lColorRef
                           );

        // IMAGE COPY MANIPULATION API'S

        [DllImport("gdi32.dll")]
        static extern long GetDIBits(
                           long aHDC,
                           long hBitmap,
                           long nStartScan,
                           long nNumScans,
                           object lpBits,
                           object lpBI,
                           long wUsage
                           );

        [DllImport("gdi32.dll")]
        static extern long GetDIBits(
                           long aHDC,
                           long hBitmap,
                           long nStartScan,
                           long nNumScans,
                           byte[] lpBits,
                           ref BITMAPINFOHEADER lpBI,
                           long wUsage
                           );

        /// <summary>
        /// Count argument is the size in bytes of the buffer that receives the object description.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetObjectA")]
        static extern long GetObjectAPI(
                           long hObject,
                           long nCount,
                           object lpObject
                           );

        [DllImport("gdi32.dll", EntryPoint = "GetObjectA")]
        static extern long GetObjectAPI(
                           long hObject,
                           long nCount,
                           ref BITMAP lpObject
                           );

        // CLIPBOARD API'S

        [DllImport("user32.dll")]
        static extern long OpenClipboard(
                           long hwnd
                           );

        [DllImport("user32.dll")]
        static extern long CloseClipboard();

        [DllImport("user32.dll")]
        static extern long RegisterClipboardFormat(
                           string lpString
                           );
        [DllImport("user32.dll")]
        static extern long GetClipboardData(
                           long wFormat
                           );
        [DllImport("user32.dll")]
        static extern long SetClipboardData(
                           long wFormat,
                           long hMem
                           );
        [DllImport("user32.dll")]
        static extern long EmptyClipboard();

        // MEMORY API'S

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        static extern long CopyMemory(
                           object pDest,
                           object pSource,
                           long cbLength
                           );

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        static extern long CopyMemory(
                           long pDest,
                           long pSource,
                           long cbLength
                           );

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        static extern long CopyMemory(
                           long pDest,
                           byte[] pSource,
                           long cbLength
                           );

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        static extern long CopyMemory(
                           [Out] byte[] pDest,
                           ref BITMAPINFOHEADER pSource,
                           long cbLength
                           );

        [DllImport("kernel32.dll")]
        static extern long GlobalAlloc(
                           long wFlags,
                           long dwBytes
                           );
        [DllImport("kernel32.dll")]
        static extern long GlobalFree(
                           long hMem
                           );
        [DllImport("kernel32.dll")]
        static extern long GlobalLock(
                           long hMem
                           );
        [DllImport("kernel32.dll")]
        static extern long GlobalSize(
                           long hMem
                           );
        [DllImport("kernel32.dll")]
        static extern long GlobalUnlock(
                           long hMem
                           );
        #endregion

        #region private functions

        private ButtonImage() { }

        #endregion

        #region public functions

        // Copies a group bitmap to the clipboard
        //
        public static void CopyBitmapAsButtonFace(
            StdPicture picSource,    // A group bitmap picture holder
            long clrMaskColor              // The color you want to use for transparency (ex: vbMagenta)
                                           // (Long)
            )
        {
            // A working DC handle for the entire screen
            long hdcDesktop = 0;

            // A palette used for the bitmap
            long hPal;

            // A flag indicating that we created the palette
            // for the device so that we can be sure to release it.
            bool blnCreatedPalette = false;

            // The newly created bitmap that's mask,
            // A monchrome mask only has one bit per pixel
            // as opposed to 16 to 32 bits per pixel for
            // the original bitmap
            long hbmMask = 0;

            // The mask color as a long integer value
            // return from the system by means of OLE
            // for interface code cross-compatibility problems.
            //
            long nMaskColor = 0;

            // Any failure is passed to Errors.DisplayException rather than thrown, so callers
            // carry on with the face possibly unset.
            try
            {
                // Get the palette device handle for the screen
                // so that we can use it to copy the image around.
                //
                hdcDesktop = ButtonImage.GetDC(0);

                // Get the entire 256 color palette for the hPal
                hPal = picSource.hPal;

                // If the return value from this attribute is NULL then we
                // need to create a palette or the copy and stretch
                // logic won't work.
                //
                if (hPal == 0)
                {
           
                    // A halftone palette stands in when the picture has none. The flag records
                    // that this method made it.
                    hPal = ButtonImage.CreateHalftonePalette(hdcDesktop);
                    blnCreatedPalette = true;
                }

                // Translate the mask color value from an OLE_TRANSLATECOLOR,
                // which is the same as a VB color, to a long interger value
                // that can be used to create the monochrome mask.
                //
                ButtonImage.OleTranslateColor(clrMaskColor, hPal, ref nMaskColor);

                // You need to initiate the
                // process of copying a source bitmap to
                // a target bitmap.
                //
                ButtonImage.CreateButtonMask(
                    picSource.Handle,
                    nMaskColor,
                    hdcDesktop,
                    hPal,
                    ref hbmMask);

                // Copy the source bitmap to the
                // clipboard.
                //
                Clipboard.SetImage(Image.FromHbitmap(new IntPtr(picSource.Handle)));

                // This routine copies the bitmap and the original palette
                // to the clipboard.
                //
                ButtonImage.CopyButtonMaskToClipboard(hbmMask, hdcDesktop);

                // Do some cleanup of allocated items
                ButtonImage.DeleteObject(hbmMask);

                // The screen DC is released in the finally block, and a palette created
                // here is deleted.
                if (blnCreatedPalette)
                {
                    ButtonImage.DeleteObject(hPal);
                }
            }
            catch (Exception exc)
            {
                Errors.DisplayException(exc);
            }
            finally
            {
                ButtonImage.ReleaseDC(0, hdcDesktop);
            }
        }
        /// <summary>
        /// CreateButtonMask
        ///
        /// This routine adds transparency as the number one capability of command bars.
        /// It is the only possible way to add highlighting and transparency
        /// to buttons, so that they can be used for toolbar buttons, menu items, and
        /// command based menu items.
        ///
        /// Notes
        ///   1) Optimization improvement would be to create the desktop compatible
        ///      target bitmap and the work DC's in the Class Initialize and release
        ///      them in the Class Terminate.
        ///   2) To get full transparency and efficient memory usage, this routine
        ///      should not be called with a bitmap that has previously been scaled
        ///      up to the actual size that you wish to use for toolbar button faces.
        ///      Instead, import the bitmaps from the image manager so that you'll
        ///      be using the orginal bitmaps exported by the image library.
        /// </summary>
        /// <param name="hbmSource">
        /// A handle to the bitmap that you want to make into a
        /// monochrome mask.
        /// </param>
        /// <param name="nMaskColor">
        /// The long integer value that represents the OLE color
        /// you wish to use for the transparent color on a tranparent
        /// button face.
        /// </param>
        /// <param name="hdcTarget">
        /// hdcTarget = Parent.hWnd
        /// Get the entire 256 color palette for the hPal
        /// </param>
        /// <param name="hPal">
        /// Always with two different bitmaps, the target bitmap must be
        /// created to mirror the screen's capabilities in regard to the
        /// palette that it uses.
        /// </param>
        /// <param name="hbmMask">
        /// The resulting bitmask.
        /// </param>
        private static void CreateButtonMask(
            long hbmSource,
            long nMaskColor,
            long hdcTarget,
            long hPal,
            ref long hbmMask)
        {
            // Work DC's (don't ever use working API device context handles directly)
            long hdcWork1,
                hdcWork2;

            // A handle to the original work1 bitmap
            // which we need to select in and out of
            // work1's handle when creating the bitmask and copying
            // the bits around.
            //
            long hbmOldWork1;

            // A handle to a work 2 bitmap.
            long hbmOldWork2;

            // The original bitmap's property structure
            BITMAP bmBitmapProperties;

            // The width of the source bitmap
            //
            long lWidth;

            // The Height of the source bitmap
            //
            long lHeight;

            // Working Palette
            long hPalOld;

            // Bitmap Properties

            // Bitmap2 Properties
            bmBitmapProperties.bmType = 0;
            // The fields are zeroed before GetObject fills the description of the source bitmap.
            bmBitmapProperties.bmWidth = 0;
            bmBitmapProperties.bmHeight = 0;
            bmBitmapProperties.bmWidthBytes = 0;
            bmBitmapProperties.bmPlanes = 0;
            bmBitmapProperties.bmBitsPixel = 0;
            bmBitmapProperties.bmBits = IntPtr.Zero;

            // Done - Bitmap Properties
            // Get the original bitmap's properties
            //
            ButtonImage.GetObjectAPI(hbmSource, Marshal.SizeOf(typeof(BITMAP)), ref bmBitmapProperties);

            // A reduced amount of error
            // handling has been imposed since the bitmaps
            // are supposed to pre-exist on the system
            // and that should have been checked by now.
            //

            // Image Width
            // Max suggested width
            if ((bmBitmapProperties.bmWidth < 1) || (bmBitmapProperties.bmWidth > 30000))
            {
                // Width outside 1..30000 leaves hbmMask at 0 and returns without allocating
                // anything.
                return;
            }
            // Image Height
            // Max suggested width
            if ((bmBitmapProperties.bmHeight < 1) || (bmBitmapProperties.bmHeight > 30000))
            {
                return;
            }

            // The value has to be entered for the
            // width of the mask that is going to
            // set the values into...
            //
            lWidth = bmBitmapProperties.bmWidth;

            // The value has to be entered for the
            // height...
            //
            lHeight = bmBitmapProperties.bmHeight;

            // All AND OR XOR operations require two device points ex: bltSrcCopy
            // Get work DC.
            //
            hdcWork2 = ButtonImage.CreateCompatibleDC(hdcTarget);

            // The final 1 selects the palette as a background palette, so it does not take the
            // foreground palette from the active window.
            hPalOld = ButtonImage.SelectPalette(hdcWork2, hPal, 1);

            // Realize the palette for the work dc
            //
            long ret = ButtonImage.RealizePalette(hdcWork2);

            // Select the source bitmap into the working DC
            hbmOldWork2 = ButtonImage.SelectObject(hdcWork2, hbmSource);

            // Create the destination bitmask according to the size
            // and color convensions of the bitmap you'll copy the
            // bitamap into
            //
            hbmMask = ButtonImage.CreateBitmap(
                lWidth,
                lHeight,
                1,  // the planes must be 1 bit because it's a mask
                1,
                0);

            // A second memory DC holds the mask as the destination of the copy.
            hdcWork1 = ButtonImage.CreateCompatibleDC(hdcTarget);

            // Select the existing bitmap object
            // in the work DC #1.  The OLD object
            // paramter will receive the object currently
            // selected into this work DC
            //
            hbmOldWork1 = ButtonImage.SelectObject(hdcWork1, hbmMask);

            // Set the background color of work dc 2 equal
            // to all of the color code values the user
            // wishes to be made transparent.
            //
            ButtonImage.SetBkColor(hdcWork2, nMaskColor);

            // Invert the values: this is done because
            // 1 is a pixel
            // 0 is a black word of value tp black.
            //
            ButtonImage.SetTextColor(hdcWork2, Color.White.ToArgb());

            // Copy the inverted opposite BACKGROUND ColorKey
            // AND the source image to get a colored image that
            // has black where pixels exist of the transparent color
            // value.
            //
            ButtonImage.BitBlt(
                                  hdcWork1,
                                  0,
                                  0,
                                  lWidth,
                                  lHeight,
                                  hdcWork2,
                                  0,
                                  0,
                                  0xCC0020  // Copy the source color or monochrome rectangle
                               );

            // Even though we've destroyed the device context that this
            // bitmap was associated with, it must be selected into
            // it's old device context (a.l.a. - work device context)
            // before it can be destroyed.
            //
            ButtonImage.SelectObject(hdcWork1, hbmOldWork1);
            // The mask is selected out before the DC is deleted, so the mask bitmap stays valid
            // for the caller, which deletes it.
            ButtonImage.DeleteDC(hdcWork1);

            // Delete the work dc #2
            //
            ButtonImage.SelectObject(hdcWork2, hbmOldWork2);
            // Restoring the old palette and bitmap before DeleteDC leaves hPal and hbmSource owned
            // by the caller.
            ButtonImage.SelectObject(hdcWork2, hPalOld);

            ButtonImage.DeleteDC(hdcWork2);
        }

        // This subroutine copies a bitmap and its mask to the clipboard,
        // as well as the bitmap picture as passed by reference.
        //
        private static void CopyButtonMaskToClipboard(
            long hbmMask,      // Monochrome Mask of Transparent Area
            long hdcTarget)     // Target Device Context
        {
            // General
            long ret;
            // Clipboard format ids registered under the names below; the same name always gives
            // the same id within a session.
            long cf1;
            long cf2;

            // Memory Operations
            long hMemAlloc;
            long hMemLock;
            long lpMemLock;

            // BitMap Headers
            byte[] lpBITMAPINFOHEADER = new byte[50];
            // Sized later from biSizeImage plus 4 bytes of slack.
            byte[] lpBits = null;

            // Bitmap Information Header
            BITMAPINFOHEADER lpBitmapInfoHeader;
            // 40 is sizeof(BITMAPINFOHEADER) in Win32, which GetDIBits reads to tell which header
            // version it was passed.
            lpBitmapInfoHeader.biSize = 40;
            lpBitmapInfoHeader.biWidth = 0;
            lpBitmapInfoHeader.biHeight = 0;
            lpBitmapInfoHeader.biPlanes = 0;
            lpBitmapInfoHeader.biBitCount = 0;
            lpBitmapInfoHeader.biCompression = 0;
            lpBitmapInfoHeader.biSizeImage = 0;
            lpBitmapInfoHeader.biXPelsPerMeter = 0;
            lpBitmapInfoHeader.biYPelsPerMeter = 0;
            lpBitmapInfoHeader.biClrUsed = 0;
            lpBitmapInfoHeader.biClrImportant = 0;

            // Get the size of the bitmap to save
            ButtonImage.GetDIBits(hdcTarget, hbmMask, 0, 0, null, ref lpBitmapInfoHeader, 0);
            // The 50-byte buffer keeps room for the 40-byte header plus the two-entry colour table
            // of a 1-bit bitmap, 8 bytes, which adds up to the 48 copied later.
            ButtonImage.CopyMemory(lpBITMAPINFOHEADER, ref lpBitmapInfoHeader, 40);

            // Verify the Bitmap Information Headers
            // The bit count must be 1 bits per pixel.
            if (lpBitmapInfoHeader.biBitCount != 1)
            {
                // Only a monochrome mask is accepted; any other depth returns before the clipboard
                // is opened.
                return;
            }

            // With a first GetDIBits call that passes no bits buffer, only the header is filled
            // in, and biSizeImage gives the byte count of the pixel data.
            if (lpBitmapInfoHeader.biSizeImage < 1)
            {
                return;
            }

            // Resize the bitmap data array
            lpBits = new byte[lpBitmapInfoHeader.biSizeImage + 4];

            // Open free clipboard
            if ((ButtonImage.OpenClipboard(0) == 0))
            {
                // If another process holds the clipboard, the method gives up without a retry.
                return;
            }

            // Register special clipboard formats and retain the
            // returned format specifier
            //
            cf1 = ButtonImage.RegisterClipboardFormat("Toolbar Button Face");
            cf2 = ButtonImage.RegisterClipboardFormat("Toolbar Button Mask");

            // Copy the original bitmap
            hMemAlloc = ButtonImage.GetClipboardData(CF_DIB);

            // Reads the CF_DIB that CopyBitmapAsButtonFace has just placed on the clipboard and
            // makes a copy of it under the button-face format. The copy is needed because a
            // clipboard handle cannot be registered under a second format.
            if (hMemAlloc != 0)
            {
                /* If the original bitmap is not empty, then copy it */
                long nSize = ButtonImage.GlobalSize(hMemAlloc);
                ret = ButtonImage.GlobalAlloc(GMEM_DDESHARE | GMEM_MOVEABLE, nSize);

                if (ret != 0)
                {
                    hMemLock = ButtonImage.GlobalLock(hMemAlloc);
                    lpMemLock = ButtonImage.GlobalLock(ret);

                    ButtonImage.CopyMemory(lpMemLock, hMemLock, nSize);

                    ButtonImage.GlobalUnlock(ret);
                    ButtonImage.GlobalUnlock(hMemAlloc);

                    // If SetClipboardData succeeds, the clipboard owns the memory; it is freed
                    // here only when the call fails.
                    if (ButtonImage.SetClipboardData(cf1, ret) == 0)
                    {
                        ButtonImage.GlobalFree(ret);
                    }
                }

            }

            // Save the Monochrome Bitmap Picture Data
            ButtonImage.GetDIBits(hdcTarget, hbmMask, 0, lpBitmapInfoHeader.biSizeImage, lpBits,
                                    lpBITMAPINFOHEADER, 0);

            // The block holds 48 bytes of header and colour table followed by the pixel data; 50
            // leaves 2 spare bytes.
            hMemAlloc = ButtonImage.GlobalAlloc(GMEM_DDESHARE | GMEM_MOVEABLE,
                                     lpBitmapInfoHeader.biSizeImage + 50);

            if (hMemAlloc != 0)
            {
                hMemLock = ButtonImage.GlobalLock(hMemAlloc);

                ButtonImage.CopyMemory(hMemLock, lpBITMAPINFOHEADER, 48);
                ButtonImage.CopyMemory(hMemLock + 48, lpBits, lpBitmapInfoHeader.biSizeImage);

                ButtonImage.GlobalUnlock(hMemAlloc);


                if (ButtonImage.SetClipboardData(cf2, hMemAlloc) == 0)
                {
                    ButtonImage.GlobalFree(hMemAlloc);
                }
            }

            // Must run on every path that opened the clipboard, or other applications cannot open
            // it.
            ButtonImage.CloseClipboard();
        }
        #endregion
        #endregion
    }
}
