using System;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing;

namespace ESRI.ArcGIS.Video.IntegrationGeoprocessing.Model
{
    public class VideoItemInfo : IVideoItemInfo
    {
        #region Member Variables
        private Guid videoID;

        private Uri sourceUri;
        private string formattedSourceUri;

        private VideoFileType videoFileType;
        private string shortName;

        private bool isFrameOutlineCorrectionEnabled;
        #endregion

        public Guid VideoID
        {
            get{ return videoID; }
            set { videoID = value; }
        }

        /// <summary>
        /// The setter also fills FormattedSourceUri; a null value leaves the old formatted value in
        /// place.
        /// </summary>
        public Uri SourceUri
        {
            get { return sourceUri; }
            set
            {
                sourceUri = value;
                if (sourceUri != null)
                {
                    // Unlike validation, this check does not require a well-formed string, so a
                    // relative URI counts as a stream here.
                    bool isStream = !sourceUri.IsAbsoluteUri || (!sourceUri.IsFile && !sourceUri.IsUnc);
                    // Streams keep the string as typed; files show their local path.
                    formattedSourceUri = isStream ? sourceUri.OriginalString : sourceUri.LocalPath;
                }
            }
        }

        /// <summary>
        /// Read-only; it changes only when SourceUri is set.
        /// </summary>
        public string FormattedSourceUri
        {
            get { return formattedSourceUri; }
        }

        public VideoFileType VideoFileType
        {
            get { return videoFileType; }
            set { videoFileType = value; }
        }
        
        /// <summary>
        /// True only when the file type is Live.
        /// </summary>
        public bool IsLiveStream
        {
            get
            {
                if (videoFileType == VideoFileType.Stream)
                    return true;
                return false;
            }
        }

        public string ShortName
        {
            get { return shortName; }
            set { shortName = value; }
        }

        public bool IsFrameOutlineCorrectionEnabled
        {
            get { return isFrameOutlineCorrectionEnabled; }
            set { isFrameOutlineCorrectionEnabled = value; }
        }
    }
}
