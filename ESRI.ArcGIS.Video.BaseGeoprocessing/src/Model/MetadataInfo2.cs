using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Functions;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Model
{
    /// <summary>
    /// Decoded frame metadata keyed by MetaDataUID, plus cached timestamp, sensor point, frame
    /// center, four frame corners and the player position the metadata was taken at.
    /// </summary>
    public class MetadataInfo2
    {
        private Dictionary<MetaDataUID, MetadataAttribute> metadataAttributes;
        /// <summary>
        /// Created lazily on first access, so this getter never returns null.
        /// </summary>
        public Dictionary<MetaDataUID, MetadataAttribute> MetadataAttributes
        {
            get
            {
                if (metadataAttributes == null)
                {
                    metadataAttributes = new Dictionary<MetaDataUID, MetadataAttribute>();
                }
                return metadataAttributes;
            }
        }
        public MetadataAttribute this[MetaDataUID key]
        {
            get
            {
                // Reads do not create the dictionary; an empty instance throws here like any
                // missing key.
                if (metadataAttributes == null)
                {
                    throw new KeyNotFoundException("Key not found: " + key);
                }
                return metadataAttributes[key];
            }
            set
            {
                MetadataAttributes[key] = value;
            }
        }
        public DateTime? Timestamp { get; set; }
        public TimeSpan ElapsedTime { get; set; }
        public WKSPointZ? CameraPoint { get; set; }
        public WKSPointZ? FrameCenterPoint { get; set; }
        public WKSPointZ[] FrameCorners { get; set; }
        /// <summary>
        /// One spatial reference per thread, created on first use in each thread, so geometries on
        /// different threads never share an instance.
        /// </summary>
        private static readonly ThreadLocal<ISpatialReference> wgs1984SpatialReference =
            new ThreadLocal<ISpatialReference>(SpatialReferenceExtensions.CreateSpatialReferenceWgs1984);

        /// <summary>
        /// Returns false when the key is absent; a stored value of another type throws
        /// InvalidCastException instead of returning false.
        /// </summary>
        private bool TryGetAttribute<TResult>(MetaDataUID key, out TResult result)
        {
            result = default(TResult);
            MetadataAttribute attribute;
            var retVal = MetadataAttributes.TryGetValue(key, out attribute);
            if (retVal)
            {
                result = (TResult)attribute.ReturnValue;
            }
            return retVal;
        }

        /// <summary>
        /// Fills only what the attributes provide. Timestamp and corners are kept if already set,
        /// while the two points are overwritten on every call that finds coordinates.
        /// </summary>
        public void TryPopulateSpecialValues(bool populateCameraPoint = true, bool populateFrameCenterPoint = true, bool populateFrameCornerPoints = true)
        {
            DateTime timestamp;
            if (!Timestamp.HasValue && TryGetAttribute(MetaDataUID.UID_UNIX_TIME_STAMP, out timestamp))
            {
                Timestamp = timestamp;
            }
            WKSPointZ point;
            if (populateCameraPoint && PopulatePoint(this, out point, MetaDataUID.UID_SENSOR_LONGITUDE, MetaDataUID.UID_SENSOR_LATITUDE, MetaDataUID.UID_SENSOR_TRUE_ALTITUDE, false))
            {
                CameraPoint = point;
            }
            if (populateFrameCenterPoint && PopulatePoint(this, out point, MetaDataUID.UID_FRAME_CENTER_LONGITUDE, MetaDataUID.UID_FRAME_CENTER_LATITUDE, MetaDataUID.UID_FRAME_CENTER_ELEVATION, false))
            {
                FrameCenterPoint = point;
            }
            WKSPointZ[] points;
            // All four corners must be present; a partial set leaves FrameCorners untouched.
            if (populateFrameCornerPoints && FrameCorners == null && PopulateFrameCornerPoints(this, out points))
            {
                FrameCorners = points;
            }
        }

        public IGeometry CreateCameraPointGeometry()
        {
            return CameraPoint.HasValue ? CreatePointGeometry(CameraPoint.Value) : null;
        }

        public IGeometry CreateFrameCenterPointGeometry()
        {
            return FrameCenterPoint.HasValue ? CreatePointGeometry(FrameCenterPoint.Value) : null;
        }

        public IGeometry CreateFrameOutlinePolygonGeometry(bool correctGeometry)
        {
            return FrameCorners != null ? CreateGeometry<PolygonClass>(FrameCorners, true, correctGeometry) : null;
        }

        private static IGeometry CreatePointGeometry(WKSPointZ wksPoint)
        {
            var pointGeometry = new PointClass();
            UpdatePointGeometry(pointGeometry, wksPoint);
            return pointGeometry;
        }

        private static IGeometry CreateGeometry<TGeometry>(WKSPointZ[] vertexes, bool close, bool correctGeometry) where TGeometry : IPointCollection4, IGeometry, new()
        {
            IGeometry geometry = new TGeometry();
            UpdatePointCollection(ref geometry, vertexes, close, correctGeometry);
            return geometry;
        }

        /// <summary>
        /// Succeeds when X and Y are found; a missing Z reads as 0 (the lookup's default) unless
        /// zRequired is set, which turns it into a failure.
        /// </summary>
        private static bool PopulatePoint(MetadataInfo2 metadata, out WKSPointZ point, MetaDataUID xField, MetaDataUID yField, MetaDataUID zField, bool zRequired)
        {
            point = default(WKSPointZ);
            var retVal = false;
            var x = -1.0;
            var y = -1.0;
            if (metadata.TryGetAttribute(xField, out x) && metadata.TryGetAttribute(yField, out y))
            {
                point.X = x;
                point.Y = y;
                retVal = true;
            }
            var z = -1.0;
            retVal &= metadata.TryGetAttribute(zField, out z) || !zRequired;
            point.Z = z;
            return retVal;
        }

        private static bool PopulateFrameCornerPoints(MetadataInfo2 metadata, out WKSPointZ[] outputPoints)
        {
            var points = new WKSPointZ[4];
            var pointsRetVals = new bool[4];
            for (var i = 0; i < 4; i++)
            {
                // NO_VALUE means no attribute, so Z lookups miss and every corner gets Z of 0.
                MetaDataUID xField = MetaDataUID.NO_VALUE, yField = MetaDataUID.NO_VALUE, zField = MetaDataUID.NO_VALUE;
                switch (i)
                {
                    case 0:
                        xField = MetaDataUID.UID_CORNER_LONGITUDE_POINT_1;
                        yField = MetaDataUID.UID_CORNER_LATITUDE_POINT_1;
                        break;
                    case 1:
                        xField = MetaDataUID.UID_CORNER_LONGITUDE_POINT_2;
                        yField = MetaDataUID.UID_CORNER_LATITUDE_POINT_2;
                        break;
                    case 2:
                        xField = MetaDataUID.UID_CORNER_LONGITUDE_POINT_3;
                        yField = MetaDataUID.UID_CORNER_LATITUDE_POINT_3;
                        break;
                    case 3:
                        xField = MetaDataUID.UID_CORNER_LONGITUDE_POINT_4;
                        yField = MetaDataUID.UID_CORNER_LATITUDE_POINT_4;
                        break;
                }
                pointsRetVals[i] = PopulatePoint(metadata, out points[i], xField, yField, zField, false);
            }
            // Corners come back as a set only; one missing coordinate discards all four.
            var retVal = pointsRetVals.All(v => v);
            outputPoints = retVal ? points : null;
            return retVal;
        }

        private static void UpdatePointGeometry(IGeometry geometry, WKSPointZ wksPoint)
        {
            geometry.SpatialReference = wgs1984SpatialReference.Value;
            var point = (IPoint)geometry;
            point.PutCoords(wksPoint.X, wksPoint.Y);
            // NaN Z is skipped, but 0 from a missing attribute is not NaN and is written as a
            // real Z.
            if (!double.IsNaN(wksPoint.Z))
            {
                point.Z = wksPoint.Z;
                ((IZAware)point).ZAware = false;
            }
        }

        /// <summary>
        /// Geometry is passed by ref because simplification may replace it with its convex hull.
        /// </summary>
        private static void UpdatePointCollection(ref IGeometry geometry, WKSPointZ[] vertexes, bool close, bool correctGeometry)
        {
            geometry.SpatialReference = wgs1984SpatialReference.Value;
            // Repeats the first vertex at the end; four corners become five vertices.
            if (close)
            {
                var newVertexes = new WKSPointZ[vertexes.Length + 1];
                Array.Copy(vertexes, newVertexes, vertexes.Length);
                newVertexes[newVertexes.Length - 1] = vertexes[0];
                vertexes = newVertexes;
            }
            var geographyEnvironment = new GeometryEnvironmentClass();
            var pointCollection = (IPointCollection4)geometry;
            geographyEnvironment.SetWKSPointZs(pointCollection, ref vertexes);
            if (correctGeometry)
            {
                var topologicalOperator = (ITopologicalOperator2)pointCollection;
                // Clearing the flag makes Simplify actually do its work instead of trusting a
                // simple flag.
                topologicalOperator.IsKnownSimple = false;
                try
                {
                    topologicalOperator.Simplify();
                    // A self-crossing footprint can simplify into several rings; the convex hull
                    // turns them back into one polygon.
                    if (((IGeometryCollection)pointCollection).GeometryCount > 1)
                    {
                        geometry = topologicalOperator.ConvexHull();
                    }
                }
                catch (COMException e)
                {
                    // The out-of-bounds case leaves the geometry as set; other COM errors are
                    // written to the debug log and not rethrown.
                    if (e.ErrorCode == -2147220936 && e.Message == "The coordinates or measures are out of bounds.")
                    {
                        return;
                    }
                    GeneralFunctions.WriteExceptionToFile(e);
                }
            }
        }
    }
}
