/*
 * Names fourteen playback and stream states, numbered from Playing as 0 to Restart as 13.
 */
namespace ESRI.ArcGIS.Video.Common.Enums
{
    public enum VideoState
    {
        Playing,
        Paused,
        FastForward,
        FastRewind,
        SlowForward,
        SlowRewind,
        Stopped,
        StreamDisconnected,
        Other,
        NotOpen,
        Buffering,
        Ready,
        Slow,
        Restart
    }
}
