using System.ComponentModel;
namespace ESRI.ArcGIS.Video.Base.Model
{
    /// <summary>
    /// Interface to the Video Time Sync Info viewmodel. This will contain information such as layers and time extent.
    /// </summary>
    public interface IVideoTimeSyncInfo
    {
        /// <summary>
        /// Gets the video id
        /// </summary>
        int VideoID { get; }

        /// <summary>
        /// Gets or sets the value to sync time extent of arcmap based on current video frame
        /// </summary>
        bool IsSyncTimeExtentToVideoEnabled { get; set; }

        /// <summary>
        /// Gets or sets the value to the refresh rate of the map to video sync
        /// </summary>
        double RefreshRate { get; set; }

        /// <summary>
        /// Gets or sets the value for the time forward buffer
        /// </summary>
        int TimeForwardBuffer { get; set; }

        /// <summary>
        /// Gets or sets the value for the time forward buffer Units
        /// </summary>
        string TimeForwardBufferUnits { get; set; }

        /// <summary>
        /// Gets or sets the value for the time backward buffer
        /// </summary>
        int TimeBackwardBuffer { get; set; }

        /// <summary>
        /// Gets or sets the value for the time backward buffer Units
        /// </summary>
        string TimeBackwardBufferUnits { get; set; }

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
