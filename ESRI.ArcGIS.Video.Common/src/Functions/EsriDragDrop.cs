using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.esriSystem;
using DataFormats = System.Windows.Forms.DataFormats;

namespace ESRI.ArcGIS.Video.Common.Functions
{
    /// <summary>
    ///     Utility class to read ESRI drag/drop formats. Currently supports:
    ///     ESRI Geodatabase Dataset Names, FileDrop.
    /// </summary>
    public class EsriDragDrop
    {
        private const string DATAOBJECT_ESRINAMES = "ESRI Names";

        /// <summary>
        ///     Determines if the <paramref name="dataObject" /> is supported by this utility class.
        /// </summary>
        public static bool IsValid(IDataObject dataObject)
        {
            // Only the presence of a format is checked; the data itself may still yield no paths.
            return dataObject.GetDataPresent(DATAOBJECT_ESRINAMES) || dataObject.GetDataPresent(DataFormats.FileDrop);
        }

        /// <summary>
        ///     Returns a list of paths in the dragdrop event. ESRI Drag/Drop object can support
        ///     multiple names. Currently, this returns the dataset's full path.
        /// </summary>
        public static List<string> GetPaths(IDataObject dataObject, List<esriDatasetType> esriDatasetTypes)
        {
            var paths = new List<string>();
            // The helper wraps the raw data object so ArcObjects can read the names from it.
            IDataObjectHelper dataObjectHelper = new DataObjectHelperClass();
            dataObjectHelper.InternalObject = dataObject;

            // Names take priority over files; when both are present, only the dataset names are
            // returned.
            if (dataObjectHelper.CanGetNames())
            {
                IEnumName names = dataObjectHelper.GetNames();

                IName name;
                // Next returns null when the enumeration is exhausted, which ends the loop.
                while ((name = names.Next()) != null)
                {
                    if (name is IDatasetName)
                    {
                        var datasetName = (IDatasetName)name;
                        // A dataset whose type is not listed is skipped silently; a null list
                        // throws here.
                        if (esriDatasetTypes.Contains(datasetName.Type))
                        {
                            // The path is the workspace path joined with the dataset name, for
                            // example a geodatabase folder plus the dataset name.
                            string path = Path.Combine(datasetName.WorkspaceName.PathName, datasetName.Name);
                            paths.Add(path);
                        }
                    }
                }
            }
            else if (dataObjectHelper.CanGetFiles())
            {
                var items = (string[])dataObjectHelper.GetFiles();
                foreach (string item in items)
                {
                    paths.Add(item);
                }
            }

            return paths;
        }
    }
}
