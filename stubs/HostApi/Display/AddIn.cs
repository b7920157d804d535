// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Display): only the members this project calls.
namespace ESRI.ArcGIS.Display
{
  public class CharacterMarkerSymbolClass : SymbolBase
  {
  }

  public class PictureMarkerSymbolClass : SymbolBase
  {
  }
}
