using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Controller;
using ESRI.ArcGIS.Video.GvParGeoprocessing.Controller;

namespace ESRI.ArcGIS.Video.IntegrationGeoprocessing.Model
{
    /// <summary>
    /// Holds an item's info together with its recording and player controllers; CreateVideoItemVM
    /// sets both controllers before the item is added to the list.
    /// </summary>
    public class VideoItem : IVideoItem
    {
        public VideoItem(VideoItemInfo info)
        {
            VideoItemInfo = info;
        }
        
        private IVideoItemInfo videoInfo;
        public IVideoItemInfo VideoItemInfo
        {
            get { return videoInfo; }
            set { videoInfo = value; }
        }

        private IVideoRecordingController videoRecordingController;
        public IVideoRecordingController VideoRecordingController
        {
            get { return videoRecordingController; }
            set { videoRecordingController = value; } 
        }

        private IVideoMasterController videoMasterController;
        public IVideoMasterController VideoMasterController
        {
            get { return videoMasterController; }
            set { videoMasterController = value; }
        }
    }
}
