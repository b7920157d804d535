using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.Video.Common.Functions;

namespace ESRI.ArcGIS.Video.Integration.Model
{
    /// <summary>
    /// Holds a single line of the Video Search result.
    /// </summary>
    public class VideoSearchResultItem
    {
        /// <summary>
        /// Gets or sets the video path.
        /// </summary>
        /// <value>
        /// The video path.
        /// </value>
        public string VideoPath { get; set; }

        /// <summary>
        /// Gets the video name.
        /// </summary>
        /// <value>
        /// The name of the video file.
        /// </value>
        public string VideoFileName
        {
            // Path.GetFileName throws on illegal path characters, and then the name is "". A null
            // VideoPath gives null.
            get
            {
                try
                {
                    return Path.GetFileName(VideoPath);
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Gets or sets the unix time stamp.
        /// </summary>
        /// <value>
        /// The unix time stamp.
        /// </value>
        public DateTime UnixTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the first frame date time.
        /// </summary>
        /// <value>
        /// The first frame date and time.
        /// </value>
        public DateTime FirstFrameDateTime { get; set; }

        public TimeSpan ContinuousTimeSpan { get; set; }

        public override int GetHashCode()
        {
            // Built from the concatenated text of these fields; ContinuousTimeSpan is not part of
            // it.
            return (VideoPath + VideoFileName + UnixTimeStamp + FirstFrameDateTime).GetHashCode();
        }
    }

    /// <summary>
    /// Compares the video path of two VideoSearchResult items
    /// </summary>
    public class CompareVideoSearchResultItemNames : IEqualityComparer<CheckedListItem<VideoSearchResultItem>>
    {
        #region IEqualityComparer<VideoSearchResult> Members

        /// <summary>
        /// Items count as equal when their paths match, so Distinct keeps one row per video file.
        /// The comparison is ordinal and case-sensitive.
        /// </summary>
        public bool Equals(CheckedListItem<VideoSearchResultItem> x, CheckedListItem<VideoSearchResultItem> y)
        {
            return x.Item.VideoPath == y.Item.VideoPath;
        }

        public int GetHashCode(CheckedListItem<VideoSearchResultItem> codeh)
        {
            return codeh.Item.VideoPath.GetHashCode();
        }

        #endregion
    }


    public class CompareVideoSearchResultItems : IEqualityComparer<CheckedListItem<VideoSearchResultItem>>
    {
        #region IEqualityComparer<CheckedListItem<VideoSearchResultItem>> Members

        /// <summary>
        /// Equal only when all five fields match; two results for the same file at different times
        /// stay distinct.
        /// </summary>
        public bool Equals(CheckedListItem<VideoSearchResultItem> x, CheckedListItem<VideoSearchResultItem> y)
        {
            return x.Item.FirstFrameDateTime == y.Item.FirstFrameDateTime
                && x.Item.UnixTimeStamp == y.Item.UnixTimeStamp
                && x.Item.ContinuousTimeSpan == y.Item.ContinuousTimeSpan
                && x.Item.VideoFileName == y.Item.VideoFileName
                && x.Item.VideoPath == y.Item.VideoPath;
        }

        public int GetHashCode(CheckedListItem<VideoSearchResultItem> obj)
        {
            return obj.GetHashCode();
        }

        #endregion
    }
}
