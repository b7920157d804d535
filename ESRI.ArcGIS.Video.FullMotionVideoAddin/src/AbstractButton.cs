/*
 * Base class for toolbar buttons that share one enable rule: a button is clickable only while the
 * ArcMap hook is available and the extension instance exists and reports itself enabled.
 */
using ESRI.ArcGIS.Desktop.AddIns;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
  public abstract class AbstractButton : Button
  {
    protected FullMotionVideoExtension Extension
    {
      get
      {
        return FullMotionVideoExtension.Instance;
      }
    }

    protected bool IsExtensionEnabled
    {
      get { return Extension != null && Extension.IsEnabled; }
    }

    protected override void OnUpdate()
    {
      Enabled = ArcMap.Application != null && IsExtensionEnabled;
    }
  }
}
