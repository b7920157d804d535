using System;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Model
{
    /// <summary>
    /// Interface to Video Item Info
    /// </summary>
    public interface IVideoItemInfo
    {
        /// <summary>
        /// Gets the formatted source uri of the file path or live stream
        /// </summary>
        string FormattedSourceUri { get; }

        /// <summary>
        /// Gets or sets the unique Video ID
        /// </summary>
        Guid VideoID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to adjust the frame outline of video whose outline is short of its field of view
        /// </summary>
        bool IsFrameOutlineCorrectionEnabled { get; set; }

        /// <summary>
        /// Gets or sets the Short Name of the file, if any.
        /// </summary>
        string ShortName { get; set; }

        /// <summary>
        /// Gets or sets the source uri of the file path or live stream.
        /// </summary>
        Uri SourceUri { get; set; }

        /// <summary>
        /// Gets or sets the video file type.
        /// </summary>
        VideoFileType VideoFileType { get; set; }

        /// <summary>
        /// Gets a value indicating whether live stream.
        /// </summary>
        bool IsLiveStream { get; }
    }
}
