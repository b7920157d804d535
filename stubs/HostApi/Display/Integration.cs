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
        IPoint ToMapPoint(int x, int y);
    }

    public class DisplayTransformationClass : IDisplayTransformation
    {
        public IEnvelope VisibleBounds { get; set; }

        /// <summary>The window's pixel frame that shows VisibleBounds.</summary>
        public tagRECT DeviceFrame { get; set; }

        /// <summary>Maps a pixel of the device frame (y downwards) into VisibleBounds (y upwards).</summary>
        public IPoint ToMapPoint(int x, int y)
        {
            tagRECT frame = DeviceFrame;
            double xMap = VisibleBounds.XMin + (x - frame.left) * VisibleBounds.Width / (frame.right - frame.left);
            double yMap = VisibleBounds.YMax - (y - frame.top) * VisibleBounds.Height / (frame.bottom - frame.top);
            return new PointClass { X = xMap, Y = yMap, SpatialReference = VisibleBounds.SpatialReference };
        }
    }

    public interface IScreenDisplay
    {
        IDisplayTransformation DisplayTransformation { get; }
        int hDC { get; }
        void StartDrawing(int hDC, short cacheID);
        void SetSymbol(ISymbol symbol);
        void DrawRectangle(IEnvelope rectangle);
        void FinishDrawing();
    }

    public class ScreenDisplayClass : IScreenDisplay, ITimeDisplay
    {
        public IDisplayTransformation DisplayTransformation { get; } = new DisplayTransformationClass();
        public int hDC { get; set; }
        public bool IsDrawing { get; private set; }
        public ISymbol Symbol { get; private set; }
        public void StartDrawing(int hDC, short cacheID) { IsDrawing = true; }
        public void SetSymbol(ISymbol symbol) { Symbol = symbol; }
        public void DrawRectangle(IEnvelope rectangle) { throw new System.NotSupportedException("Drawing on the map needs the host."); }
        public void FinishDrawing() { IsDrawing = false; }
        public ITimeReference TimeReference { get; set; }
        public ITimeValue TimeValue { get; set; }
    }
}
