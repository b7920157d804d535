// Stand-in for the desktop GIS host API (ESRI.ArcGIS.GeoprocessingUI): only the members this project calls.
namespace ESRI.ArcGIS.GeoprocessingUI
{
}
