using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Catalog;
using System.Windows;
using System.Windows.Interop;
using ESRI.ArcGIS.CatalogUI;

namespace ESRI.ArcGIS.Video.Common.Extensions
{
    /// <summary>
    /// Extension methods to simplify work with IGxDialog.
    /// </summary>
    public static class CatalogExtensions
    {
        /// <summary>
        /// Extension method to call <see cref="ESRI.ArcGIS.CatalogUI.IGxDialog.DoModalOpen(int,out IEnumGxObject)"/> to select a single file.
        /// </summary>
        /// <param name="gxDialog">The dialog to open.</param>
        /// <param name="window">The window which will own the dialog.</param>
        /// <returns>The selected file (or null, if none was selected).</returns>
        public static IGxObject DoModalOpenSingleSelection(this IGxDialog gxDialog, Window window)
        {
            IGxObject file = null;
            // GetWindow resolves the top-level window holding the element, so the dialog is owned
            // by the whole window.
            WindowInteropHelper helper = new WindowInteropHelper(System.Windows.Window.GetWindow(window));
            // DoModalOpen takes an int handle; on 64-bit, converting a handle outside the int
            // range throws OverflowException.
            int handle = (int)helper.Handle;

            IEnumGxObject resultObjects;

            // Returns false when the dialog is cancelled, leaving the result null.
            if (gxDialog.DoModalOpen(handle, out resultObjects))
            {
                IGxObject finalLocation = gxDialog.FinalLocation;

                // Only the first selected object is returned; any others are ignored.
                file = resultObjects.Next();
            }
            return file;
        }

        /// <summary>
        /// Simple class to hold the information about a particular file filter in the IGxFileFilter interface.
        /// </summary>
        public class GxFileFilterItem
        {
            public string Extension { get; set; }
            public string Description { get; set; }
            public string BitmapPath { get; set; }
            /// <summary>
            /// Bitmap handles are kept as the raw ints reported by GetFileType.
            /// </summary>
            public int SmallBitmapHandle { get; set; }
            public int LargeBitmapHandle { get; set; }
        }

        /// <summary>
        /// Iterable enumerator sequence for the file filters of a particular IGxFileFilter object.
        /// </summary>
        /// <param name="fileFilter">The IGxFileFilter object to iterate a sequence of IGxFilterItems based on its FileTypeCount.</param>
        /// <returns>A sequence of GxFileFilterItems marshalled from a IGxFileFilter object.</returns>
        public static IEnumerable<GxFileFilterItem> GetEnumerator(this IGxFileFilter fileFilter)
        {
            // A null filter yields an empty sequence instead of throwing. Because of yield,
            // nothing is read from the filter until enumeration starts.
            if (fileFilter != null)
            {
                // The count is read once, so types added during enumeration are not visited.
                int count = fileFilter.FileTypeCount;
                for (int i = 0; i < count; i++)
                {
                    string extension, description, bitmapPath;
                    int smallBitmapHandle, largeBitmapHandle;

                    fileFilter.GetFileType(i, out extension, out description, out bitmapPath, out smallBitmapHandle, out largeBitmapHandle);
                    yield return new GxFileFilterItem()
                    {
                        Extension = extension,
                        Description = description,
                        BitmapPath = bitmapPath,
                        SmallBitmapHandle = smallBitmapHandle,
                        LargeBitmapHandle = largeBitmapHandle
                    };
                }
            }
        }

        /// <summary>
        /// Gets a particular IGxFilterItem of the IGxFilterItem sequence from a provided index.
        /// </summary>
        /// <param name="fileFilter">The IGxFileFilter object to retrieve the file type from.</param>
        /// <param name="index">The index of the type to query.</param>
        /// <returns>A GxFileFilterItem object if one is present at the index provided. Returns null if the file type cannot be read.</returns>
        public static GxFileFilterItem GetFileTypeItem(this IGxFileFilter fileFilter, int index)
        {
            // Unlike GetEnumerator, a null filter throws here.
            if (fileFilter == null)
            {
                throw new NullReferenceException("fileFilter cannot be null.");
            }
            else if (index >= fileFilter.FileTypeCount)
            {
                throw new IndexOutOfRangeException("index " + index + " is too big. Count = " + fileFilter.FileTypeCount);
            }
            else if (index < 0)
            {
                throw new IndexOutOfRangeException("index cannot be less than 0.");
            }
            else
            {
                try
                {
                    string extension, description, bitmapPath;
                    int smallBitmapHandle, largeBitmapHandle;
                    fileFilter.GetFileType(index, out extension, out description, out bitmapPath, out smallBitmapHandle, out largeBitmapHandle);
                    return new GxFileFilterItem()
                    {
                        Extension = extension,
                        Description = description,
                        BitmapPath = bitmapPath,
                        SmallBitmapHandle = smallBitmapHandle,
                        LargeBitmapHandle = largeBitmapHandle
                    };
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
    }
}
