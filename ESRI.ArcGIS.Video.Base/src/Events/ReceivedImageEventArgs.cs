/*
 * Event data whose constructor stores the given BitmapData reference in a public field that any
 * handler can read or replace.
 */
using System;
using System.Drawing.Imaging;

namespace ESRI.ArcGIS.Video.Base.Events{
    public class ReceivedImageEventArgs : EventArgs {
		 public BitmapData data;
		 public ReceivedImageEventArgs(BitmapData data) {
			 this.data = data;
		 }
    }
}
