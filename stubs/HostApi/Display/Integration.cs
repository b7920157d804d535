// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Display): only the members this project calls.
// The screen display keeps its visible bounds and the time it shows; there is no drawing.
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
    public class RgbColor : RgbColorClass
    {
    }

    public class SimpleLineSymbol : SimpleLineSymbolClass
    {
    }

    public class SimpleMarkerSymbol : SimpleMarkerSymbolClass
    {
    }

    public interface IDisplayTransformation
    {
        IEnvelope VisibleBounds { get; set; }
    }

    public class DisplayTransformationClass : IDisplayTransformation
    {
        public IEnvelope VisibleBounds { get; set; }
    }

    public interface IScreenDisplay
    {
        IDisplayTransformation DisplayTransformation { get; }
    }

    public class ScreenDisplayClass : IScreenDisplay, ITimeDisplay
    {
        public IDisplayTransformation DisplayTransformation { get; } = new DisplayTransformationClass();
        public ITimeReference TimeReference { get; set; }
        public ITimeValue TimeValue { get; set; }
    }
}
