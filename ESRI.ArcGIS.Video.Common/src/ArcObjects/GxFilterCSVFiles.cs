using ESRI.ArcGIS.Catalog;

namespace ESRI.ArcGIS.Video.Common.ArcObjects
{
    /// <summary>
    /// Custom GxObject Filter for CSV files
    /// </summary>
    public class GxFilterCSVFiles : IGxObjectFilter
    {
        /// <summary>
        /// Value reported when an object cannot be chosen
        /// </summary>
        private const esriDoubleClickResult InvalidChoiceResult = esriDoubleClickResult.esriDCRShowChildren;

        /// <summary>
        /// Filter reasult
        /// </summary>
        public bool CanDisplayObject(IGxObject @object)
        {
            // EndsWith is case-sensitive, so only names ending in lower-case ".csv" match. Folders
            // stay visible so the user can navigate into them.
            if (@object.Name.EndsWith(".csv") || @object is GxFolder)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Filter result
        /// </summary>
        public bool CanSaveObject(IGxObject Location, string newObjectName, ref bool objectAlreadyExists)
        {
            // An empty name is refused. Any non-empty name is accepted, whether or not the object
            // already exists.
            if (newObjectName.Length > 0) { return true; }
            return false;
        }

        /// <summary>
        /// Filter result
        /// </summary>
        public bool CanChooseObject(IGxObject @object, ref esriDoubleClickResult result)
        {
            if (@object.Name.EndsWith(".csv"))
            { 
                result = esriDoubleClickResult.esriDCRChooseAndDismiss;
                return true; 
            }
            // Objects that are not CSV files get InvalidChoiceResult rather than a dismiss value.
            result = InvalidChoiceResult;
            return false;
        }
        /// <summary>
        /// Filter description
        /// </summary>
        public string Description { get { return ".csv"; } }

        /// <summary>
        /// Filter name
        /// </summary>
        public string Name { get { return ".csv IGxObjectFilter"; } }
    }
}
