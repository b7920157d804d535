/*
 * Thirteen members valued zero to twelve; None is zero, so an unset field reads as None.
 */
namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Enums
{
    public enum VideoState
    {
        None,
        Playing,
        Paused,
        FastForward,
        FastRewind,
        SlowForward,
        SlowRewind,
        Stopped,
        StreamDisconnected,
        Other,
        Seeking,
        Cuing,
        NotReady
    }
}
