// Stand-in for the desktop GIS host API (ESRI.ArcGIS.DataSourcesFile): only the members this project calls.
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesFile
{
    public class DEFileTypeClass : IGPDataType { }
    public class DEFolderTypeClass : IGPDataType { }
    public class DEFileClass : GPTextValue { }
    public class DEFolderClass : GPTextValue { }
}
