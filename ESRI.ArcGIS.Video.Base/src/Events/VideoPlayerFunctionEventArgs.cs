/*
 * Event data that carries one settable PlayerFunctions value, which defaults to that enum's zero
 * member.
 */
using System;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Events {
    public class VideoPlayerFunctionEventArgs : EventArgs {
        public PlayerFunctions PlayerFunction { get; set; }
    }
}
