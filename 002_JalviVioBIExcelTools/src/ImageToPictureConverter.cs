using System;
using System.Windows.Forms;
using System.Drawing;
using stdole;

namespace JalviVio.BIExcelTools
{
    /// <summary>
    /// ImageToPictureConverter Class
    ///
    /// This class is a class which wraps the AxHost ActiveX support
    /// in order to provide you with the ability to easily convert from
    /// a Picture object (a class) to a Win32 picture handle, and then
    /// to a Win32 Device-independent bitmap is possible.
    /// </summary>

    public sealed class ImageToPictureConverter : AxHost
    {
        /// <summary>
        /// Never constructed; the class derives from AxHost only to reach the protected static
        /// GetIPictureDispFromPicture.
        /// </summary>
        private ImageToPictureConverter() : base(null) { }
        public static IPictureDisp Convert(Image image)
        {
            // Wraps a System.Drawing image as an OLE picture, the type Office command bar buttons
            // accept for Picture and Mask.
            return (IPictureDisp)AxHost.GetIPictureDispFromPicture(image);
        }
    }
}
