// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geoprocessing): only the members this project calls.
namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGPTool
    {
        string PathName { get; }
    }
}
