/*
 * Static accessors to the running ArcMap application and its document, all derived from the
 * add-in's stored IMxApplication hook.
 */
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Video.FullMotionVideoAddin.Internal;


namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
  internal static class ArcMap
  {
    public static IApplication Application
    {
      get
      {
        // The hook is looked up lazily, cached once found, and also published to
        // Video.ArcMap.Application; while GetHook returns null, the lookup repeats on each read.
        if (s_app == null)
          s_app = Video.ArcMap.Application = AddInStartupObject.GetHook<IMxApplication>() as IApplication;

        return s_app;
      }
    }

    public static IMxDocument Document
    {
      get
      {
        // Null while the application hook is unavailable, and also null when the document is not
        // an IMxDocument.
        return Application == null ? null : Application.Document as IMxDocument;
      }
    }

    public static IMxApplication ThisApplication
    {
      get
      {
        return Application as IMxApplication;
      }
    }

    public static IDockableWindowManager DockableWindowManager
    {
      get
      {
        return Application as IDockableWindowManager;
      }
    }

    public static IDocumentEvents_Event Events
    {
      get
      {
        // Each read refreshes the cached event source from the current document.
        s_docEvent = Document as IDocumentEvents_Event;
        return s_docEvent;
      }
    }
    static IApplication s_app = null;
    static IDocumentEvents_Event s_docEvent;


  }

}
