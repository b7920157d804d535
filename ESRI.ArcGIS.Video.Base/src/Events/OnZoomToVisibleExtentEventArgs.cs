/*
 * Event data that carries one settable video item reference, which is null until a caller assigns
 * it.
 */
using System;
namespace ESRI.ArcGIS.Video.Base.Events {
    public class OnZoomToVisibleExtentEventArgs : EventArgs {

        public Model.IVideoItem VideoItem { get; set; }
    }
}
