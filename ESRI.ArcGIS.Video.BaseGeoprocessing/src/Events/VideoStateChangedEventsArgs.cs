using System;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Events
{
    /// <summary>
    /// Carries the new video state when playback state changes.
    /// </summary>
    public class VideoStateChangedEventsArgs : EventArgs
    {
        public VideoState VideoState { get; set; }
    }
}
