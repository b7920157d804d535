// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geometry): only the members this project calls.
// Spatial references keep the code or definition they were made from; there is no spatial engine.
using System;
using System.IO;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
    public interface ISpatialReferenceFactory2 : ISpatialReferenceFactory
    {
        ISpatialReference CreateSpatialReference(int srType);
        ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile);
        void CreateESRISpatialReference(string srDefinition, out ISpatialReference spatialReference, out int bytesRead);
    }

    public interface ISpatialReferenceTolerance
    {
        void SetDefaultXYTolerance();
    }

    public interface ISpatialReferenceResolution
    {
        void ConstructFromHorizon();
    }

    /// <summary>A coordinate system made by the factory: it keeps its factory code or its definition text.</summary>
    public class GeographicCoordinateSystemClass : IGeographicCoordinateSystem, IProjectedCoordinateSystem, ISpatialReferenceTolerance, ISpatialReferenceResolution, IClone
    {
        public int FactoryCode { get; set; }

        public string Definition { get; set; }

        public bool HasDefaultXYTolerance { get; private set; }

        public bool HasDomainFromHorizon { get; private set; }

        /// <summary>The name written first in the definition, e.g. GCS_WGS_1984; empty when made from a code.</summary>
        public string Name
        {
            get
            {
                // Made from a factory code, the name is empty in this stub, while ArcObjects gives
                // the name of the system the code stands for.
                if (string.IsNullOrEmpty(Definition))
                {
                    return string.Empty;
                }
                int start = Definition.IndexOf('"');
                int end = start < 0 ? -1 : Definition.IndexOf('"', start + 1);
                return end < 0 ? string.Empty : Definition.Substring(start + 1, end - start - 1);
            }
        }

        public void SetDefaultXYTolerance() { HasDefaultXYTolerance = true; }

        public void ConstructFromHorizon() { HasDomainFromHorizon = true; }

        /// <summary>Equal when made from the same factory code and the same definition.</summary>
        public bool IsEqual(IClone other)
        {
            var reference = other as GeographicCoordinateSystemClass;
            return reference != null && reference.FactoryCode == FactoryCode && reference.Definition == Definition;
        }
    }

    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory2
    {
        public IGeographicCoordinateSystem CreateGeographicCoordinateSystem(int gcsType)
        {
            return new GeographicCoordinateSystemClass { FactoryCode = gcsType };
        }

        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType)
        {
            // This gives the same class as a geographic system in this stub, while ArcObjects
            // returns a projected coordinate system.
            return new GeographicCoordinateSystemClass { FactoryCode = pcsType };
        }

        public ISpatialReference CreateSpatialReference(int srType)
        {
            return new GeographicCoordinateSystemClass { FactoryCode = srType };
        }

        public ISpatialReference CreateESRISpatialReferenceFromPRJFile(string prjFile)
        {
            return new GeographicCoordinateSystemClass { Definition = File.ReadAllText(prjFile) };
        }

        public void CreateESRISpatialReference(string srDefinition, out ISpatialReference spatialReference, out int bytesRead)
        {
            spatialReference = new GeographicCoordinateSystemClass { Definition = srDefinition };
            bytesRead = srDefinition.Length;
        }
    }

    public interface IGeodataXform { }

    public interface IProjectiveXform : IGeodataXform
    {
        void DefineFromControlPoints(IPointCollection fromPoints, IPointCollection toPoints);
        void TransformExtent(esriTransformDirection direction, IEnvelope extent);
    }

    public class ProjectiveXformClass : IProjectiveXform
    {
        public void DefineFromControlPoints(IPointCollection fromPoints, IPointCollection toPoints)
        {
            throw NoEngine.Error("IProjectiveXform.DefineFromControlPoints");
        }

        public void TransformExtent(esriTransformDirection direction, IEnvelope extent)
        {
            throw NoEngine.Error("IProjectiveXform.TransformExtent");
        }
    }
}
