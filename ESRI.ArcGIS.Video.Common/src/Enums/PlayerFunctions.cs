namespace ESRI.ArcGIS.Video.Common.Enums
{
    /// <summary>The player functions the adorners or controls raise for the subscribed video events</summary>
    public enum PlayerFunctions
    {
        /// <summary>
        /// Play is 0, the default value; appending new functions at the end keeps existing ordinals
        /// unchanged.
        /// </summary>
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
        JumpToEnd,
        Seek
    }
}
