/*
 * Button that opens the video search window through the master video controller, calling the base
 * click handler first and logging any exception.
 */
using System;
using log4net;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
  public class ShowVideoSearchWindowButton : AbstractButton
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(ShowVideoSearchWindowButton));

    protected override void OnClick()
    {
      try
      {
        base.OnClick();
        Extension.MasterVideoVM.MasterVideoVMController.ShowVideoSearchWindow();
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
      }
    }
  }
}
