namespace ESRI.ArcGIS.Video.Common.Enums
{
    /// <summary>
    /// Simple state to track whether our map control should PAN, PANDRAG or
    /// do nothing
    /// </summary>
    public enum PanDragState
    {
        /// <summary>
        /// Pan is 0, so an uninitialised PanDragState field starts as Pan, not None.
        /// </summary>
        Pan,
        PanDrag,
        None
    }
}
