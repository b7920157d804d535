// Stand-in for the desktop GIS host API (ESRI.ArcGIS.EngineCore): only the members this project calls.
namespace ESRI.ArcGIS.EngineCore
{
  public interface IGraphicTracker
  {
  }
}
