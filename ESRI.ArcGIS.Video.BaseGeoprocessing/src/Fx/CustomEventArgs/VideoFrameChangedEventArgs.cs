using System;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Fx.CustomEventArgs
{
    /// <summary>
    /// Raised when the player moves to another video frame.
    /// </summary>
    public class VideoFrameChangedEventArgs : EventArgs
    {
    }
}
