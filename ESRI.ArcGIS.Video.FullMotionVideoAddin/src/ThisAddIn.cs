/*
 * Constant identity strings for the add-in, the IDs under which its buttons, tools, extension and
 * dockable window are registered, and a helper that turns such a string into a UID.
 */
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
  internal static class ThisAddIn
  {
    internal static string Name
    {
      get { return "Full Motion Video"; }
    }

    internal static string AddInID
    {
      get { return "{8fabc7d1-bf8c-47ba-96a3-ad7101159453}"; }
    }

    internal static string Company
    {
      get { return "Example Software"; }
    }

    internal static string Version
    {
      get { return "1.3.2"; }
    }

    internal static string Description
    {
      get { return "Provides tools for playback and analysis of video files."; }
    }

    internal static string Author
    {
      get { return "Example Software"; }
    }

    internal static string Date
    {
      get { return "1/25/2017"; }
    }

    /// <summary>
    /// Extension method that wraps any ID string in a new UIDClass, for example
    /// IDs.VideoManagerDockableWindow.ToUID(), which is the form ArcObjects lookups such as
    /// GetDockableWindow take.
    /// </summary>
    internal static UID ToUID(this string id)
    {
      var addinID = new UIDClass();
      addinID.Value = id;

      return addinID;
    }

    /// <summary>
    /// Each value has to equal the ID the host registered for that component;
    /// ShowVideoManagerWindowButton uses VideoManagerDockableWindow to look up its window, and a
    /// mismatch there makes the lookup return null.
    /// </summary>
    internal class IDs
    {
      internal static string PlayLiveVideoStreamButton
      {
        get { return "ESRI_ArcGIS_Video_PlayLiveVideoStreamButton"; }
      }

      internal static string PlayArchivedVideoButton
      {
        get { return "ESRI_ArcGIS_Video_PlayArchivedVideoButton"; }
      }

      internal static string ShowVideoManagerWindowButton
      {
        get { return "ESRI_ArcGIS_Video_ShowVideoManagerWindowButton"; }
      }

      internal static string ShowVideoSearchWindowButton
      {
        get { return "ESRI_ArcGIS_Video_ShowVideoSearchWindowButton"; }
      }

      internal static string DrawVideoSearchAreaTool
      {
        get { return "ESRI_ArcGIS_Video_DrawVideoSearchAreaTool"; }
      }

      internal static string DisplayMapPointOnVideoTool
      {
        get { return "ESRI_ArcGIS_Video_DisplayMapPointOnVideoTool"; }
      }

      internal static string FullMotionVideoExtension
      {
        get { return "Esri_FullMotionVideoAddin_FullMotionVideoExtension"; }
      }

      internal static string VideoManagerDockableWindow
      {
        get { return "ESRI_ArcGIS_Video_ArcMapVideoAddin_VideoManagerDockableWindow"; }
      }
    }
  }
}
