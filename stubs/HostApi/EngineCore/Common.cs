// Stand-in for the desktop GIS host API (ESRI.ArcGIS.EngineCore): only the members this project calls.
namespace ESRI.ArcGIS.EngineCore
{
  public interface IGraphicTracker
  {
    int Count { get; }
    bool SuspendUpdate { get; set; }
    void Initialize(object map);
    IGraphicTrackerSymbol CreateSymbol(ESRI.ArcGIS.Display.ISymbol symbol, object symbolSettings);
    int Add(ESRI.ArcGIS.Geometry.IGeometry geometry, IGraphicTrackerSymbol symbol);
    void Remove(int id);
    void RemoveAll();
    void SetGeometry(int id, ESRI.ArcGIS.Geometry.IGeometry geometry);
    void SetSymbol(int id, IGraphicTrackerSymbol symbol);
    void SetVisible(int id, bool visible);
    void SetPointSymbolSize(int id, double size);
    void SetOrientationMode(int id, esriGTOrientation orientation);
    void SetPointOrientation(int id, double x, double y, double z);
  }
}
