using System;
using System.Windows;
using System.Windows.Interop;

namespace ESRI.ArcGIS.Video.Common.Extensions
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Makes the native window with the handle the owner of the WPF window, so it stays in
        /// front of the host and minimizes with it.
        /// </summary>
        public static void SetOwnerFromHandle(this Window window, IntPtr ownerHandle)
        {
            new WindowInteropHelper(window).Owner = ownerHandle;
        }
    }
}
