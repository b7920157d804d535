/*
 * Event data that carries one settable MetadataInfo2 instance, which stays null until a caller
 * assigns it.
 */
using System;
using ESRI.ArcGIS.Video.Base.Model;

namespace ESRI.ArcGIS.Video.Base.Events {
    public class VideoMetadataEventArgs : EventArgs {

        public MetadataInfo2 MetadataInfo2 { get; set; }
    }
}
