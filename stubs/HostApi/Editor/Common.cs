// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Editor): only the members this project calls.
using ESRI.ArcGIS.Carto;

namespace ESRI.ArcGIS.Editor
{
  public interface IEditTemplate
  {
    string Name { get; }
    ILayer Layer { get; }
  }

  public interface IEditor3 : IEditor
  {
    int TemplateCount { get; }
    IEditTemplate CurrentTemplate { get; }
  }
}
