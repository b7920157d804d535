// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geometry): only the members this project calls.
// Values that are set are kept and read back; there is no spatial engine.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
  // WKSPoint and WKSPointZ are declared in esriSystem: VideoXformUtils (CommonGeoprocessing, Integration) imports only that namespace.

  public enum esriGeometryType
  {
    esriGeometryNull = 0,
    esriGeometryPoint = 1,
    esriGeometryMultipoint = 2,
    esriGeometryPolyline = 3,
    esriGeometryPolygon = 4,
    esriGeometryEnvelope = 5
  }

  public enum esriUnits
  {
    esriUnknownUnits = 0,
    esriDecimalDegrees = 7,
    esriMeters = 9
  }

  public enum esriTransformDirection
  {
    esriTransformForward = 0,
    esriTransformReverse = 1
  }

  public interface ISpatialReference
  {
    string Name { get; }
    int FactoryCode { get; }
  }

  public interface IGeographicCoordinateSystem : ISpatialReference
  {
  }

  public interface IProjectedCoordinateSystem : ISpatialReference
  {
  }

  public interface IUnknownCoordinateSystem : ISpatialReference
  {
  }

  public class UnknownCoordinateSystemClass : IUnknownCoordinateSystem
  {
    public string Name { get { return "Unknown"; } }
    public int FactoryCode { get { return 0; } }
  }

  public interface ISpatialReferenceFactory
  {
    IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType);
    IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType);
  }

  public interface IGeometry
  {
    ISpatialReference SpatialReference { get; set; }
    bool IsEmpty { get; }
    esriGeometryType GeometryType { get; }
    IEnvelope Envelope { get; }
    void Project(ISpatialReference newReferenceSystem);
    void SetEmpty();
  }

  public interface IZAware
  {
    bool ZAware { get; set; }
  }

  public interface IPoint : IGeometry
  {
    double X { get; set; }
    double Y { get; set; }
    double Z { get; set; }
    void PutCoords(double x, double y);
  }

  public interface Point : IPoint
  {
  }

  /// <summary>
  /// Base of the stand-in geometries: keeps the spatial reference; projection needs the engine.
  /// </summary>
  public abstract class GeometryBase : IGeometry, IZAware
  {
    public ISpatialReference SpatialReference { get; set; }
    public abstract bool IsEmpty { get; }
    public abstract esriGeometryType GeometryType { get; }
    public abstract IEnvelope Envelope { get; }
    public bool ZAware { get; set; }

    public void Project(ISpatialReference newReferenceSystem)
    {
      if (newReferenceSystem == null || object.Equals(newReferenceSystem, SpatialReference))
      {
        SpatialReference = newReferenceSystem ?? SpatialReference;
        return;
      }
      // Projecting to a different spatial reference throws in this stub, while ArcObjects
      // transforms the coordinates into the new reference.
      throw NoEngine.Error("Projection");
    }

    public abstract void SetEmpty();
  }

  public class PointClass : GeometryBase, Point, IConversionMGRS
  {
    /// <summary>
    /// This throws in this stub, while ArcObjects returns the MGRS string for the point.
    /// </summary>
    public string CreateMGRS(int numDigits, bool roundNumbers, esriMGRSModeEnum mode) { throw NoEngine.Error("IConversionMGRS.CreateMGRS"); }

    private bool isEmpty = true;
    private double x;
    private double y;
    private double z;

    public double X { get { return x; } set { x = value; isEmpty = false; } }
    public double Y { get { return y; } set { y = value; isEmpty = false; } }
    public double Z { get { return z; } set { z = value; } }

    public void PutCoords(double x, double y)
    {
      X = x;
      Y = y;
    }

    public override bool IsEmpty { get { return isEmpty; } }
    public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }

    public override IEnvelope Envelope
    {
      get
      {
        EnvelopeClass envelope = new EnvelopeClass { SpatialReference = SpatialReference };
        if (!isEmpty)
        {
          envelope.PutCoords(x, y, x, y);
        }
        return envelope;
      }
    }

    public override void SetEmpty()
    {
      isEmpty = true;
      x = y = z = 0;
    }
  }

  public interface IEnvelope : IGeometry
  {
    double XMin { get; set; }
    double XMax { get; set; }
    double YMin { get; set; }
    double YMax { get; set; }
    double Width { get; set; }
    double Height { get; set; }
    IPoint LowerLeft { get; }
    IPoint UpperRight { get; }
    IPoint UpperLeft { get; }
    IPoint LowerRight { get; }
    void QueryCoords(out double xMin, out double yMin, out double xMax, out double yMax);
    void PutCoords(double xMin, double yMin, double xMax, double yMax);
    void CenterAt(IPoint p);
    void Expand(double dx, double dy, bool asRatio);
    void Union(IEnvelope inEnvelope);
  }

  public interface IEnvelopeGEN
  {
    void DefineFromWKSPoints(ref WKSPoint[] points);
  }

  public class EnvelopeClass : GeometryBase, IEnvelope, IEnvelopeGEN, IRelationalOperator2
  {
    private bool isEmpty = true;
    private double xMin, xMax, yMin, yMax;

    public IPoint LowerLeft { get { return new PointClass { X = xMin, Y = yMin, SpatialReference = SpatialReference }; } }
    public IPoint UpperRight { get { return new PointClass { X = xMax, Y = yMax, SpatialReference = SpatialReference }; } }
    public IPoint UpperLeft { get { return new PointClass { X = xMin, Y = yMax, SpatialReference = SpatialReference }; } }
    public IPoint LowerRight { get { return new PointClass { X = xMax, Y = yMin, SpatialReference = SpatialReference }; } }

    public void QueryCoords(out double xMin, out double yMin, out double xMax, out double yMax)
    {
      xMin = this.xMin;
      yMin = this.yMin;
      xMax = this.xMax;
      yMax = this.yMax;
    }
    /// <summary>
    /// These relations throw in this stub, while ArcObjects evaluates them for the envelope.
    /// </summary>
    public bool Contains(IGeometry other) { throw NoEngine.Error("Contains"); }
    public bool Overlaps(IGeometry other) { throw NoEngine.Error("Overlaps"); }
    public bool Touches(IGeometry other) { throw NoEngine.Error("Touches"); }
    public bool Within(IGeometry other) { throw NoEngine.Error("Within"); }

    public double XMin { get { return xMin; } set { xMin = value; isEmpty = false; } }
    public double XMax { get { return xMax; } set { xMax = value; isEmpty = false; } }
    public double YMin { get { return yMin; } set { yMin = value; isEmpty = false; } }
    public double YMax { get { return yMax; } set { yMax = value; isEmpty = false; } }
    public double Width { get { return xMax - xMin; } set { xMax = xMin + value; } }
    public double Height { get { return yMax - yMin; } set { yMax = yMin + value; } }

    public void PutCoords(double xMin, double yMin, double xMax, double yMax)
    {
      this.xMin = Math.Min(xMin, xMax);
      this.xMax = Math.Max(xMin, xMax);
      this.yMin = Math.Min(yMin, yMax);
      this.yMax = Math.Max(yMin, yMax);
      isEmpty = false;
    }

    public void CenterAt(IPoint p)
    {
      double w = Width, h = Height;
      xMin = p.X - w / 2;
      xMax = p.X + w / 2;
      yMin = p.Y - h / 2;
      yMax = p.Y + h / 2;
    }

    public void Expand(double dx, double dy, bool asRatio)
    {
      double w = Width, h = Height;
      double cx = xMin + w / 2, cy = yMin + h / 2;
      double nw = asRatio ? w * dx : w + 2 * dx;
      double nh = asRatio ? h * dy : h + 2 * dy;
      xMin = cx - nw / 2;
      xMax = cx + nw / 2;
      yMin = cy - nh / 2;
      yMax = cy + nh / 2;
    }

    public void Union(IEnvelope inEnvelope)
    {
      if (inEnvelope == null || inEnvelope.IsEmpty)
      {
        return;
      }
      if (isEmpty)
      {
        PutCoords(inEnvelope.XMin, inEnvelope.YMin, inEnvelope.XMax, inEnvelope.YMax);
        return;
      }
      PutCoords(Math.Min(xMin, inEnvelope.XMin), Math.Min(yMin, inEnvelope.YMin), Math.Max(xMax, inEnvelope.XMax), Math.Max(yMax, inEnvelope.YMax));
    }

    public void DefineFromWKSPoints(ref WKSPoint[] points)
    {
      isEmpty = true;
      foreach (WKSPoint point in points)
      {
        if (isEmpty)
        {
          PutCoords(point.X, point.Y, point.X, point.Y);
        }
        else
        {
          PutCoords(Math.Min(xMin, point.X), Math.Min(yMin, point.Y), Math.Max(xMax, point.X), Math.Max(yMax, point.Y));
        }
      }
    }

    public override bool IsEmpty { get { return isEmpty; } }
    public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryEnvelope; } }
    public override IEnvelope Envelope { get { EnvelopeClass e = new EnvelopeClass { SpatialReference = SpatialReference }; if (!isEmpty) e.PutCoords(xMin, yMin, xMax, yMax); return e; } }

    public override void SetEmpty()
    {
      isEmpty = true;
      xMin = xMax = yMin = yMax = 0;
    }
  }

  public interface IPointCollection
  {
    int PointCount { get; }
    IPoint get_Point(int i);
    void AddPoint(IPoint inPoint, ref object before, ref object after);
  }

  public interface IPointCollection4 : IPointCollection
  {
  }

  public interface ISegmentCollection
  {
    int SegmentCount { get; }
  }

  public interface IArea
  {
    double Area { get; }
  }

  public interface ICurve : IGeometry
  {
    double Length { get; }
    IPoint FromPoint { get; set; }
    IPoint ToPoint { get; set; }
    bool IsClosed { get; }
  }

  public interface IPolycurve : ICurve
  {
  }

  public interface IPolyline : IPolycurve
  {
    void SimplifyNetwork();
  }

  public interface IPolyline6 : IPolyline
  {
    void SimplifyNonPlanar();
  }

  public interface IPolygon : IPolycurve
  {
    void Close();
    void SimplifyPreserveFromTo();
  }

  public interface IPolygon4 : IPolygon
  {
  }

  public interface ITopologicalOperator
  {
    void Simplify();
    IGeometry ConvexHull();
  }

  public interface ITopologicalOperator2 : ITopologicalOperator
  {
    bool IsKnownSimple { get; set; }
  }

  public interface IRelationalOperator
  {
    bool Contains(IGeometry other);
  }

  public interface IRelationalOperator2 : IRelationalOperator
  {
    bool Overlaps(IGeometry other);
    bool Touches(IGeometry other);
    bool Within(IGeometry other);
  }

  public interface IGeometryCollection
  {
    int GeometryCount { get; }
  }

  /// <summary>
  /// Base of the stand-in polylines and polygons: keeps the vertices it is given. Relations and
  /// simplification need the engine.
  /// </summary>
  public abstract class PathGeometryBase : GeometryBase, IPointCollection4, ISegmentCollection, ICurve, ITopologicalOperator2, IRelationalOperator2, IGeometryCollection
  {
    protected readonly List<IPoint> points = new List<IPoint>();

    public int PointCount { get { return points.Count; } }

    public IPoint get_Point(int i)
    {
      return points[i];
    }

    public void AddPoint(IPoint inPoint, ref object before, ref object after)
    {
      // The before and after arguments are ignored in this stub, so every point is appended,
      // unlike ArcObjects, which inserts the point at the position they name.
      points.Add(inPoint);
    }

    public int SegmentCount { get { return points.Count > 1 ? points.Count - 1 : 0; } }

    public int GeometryCount { get { return points.Count > 0 ? 1 : 0; } }

    public double Length
    {
      get
      {
        double length = 0;
        for (int i = 1; i < points.Count; i++)
        {
          double dx = points[i].X - points[i - 1].X, dy = points[i].Y - points[i - 1].Y;
          length += Math.Sqrt(dx * dx + dy * dy);
        }
        return length;
      }
    }

    public IPoint FromPoint
    {
      get { return points.Count > 0 ? points[0] : null; }
      set { if (points.Count > 0) points[0] = value; else points.Add(value); }
    }

    public IPoint ToPoint
    {
      get { return points.Count > 0 ? points[points.Count - 1] : null; }
      set { if (points.Count > 1) points[points.Count - 1] = value; else points.Add(value); }
    }

    public bool IsClosed
    {
      get
      {
        return points.Count > 2 && points[0].X == points[points.Count - 1].X && points[0].Y == points[points.Count - 1].Y;
      }
    }

    public bool IsKnownSimple { get; set; }

    public void Simplify()
    {
      // Simplifying throws in this stub, while ArcObjects corrects the geometry's topology.
      throw NoEngine.Error("Simplify");
    }

    public IGeometry ConvexHull()
    {
      throw NoEngine.Error("ConvexHull");
    }

    /// <summary>
    /// Spatial relations throw in this stub, while ArcObjects evaluates them.
    /// </summary>
    public bool Contains(IGeometry other)
    {
      throw NoEngine.Error("Contains");
    }

    public bool Overlaps(IGeometry other) { throw NoEngine.Error("Overlaps"); }
    public bool Touches(IGeometry other) { throw NoEngine.Error("Touches"); }
    public bool Within(IGeometry other) { throw NoEngine.Error("Within"); }

    public override bool IsEmpty { get { return points.Count == 0; } }

    public override IEnvelope Envelope
    {
      get
      {
        EnvelopeClass envelope = new EnvelopeClass { SpatialReference = SpatialReference };
        WKSPoint[] wksPoints = points.ConvertAll(p => new WKSPoint { X = p.X, Y = p.Y }).ToArray();
        envelope.DefineFromWKSPoints(ref wksPoints);
        return envelope;
      }
    }

    public override void SetEmpty()
    {
      points.Clear();
    }
  }

  public class PolylineClass : PathGeometryBase, IPolyline6
  {
    public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolyline; } }

    public void SimplifyNetwork()
    {
      throw NoEngine.Error("Simplify");
    }

    public void SimplifyNonPlanar()
    {
      throw NoEngine.Error("Simplify");
    }
  }

  public class PolygonClass : PathGeometryBase, IPolygon4, IArea
  {
    public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }

    public void Close()
    {
      if (points.Count > 0 && !IsClosed)
      {
        points.Add(new PointClass { X = points[0].X, Y = points[0].Y, Z = points[0].Z });
      }
    }

    public void SimplifyPreserveFromTo()
    {
      throw NoEngine.Error("Simplify");
    }

    public void SetRectangle(IEnvelope envelope)
    {
      points.Clear();
      points.Add(new PointClass { X = envelope.XMin, Y = envelope.YMin });
      points.Add(new PointClass { X = envelope.XMin, Y = envelope.YMax });
      points.Add(new PointClass { X = envelope.XMax, Y = envelope.YMax });
      points.Add(new PointClass { X = envelope.XMax, Y = envelope.YMin });
      points.Add(new PointClass { X = envelope.XMin, Y = envelope.YMin });
    }

    /// <summary>Signed shoelace area of the kept ring, reported as a positive value.</summary>
    public double Area
    {
      get
      {
        double sum = 0;
        for (int i = 0; i < points.Count; i++)
        {
          IPoint a = points[i], b = points[(i + 1) % points.Count];
          sum += a.X * b.Y - b.X * a.Y;
        }
        return Math.Abs(sum) / 2;
      }
    }
  }

  public interface IGeometryBridge2
  {
    void SetPoints(IPointCollection4 pointCollection, ref IPoint[] points);
    void SetWKSPoints(IPointCollection4 pointCollection, ref WKSPoint[] points);
    void SetWKSPointZs(IPointCollection4 pointCollection, ref WKSPointZ[] points);
  }

  public class GeometryEnvironmentClass : IGeometryBridge2
  {
    public void SetPoints(IPointCollection4 pointCollection, ref IPoint[] points)
    {
      object missing = Type.Missing;
      SetEmpty(pointCollection);
      foreach (IPoint point in points)
      {
        pointCollection.AddPoint(point, ref missing, ref missing);
      }
    }

    public void SetWKSPoints(IPointCollection4 pointCollection, ref WKSPoint[] points)
    {
      object missing = Type.Missing;
      SetEmpty(pointCollection);
      foreach (WKSPoint point in points)
      {
        pointCollection.AddPoint(new PointClass { X = point.X, Y = point.Y }, ref missing, ref missing);
      }
    }

    public void SetWKSPointZs(IPointCollection4 pointCollection, ref WKSPointZ[] points)
    {
      object missing = Type.Missing;
      SetEmpty(pointCollection);
      foreach (WKSPointZ point in points)
      {
        pointCollection.AddPoint(new PointClass { X = point.X, Y = point.Y, Z = point.Z }, ref missing, ref missing);
      }
    }

    private static void SetEmpty(IPointCollection4 pointCollection)
    {
      IGeometry geometry = pointCollection as IGeometry;
      if (geometry != null)
      {
        geometry.SetEmpty();
      }
    }
  }
}
