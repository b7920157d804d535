// Stand-in for the desktop GIS host API (ESRI.ArcGIS.ArcMapUI): only the members this project calls.
using System;

namespace ESRI.ArcGIS.ArcMapUI
{
  public interface IMxApplication
  {
  }

  /// <summary>The document's events that an add-in attaches handlers to.</summary>
  public interface IDocumentEvents_Event
  {
    event Action OpenDocument;
    event Action CloseDocument;
  }
}
