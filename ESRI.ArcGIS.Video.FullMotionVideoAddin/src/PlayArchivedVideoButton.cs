/*
 * Button that asks the master video controller to add a video, logging any exception instead of
 * letting it reach the host.
 */
using System;
using log4net;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
  public class PlayArchivedVideoButton : AbstractButton
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(PlayArchivedVideoButton));

    protected override void OnClick()
    {
      try
      {
        Extension.MasterVideoVM.MasterVideoVMController.AddVideo();
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
      }
    }
  }
}
