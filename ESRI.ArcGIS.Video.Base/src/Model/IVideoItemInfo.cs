using System;
using System.ComponentModel;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Model
{
    /// <summary>
    /// Interface to Video Item Info
    /// </summary>
    public interface IVideoItemInfo
    {
        /// <summary>
        /// Gets the formatting source uri of file path or live stream
        /// </summary>
        string FormattedSourceUri { get; }

        /// <summary>
        /// Gets or sets the unique Video ID
        /// </summary>
        int VideoID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to add default data when digitizing
        /// </summary>
        bool IsAddDefaultDataWhenDigitizingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether digitizing is enabled
        /// </summary>
        bool IsDigitizingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to adjust the frame outline for video that has a field of view and shortage of frame outline
        /// </summary>
        bool IsFrameOutlineCorrectionEnabled { get; set; }

        /// <summary>
        /// Gets or sets the Short Name of the file, if any.
        /// </summary>
        string ShortName { get; set; }

        /// <summary>
        /// Gets or sets the source UI of file path or live stream.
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

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
