namespace ESRI.ArcGIS.Video.Common.Enums
{
    /// <summary>Video file type enum</summary>
    public enum VideoFileType { Archive, Stream, M3U }
}
