/*
 * Button that finds the video manager dockable window by its registered ID and shows it, logging
 * any exception raised along the way.
 */
using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
  public class ShowVideoManagerWindowButton : AbstractButton
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(ShowVideoManagerWindowButton));

    public ShowVideoManagerWindowButton()
    {
    }

    protected override void OnClick()
    {
      try
      {
        UID UID = new UIDClass();
        UID.Value = ThisAddIn.IDs.VideoManagerDockableWindow;

        // A null result, which means no window is registered under that ID, leaves the click with
        // no effect.
        IDockableWindow window = ArcMap.DockableWindowManager.GetDockableWindow(UID);
        if (window != null)
        {
          window.Show(true);
        }
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
      }
    }
  }
}
