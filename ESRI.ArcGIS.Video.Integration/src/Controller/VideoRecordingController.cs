using System;
using System.IO;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Functions;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    /// <summary>
    /// Switches the recording of one video on and off: the metadata archive to feature classes,
    /// which MasterVideoVMController starts when IsVideoArchivingEnabled changes, and the recording
    /// of a live stream to a file.
    /// </summary>
    public class VideoRecordingController : AbstractNotifyPropertyChanged, IVideoRecordingController
    {
        private readonly IVideoItem videoItem;
        private IVideoRecordingInfo videoRecordingInfo;

        public VideoRecordingController(IVideoItem item, IVideoRecordingInfo info)
        {
            videoItem = item;
            VideoRecordingInfo = info;
        }

        public IVideoRecordingInfo VideoRecordingInfo
        {
            get { return videoRecordingInfo; }
            set
            {
                var oldValue = videoRecordingInfo;
                videoRecordingInfo = value;
                OnPropertyChanged("VideoRecordingInfo", oldValue, value);
            }
        }

        public void StartStopRecording()
        {
            VideoRecordingInfo.IsVideoArchivingEnabled = !VideoRecordingInfo.IsVideoArchivingEnabled;
        }

        public void StartRecordingLiveStream(string fileOutputPath)
        {
            StartRecordingLiveStream(fileOutputPath, VideoRecordingInfo.SelectedVideoFileExtension);
        }

        /// <summary>
        /// Records into a new file in the folder, named after the stream and the start time, for
        /// example Stream_20240101_120000.ts.
        /// </summary>
        public void StartRecordingLiveStream(string fileOutputPath, VideoFileExtensions videoFileExtension)
        {
            var name = GeneralFunctions.RemoveSpecialCharacters(videoItem.VideoItemInfo.ShortName) + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "." + videoFileExtension;
            VideoRecordingInfo.IsRecordingLiveStream =
                videoItem.VideoMasterController.VideoPlayerController.StartLiveStreamRecording(Path.Combine(fileOutputPath, name));
        }

        public void StopRecordingLiveStream()
        {
            videoItem.VideoMasterController.VideoPlayerController.StopLiveStreamRecording();
            VideoRecordingInfo.IsRecordingLiveStream = false;
        }

        /// <summary>
        /// Adds a layer to the focus map for each feature class the metadata is recorded to.
        /// </summary>
        public void LoadRecordedFeatureClassesIntoArcMap()
        {
            foreach (var featureClassName in new[] { VideoRecordingInfo.PlatformFCName, VideoRecordingInfo.FrameCenterFCName, VideoRecordingInfo.FrameOutlineFCName })
            {
                if (featureClassName == null)
                {
                    continue;
                }
                var featureClass = (IFeatureClass)((IName)featureClassName).Open();
                IFeatureLayer featureLayer = new FeatureLayerClass { FeatureClass = featureClass, Name = ((IDatasetName)featureClassName).Name };
                ArcMap.Document.FocusMap.AddLayer(featureLayer);
            }
        }
    }
}
