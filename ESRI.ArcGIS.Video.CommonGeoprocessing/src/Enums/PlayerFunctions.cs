/*
 * Eleven members numbered zero to ten in declaration order, Play first and JumpToEnd last.
 */
namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Enums
{
    public enum PlayerFunctions
    {
        Play,
        Pause,
        Stop,
        Rewind,
        FastForward,
        StepForward,
        StepBackward,
        SlowForward,
        SlowReverse,
        JumpToStart,
        JumpToEnd
    }
}
