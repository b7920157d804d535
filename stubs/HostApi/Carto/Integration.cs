// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Carto): only the members this project calls.
using System;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Carto
{
    public interface IActiveViewEvents_Event
    {
        event Action SelectionChanged;
    }

    /// <summary>A display that shows the map at a time or over a time extent.</summary>
    public interface ITimeDisplay
    {
        ITimeReference TimeReference { get; set; }
        ITimeValue TimeValue { get; set; }
    }

    public interface ITimeData
    {
        bool SupportsTime { get; }
        bool UseTime { get; set; }
    }

    public interface IMosaicLayer : ILayer
    {
    }
}
