// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Catalog): only the members this project calls.
using ESRI.ArcGIS.CatalogUI;

namespace ESRI.ArcGIS.Catalog
{
  public interface IGxCatalog
  {
    IGxFileFilter FileFilter { get; }
  }
}
