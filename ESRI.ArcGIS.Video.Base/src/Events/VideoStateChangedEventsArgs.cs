/*
 * Event data that carries one settable VideoState value, which defaults to that enum's zero
 * member.
 */
using System;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Events {

    public class VideoStateChangedEventsArgs : EventArgs {

        public VideoState VideoState { get; set; }

    }
}
