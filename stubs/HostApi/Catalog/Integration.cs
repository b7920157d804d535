// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Catalog): only the members this project calls.
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Catalog
{
    /// <summary>The host's filter for feature classes: it offers datasets of the feature class type.</summary>
    public class GxFilterFeatureClassesClass : IGxObjectFilter
    {
        public string Name { get { return "Feature Classes"; } }
        public string Description { get { return "Feature Classes"; } }

        public bool CanChooseObject(IGxObject @object, ref esriDoubleClickResult result)
        {
            var dataset = @object as IGxDataset;
            return dataset != null && dataset.Type == esriDatasetType.esriDTFeatureClass;
        }

        public bool CanDisplayObject(IGxObject @object)
        {
            esriDoubleClickResult result = esriDoubleClickResult.esriDCRDefault;
            return @object is IGxFolder || @object is IGxDatabase || CanChooseObject(@object, ref result);
        }

        public bool CanSaveObject(IGxObject location, string newObjectName, ref bool objectAlreadyExists)
        {
            return location is IGxDatabase;
        }
    }

    /// <summary>The host's filter for containers: it offers folders and geodatabases.</summary>
    public class GxFilterContainersClass : IGxObjectFilter
    {
        public string Name { get { return "Folders and Geodatabases"; } }
        public string Description { get { return "Folders and Geodatabases"; } }

        public bool CanChooseObject(IGxObject @object, ref esriDoubleClickResult result)
        {
            return @object is IGxFolder || @object is IGxDatabase;
        }

        public bool CanDisplayObject(IGxObject @object)
        {
            return @object is IGxFolder || @object is IGxDatabase;
        }

        public bool CanSaveObject(IGxObject location, string newObjectName, ref bool objectAlreadyExists)
        {
            return false;
        }
    }
}
