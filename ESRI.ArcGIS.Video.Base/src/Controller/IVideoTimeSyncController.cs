using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ESRI.ArcGIS.Video.Base.Model;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Interface to the Video Time Sync Controller used to sync time extent of map with video
    /// </summary>
    public interface IVideoTimeSyncController
    {
        /// <summary>
        /// Gets or sets the VideoTimeSyncInfo
        /// </summary>
        IVideoTimeSyncInfo VideoTimeSyncInfo { get; set; }

        /// <summary>
        /// Gets or sets the available layers that support temporal time extent
        /// </summary>
        ObservableCollection<String> TimeAwareLayers { get; set; }

        /// <summary>
        /// Sets the time extent of the ArcMap Map Control to the passed in DateTime.
        /// </summary>
        /// <param name="dateTime">DateTime to use</param>
        void SetTimeExtent(DateTime? dateTime);

        /// <summary>
        /// Refreshes the Time Aware Layers collection to populate new map layers.
        /// </summary>
        void RefreshTimeAwareLayersCollection();

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
