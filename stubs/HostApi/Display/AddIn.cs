// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Display): only the members this project calls.
using System;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
  public class CharacterMarkerSymbolClass : SymbolBase
  {
  }

  public class PictureMarkerSymbolClass : SymbolBase
  {
  }

  public enum esriScreenCache
  {
    esriNoScreenCache
  }

  public enum esriRasterOpCode
  {
    esriROPCopyPen,
    esriROPNotXOrPen
  }

  public interface IRubberBand
  {
    IGeometry TrackNew(IScreenDisplay screenDisplay, ISymbol symbol);
  }

  /// <summary>Lets the user drag a rectangle on the map; that needs the host's window and mouse.</summary>
  public class RubberEnvelopeClass : IRubberBand
  {
    public IGeometry TrackNew(IScreenDisplay screenDisplay, ISymbol symbol)
    {
      throw new NotSupportedException("Tracking a drag on the map needs the host's window.");
    }
  }
}
