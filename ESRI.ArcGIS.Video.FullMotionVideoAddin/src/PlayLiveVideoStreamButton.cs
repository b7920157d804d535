/*
 * Button that opens the add-live-stream window through the master video controller; exceptions are
 * logged instead of thrown, and whether it is enabled follows AbstractButton.
 */
using System;
using log4net;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
  public class PlayLiveVideoStreamButton : AbstractButton
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(PlayLiveVideoStreamButton));

    public PlayLiveVideoStreamButton()
    {
    }

    protected override void OnClick()
    {
      try
      {
        Extension.MasterVideoVM.MasterVideoVMController.ShowAddLiveStreamWindow();
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
      }
    }
  }
}
