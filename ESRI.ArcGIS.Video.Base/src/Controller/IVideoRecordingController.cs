using System.ComponentModel;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Interface to Video Recording Controller to start and stop recording logic
    /// </summary>
    public interface IVideoRecordingController
    {
        /// <summary>
        /// Gets or sets the video recording information
        /// </summary>
        IVideoRecordingInfo VideoRecordingInfo { get; set; }

        /// <summary>
        /// Starts recording from playback or stops recording
        /// </summary>
        void StartStopRecording();

        /// <summary>
        /// Start recording the Live Stream
        /// </summary>
        void StartRecordingLiveStream(string fileOutputPath);

        /// <summary>
        /// Start recording the Live Stream
        /// </summary>
        /// <param name="fileOutputPath">File Path to where video will be recorded</param>
        /// <param name="videoFileExtension">File extension for the archived live stream </param>
        void StartRecordingLiveStream(string fileOutputPath, VideoFileExtensions videoFileExtension);

        /// <summary>
        /// Stop recording the Live Stream
        /// </summary>
        void StopRecordingLiveStream();

        /// <summary>
        /// Loads the recorded feature class into arcmap
        /// </summary>
        void LoadRecordedFeatureClassesIntoArcMap();

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
