// Stand-in for the desktop GIS host API (ESRI.ArcGIS.CatalogUI): only the members this project calls.
using ESRI.ArcGIS.Catalog;

namespace ESRI.ArcGIS.CatalogUI
{
  public interface IGxApplication
  {
    IGxCatalog Catalog { get; }
  }
}
