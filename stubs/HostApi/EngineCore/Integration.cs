// Stand-in for the desktop GIS host API (ESRI.ArcGIS.EngineCore): only the members this project calls.
// A graphic tracker keeps the graphics added to it, with their symbols and settings; there is no drawing.
using System.Collections.Generic;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.EngineCore
{
    public enum esriGTOrientation
    {
        esriGTOrientationAutomatic,
        esriGTOrientationFixed
    }

    public interface IGraphicTrackerSymbol
    {
    }

    public class GraphicTrackerSymbolClass : IGraphicTrackerSymbol
    {
        public ISymbol Symbol { get; set; }
    }

    /// <summary>One graphic of a tracker.</summary>
    public class TrackedGraphic
    {
        public IGeometry Geometry { get; set; }
        public IGraphicTrackerSymbol Symbol { get; set; }
        public bool Visible { get; set; }
        public double PointSymbolSize { get; set; }
        public esriGTOrientation OrientationMode { get; set; }
        public double Orientation { get; set; }
    }

    public class GraphicTrackerClass : IGraphicTracker
    {
        private readonly Dictionary<int, TrackedGraphic> graphics = new Dictionary<int, TrackedGraphic>();
        private int lastId;

        public object Map { get; private set; }
        public bool SuspendUpdate { get; set; }
        public int Count { get { return graphics.Count; } }
        public IDictionary<int, TrackedGraphic> Graphics { get { return graphics; } }

        public void Initialize(object map) { Map = map; }

        public IGraphicTrackerSymbol CreateSymbol(ISymbol symbol, object symbolSettings)
        {
            return new GraphicTrackerSymbolClass { Symbol = symbol };
        }

        public int Add(IGeometry geometry, IGraphicTrackerSymbol symbol)
        {
            graphics[++lastId] = new TrackedGraphic { Geometry = geometry, Symbol = symbol, Visible = true };
            return lastId;
        }

        public void Remove(int id) { graphics.Remove(id); }
        public void RemoveAll() { graphics.Clear(); }
        public void SetGeometry(int id, IGeometry geometry) { graphics[id].Geometry = geometry; }
        public void SetSymbol(int id, IGraphicTrackerSymbol symbol) { graphics[id].Symbol = symbol; }
        public void SetVisible(int id, bool visible) { graphics[id].Visible = visible; }
        public void SetPointSymbolSize(int id, double size) { graphics[id].PointSymbolSize = size; }
        public void SetOrientationMode(int id, esriGTOrientation orientation) { graphics[id].OrientationMode = orientation; }
        public void SetPointOrientation(int id, double x, double y, double z) { graphics[id].Orientation = z; }
    }

    public class GraphicTracker : GraphicTrackerClass
    {
    }
}
