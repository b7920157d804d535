/*
 * Declares the settings a hardware-acceleration controller exposes: WPF render mode, bitmap
 * scaling mode, a render-capability query, and applying the render mode to window targets.
 */
using System.Windows.Interop;
using ESRI.ArcGIS.Video.Common.Enums;
namespace ESRI.ArcGIS.Video.Base.Controller
{
    public interface IHardwareAccelerationController
    {
        RenderMode ProcessRenderMode { get; set; }

        BitmapScaling BitmapScalingMode { get; set; }

        int GetRenderCapability();

        void SetProcessRenderModeForAllHwndTargets();
    }
}
