// Stand-in for the desktop GIS host API (ESRI.ArcGIS, runtime binding): only the members this project calls.
namespace ESRI.ArcGIS
{
  public enum ProductCode
  {
    Engine = 1,
    Desktop = 2,
    Server = 3
  }
}
