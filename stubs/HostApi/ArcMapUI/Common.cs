// Stand-in for the desktop GIS host API (ESRI.ArcGIS.ArcMapUI): only the members this project calls.
using ESRI.ArcGIS.Carto;

namespace ESRI.ArcGIS.ArcMapUI
{
  public interface IMxDocument
  {
    IMap FocusMap { get; set; }
    IActiveView ActiveView { get; set; }
    IContentsView[] ContentsView { get; }
    void UpdateContents();
  }
}
