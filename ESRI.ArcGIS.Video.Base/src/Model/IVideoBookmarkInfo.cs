namespace ESRI.ArcGIS.Video.Base.Model
{
    /// <summary>
    /// Interface to Video Bookmark Info object
    /// </summary>
    public interface IVideoBookmarkInfo
    {
        /// <summary>
        /// Gets or sets the ID of the bookmark
        /// </summary>
        string ID { get; set; }

        /// <summary>
        /// Gets or sets the name of the bookmark
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the video elapsed time in "00:00:00:00" format of the bookmark
        /// </summary>
        string ElapsedTime { get; set; }

        /// <summary>
        /// Gets or sets the UNIX time stamp of the bookmark
        /// </summary>
        string UNIXTimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the description of the bookmark
        /// </summary>
        string Description { get; set; }
    }
}
