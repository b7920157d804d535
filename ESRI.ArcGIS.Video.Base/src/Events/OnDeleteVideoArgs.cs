/*
 * Event data that carries one settable integer video identifier, which defaults to 0.
 */
using System;
namespace ESRI.ArcGIS.Video.Base.Events {

    public class OnDeleteVideoArgs : EventArgs {
        public int VideoID { get; set; }
    }
}
