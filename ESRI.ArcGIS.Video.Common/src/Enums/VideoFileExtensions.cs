/*
 * Names video file extensions, numbered from h264 as 0 to wmv as 13.
 */
namespace ESRI.ArcGIS.Video.Common.Enums
{
    /// <summary>Supported video file extensions</summary>
    public enum VideoFileExtensions
    {
        h264,
        mpeg4, mpg4, mp4, mt2s, ps, ts,
        mpeg2, mpg2, mp2, mpeg, mpg, vob,
        wmv
    }
}
