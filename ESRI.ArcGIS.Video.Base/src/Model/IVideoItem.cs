using System;
using System.ComponentModel;
using System.IO;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Video.Base.Model
{
    /// <summary>
    /// Interface to container responsible for encapsulating all video related information and user interfaces.
    /// A video can be either an MPEG4 file or Axis Live Stream.
    /// </summary>
    public interface IVideoItem
    {
        /// <summary>
        /// Gets or sets the video item information
        /// </summary>
        IVideoItemInfo VideoItemInfo { get; set; }
 
        /// <summary>
        /// Gets or sets the VideoBookmarkController
        /// </summary>
        IVideoBookmarkController VideoBookmarkController { get; set; }

        /// <summary>
        /// Gets or sets the VideoDigitizingController
        /// </summary>
        IVideoDigitizingController VideoDigitizingController { get; set; }

        /// <summary>
        /// Gets or sets the Video GraphicsController
        /// </summary>
        IVideoGraphicsController VideoGraphicsController { get; set; }

        /// <summary>
        /// Gets or sets the Video Generate Images Controller to generate images from either the Live Stream or Replay Buffer
        /// </summary>
        IVideoGenerateImagesController VideoGenerateImagesController { get; set; }

        /// <summary>
        /// Gets or sets the video master controller
        /// </summary>
        IVideoMasterController VideoMasterController { get; set; }

        /// <summary>
        /// Gets or sets the VideoRecordingController
        /// </summary>
        IVideoRecordingController VideoRecordingController { get; set; }

        /// <summary>
        /// Gets or sets the VideoTimeSyncController
        /// </summary>
        IVideoTimeSyncController VideoTimeSyncController { get; set; }

        /// <summary>
        /// Gets or sets the VideoXFormController
        /// </summary>
        IVideoXFormController VideoXFormController { get; set; }

        /// <summary>
        /// Gets or sets the VideoPanZoomController
        /// </summary>
        IVideoPanZoomController VideoPanZoomController { get; set; }

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
