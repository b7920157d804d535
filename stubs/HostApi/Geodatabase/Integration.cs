// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geodatabase): only the members this project calls.
// A spatial filter keeps its geometry and relation. Searching with one is answered only where no
// spatial engine is needed: point features against an envelope, in the same spatial reference.
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public class GPMessages : GPMessagesClass
    {
    }

    public enum esriSpatialRelEnum
    {
        esriSpatialRelIntersects
    }

    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
    }

    public class SpatialFilter : ISpatialFilter
    {
        public string WhereClause { get; set; }
        public IGeometry Geometry { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; }

        /// <summary>
        /// Whether a feature's shape meets the filter. A point meets an envelope when it lies inside
        /// or on its border; any other pair of geometries needs the spatial engine.
        /// </summary>
        public static bool Matches(ISpatialFilter filter, IGeometry shape)
        {
            IEnvelope envelope = filter.Geometry as IEnvelope;
            IPoint point = shape as IPoint;
            if (envelope == null || point == null || filter.SpatialRel != esriSpatialRelEnum.esriSpatialRelIntersects
                || (envelope.SpatialReference != null && point.SpatialReference != null
                    && envelope.SpatialReference.FactoryCode != point.SpatialReference.FactoryCode))
            {
                throw NoEngine.Error("IFeatureClass.Search (spatial filter)");
            }
            return !point.IsEmpty && point.X >= envelope.XMin && point.X <= envelope.XMax
                && point.Y >= envelope.YMin && point.Y <= envelope.YMax;
        }
    }

    public class SpatialFilterClass : SpatialFilter
    {
    }

    public interface IEnumFeature
    {
        void Reset();
        IFeature Next();
    }

    public interface IEnumFeatureSetup
    {
        bool AllFields { get; set; }
    }

    public interface IFeatureDataset
    {
        IEnumDataset Subsets { get; }
    }

    public interface IPnt
    {
        double X { get; }
        double Y { get; }
        void SetCoords(double x, double y);
    }

    public class PntClass : IPnt
    {
        public double X { get; private set; }
        public double Y { get; private set; }

        public void SetCoords(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public interface IPixelBlock
    {
        object GetVal(int plane, int x, int y);
    }
}
