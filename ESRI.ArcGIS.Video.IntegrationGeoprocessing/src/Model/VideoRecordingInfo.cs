using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;

namespace ESRI.ArcGIS.Video.IntegrationGeoprocessing.Model
{
    /// <summary>
    /// Holds the archiving flag and the three layer names; a name stays null until
    /// CreateDefaultFeatureClasses finds a unique one.
    /// </summary>
    public class VideoRecordingInfo : IVideoRecordingInfo
    {
        #region Member Variables
        private bool isVideoArchivingEnabled;

        private IFeatureClassName framePlatformFCName;
        private IFeatureClassName frameCenterFCName;
        private IFeatureClassName frameOutlineFCName;
        #endregion

        #region Properties

        public bool IsVideoArchivingEnabled
        {
            get { return isVideoArchivingEnabled; }
            set { isVideoArchivingEnabled = value; }
        }

        public IFeatureClassName PlatformFCName
        {
            get { return framePlatformFCName; }
            set { framePlatformFCName = value; }
        }

        public IFeatureClassName FrameCenterFCName
        {
            get { return frameCenterFCName; }
            set { frameCenterFCName = value; }
        }

        public IFeatureClassName FrameOutlineFCName
        {
            get { return frameOutlineFCName; }
            set { frameOutlineFCName = value; }
        }

        #endregion
    }
}
