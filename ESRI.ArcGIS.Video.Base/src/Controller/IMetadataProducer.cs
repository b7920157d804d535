/*
 * Declares the events a metadata source raises: one event carries each new video metadata sample,
 * and one is the standard property-change notification.
 */
using System;
using System.ComponentModel;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;
namespace ESRI.ArcGIS.Video.Base.Controller
{
    public interface IMetadataProducer
    {
        event EventHandler<VideoMetadataEventArgs> VideoMetadataChanged;
    
        event PropertyChangedEventHandler PropertyChanged;
    }
}
