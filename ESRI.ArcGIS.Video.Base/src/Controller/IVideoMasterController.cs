using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Effects;
using log4net;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using System.Timers;
using System.Collections.Concurrent;
using System.IO;
using ESRI.ArcGIS.Video.Common.Properties;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Interface to Controller responsible for managing both WMV or Axis Live Stream.
    /// </summary>
    public interface IVideoMasterController
    {
        /// <summary>
        /// Gets the file path to the VideoPlayerNeo used for a replay buffer directory for live stream
        /// </summary>
        string BufferPlayerFilePath { get; }

        /// <summary>
        /// Gets a value indicating whether the live stream replay buffer is enabled
        /// </summary>
        bool IsLiveStreamReplayBufferEnabled { get; }

       /// <summary>
       /// Gets or sets a value indicating whether to receive bitmap images from the video player
       /// </summary>
       bool IsReceiveBitmapImagesEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we are playing transport elements from the streaming video
        /// </summary>
        bool KeyFramesOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether looping for current video is enabled
        /// </summary>
        bool IsVideoLoopingEnabled { get; set; }

        /// <summary>
        /// Gets or sets the current video state
        /// </summary>
        VideoState VideoState { get; set; }

        /// <summary>
        /// Configure trick play feature to play back transport elements from the streaming video
        /// </summary>
        /// <param name="isTrickPlayEnabled">TrickPlay is enabled</param>
        void ConfigureTrickPlay(bool isTrickPlayEnabled);

        /// <summary>
        /// Destroys video players
        /// </summary>
        void DestroyVideoPlayers();

        /// <summary>
        /// Load the source uri
        /// </summary>
        /// <param name="uri">Uri from the video item info</param>
        /// <param name="recreatePlayer">Recreate the video player</param>
        /// <returns>True if load was successful</returns>
        bool LoadSourceUri(Uri uri, bool recreatePlayer);

        /// <summary>
        /// Manage live stream buffer and start/stop live stream replay buffer
        /// </summary>
        void ManageLiveStreamReplayBuffer(bool isLiveStreamBufferEnabled);

        /// <summary>
        /// Gets the MetadataProducer
        /// </summary>
        IMetadataProducer MetadataProducer { get; }

        /// <summary>
        /// Gets or sets the VideoPlayerController. The video player is responsible
        /// for controlling the video playback.
        /// </summary>
        IVideoPlayerController VideoPlayerController { get; set; }

        /// <summary>
        /// Gets or sets the imagery manager
        /// </summary>
        /// <remarks>The imagery manager is responsible for generating image chips and solely used for the UI</remarks>
        IVideoImageryController VideoImageryController { get; set; }

        /// <summary>
        /// Event to received image data from video player
        /// </summary>
        event EventHandler ReceivedImage2;

        /// <summary>
        /// Event to be triggered upon state of video is changed
        /// </summary>
        event EventHandler<VideoStateChangedEventsArgs> VideoStateChanged;
    
    }
}
