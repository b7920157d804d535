namespace ESRI.ArcGIS.Video.Common.Enums
{
    /// <summary>
    /// Enumerated value for each known Video MetadataArchiving property
    /// </summary>
    public enum MetadataArchivingProperties
    {
        /// <summary>
        /// Ordinals start at zero in declaration order; insert new properties at the end to keep
        /// stored ordinals valid.
        /// </summary>
        PlatformFCName,
        FrameCenterFCName,
        FrameOutlineFCName,
        IsVideoArchivingEnabled,
        MetadataRecordingFilePath,
        StorageType
    }
}
