using System;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Events
{
    /// <summary>
    /// Carries which player function was invoked.
    /// </summary>
    public class VideoPlayerFunctionEventArgs : EventArgs
    {
        public PlayerFunctions PlayerFunction { get; set; }
    }
}
