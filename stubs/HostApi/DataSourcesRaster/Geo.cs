// Stand-in for the desktop GIS host API (ESRI.ArcGIS.DataSourcesRaster): only the members this project calls.
// Parameter objects keep what is set on them; operations on rasters and mosaic datasets need the
// host's raster engine, which the stand-in does not have.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public enum esriGeoTransTypeEnum
    {
        esriGeoTransPolyOrder1 = 1,
        esriGeoTransProjective = 7
    }

    public enum esriDuplicateItemsAction
    {
        esriDuplicateActionAllow = 0,
        esriDuplicateActionExclude = 1,
        esriDuplicateActionOverwrite = 2
    }

    public enum esriGeometrySimplificationMethod
    {
        esriGeometrySimplificationNone = 0,
        esriGeometrySimplificationConvexHull = 1
    }

    public enum esriBuildFootprintsMethods
    {
        esriBFMRadiometry = 0,
        esriBFMByGeometry = 1
    }

    public interface IRaster2 : IRaster
    {
        void MapToPixel(double x, double y, out int column, out int row);
        IRasterDataset RasterDataset { get; }
        IGeodataXform GeodataXform { get; set; }
    }

    public interface IRasterWorkspace
    {
        IRasterDataset OpenRasterDataset(string name);
    }

    public interface IRasterGeometryProc
    {
        void Warp(IPointCollection sourceControlPoints, IPointCollection targetControlPoints, esriGeoTransTypeEnum transformType, IRaster raster);
        void Register(IRaster raster);
    }

    public class RasterGeometryProcClass : IRasterGeometryProc
    {
        /// <summary>
        /// Throws in this stub. The host's Warp transforms the raster from the source to the target
        /// control points.
        /// </summary>
        public void Warp(IPointCollection sourceControlPoints, IPointCollection targetControlPoints, esriGeoTransTypeEnum transformType, IRaster raster)
        {
            throw NoEngine.Error("IRasterGeometryProc.Warp");
        }

        public void Register(IRaster raster)
        {
            throw NoEngine.Error("IRasterGeometryProc.Register");
        }
    }

    public interface IRasterTypeName
    {
        string Name { get; set; }
    }

    public class RasterTypeNameClass : IRasterTypeName, IName
    {
        public string Name { get; set; }

        /// <summary>
        /// Throws in this stub. The host's raster type name opens the raster type it names.
        /// </summary>
        public object Open()
        {
            throw NoEngine.Error("RasterTypeName.Open");
        }
    }

    public interface IRasterType { }

    public interface IDataSourceCrawler { }

    public interface IRasterBuilder
    {
        IDataSourceCrawler GetRecommendedCrawler(IPropertySet dataSourceProperties);
    }

    public interface IAddRastersParameters
    {
        IDataSourceCrawler Crawler { get; set; }
        IRasterType RasterType { get; set; }
        esriDuplicateItemsAction DuplicateItemsAction { get; set; }
    }

    public class AddRastersParametersClass : IAddRastersParameters
    {
        public IDataSourceCrawler Crawler { get; set; }
        public IRasterType RasterType { get; set; }
        public esriDuplicateItemsAction DuplicateItemsAction { get; set; }
    }

    public interface ICalculateCellSizeRangesParameters { }

    public class CalculateCellSizeRangesParametersClass : ICalculateCellSizeRangesParameters { }

    public interface IBuildBoundaryParameters
    {
        bool AppendToExistingBoundary { get; set; }
    }

    public interface IBuildBoundaryParameters2 : IBuildBoundaryParameters
    {
        esriGeometrySimplificationMethod BoundarySimplificationMethod { get; set; }
    }

    public class BuildBoundaryParametersClass : IBuildBoundaryParameters2
    {
        public bool AppendToExistingBoundary { get; set; }
        public esriGeometrySimplificationMethod BoundarySimplificationMethod { get; set; }
    }

    public interface IBuildFootprintsParameters
    {
        esriBuildFootprintsMethods Method { get; set; }
    }

    public interface IBuildFootprintsByGeometryParameters
    {
        int MaximumVertices { get; set; }
    }

    public class BuildFootprintsParametersClass : IBuildFootprintsParameters, IBuildFootprintsByGeometryParameters
    {
        public esriBuildFootprintsMethods Method { get; set; }
        public int MaximumVertices { get; set; }
    }

    public interface IDefineOverviewsParameters { }

    public interface IOverviewTileParameters
    {
        double OverviewFactor { get; set; }
    }

    public class DefineOverviewsParametersClass : IDefineOverviewsParameters, IOverviewTileParameters
    {
        public double OverviewFactor { get; set; }
    }

    public interface IGenerateOverviewsParameters
    {
        bool GenerateMissingImages { get; set; }
        bool GenerateStaleImages { get; set; }
    }

    public interface ISelectionParameters
    {
        IQueryFilter QueryFilter { get; set; }
    }

    public class GenerateOverviewsParametersClass : IGenerateOverviewsParameters, ISelectionParameters
    {
        public bool GenerateMissingImages { get; set; }
        public bool GenerateStaleImages { get; set; }
        public IQueryFilter QueryFilter { get; set; }
    }

    public interface IMosaicDataset
    {
        IFeatureClass Catalog { get; }
    }

    public interface IMosaicDatasetOperation
    {
        void AddRasters(IAddRastersParameters parameters, ITrackCancel trackCancel);
        void CalculateCellSizeRanges(ICalculateCellSizeRangesParameters parameters, ITrackCancel trackCancel);
        void BuildBoundary(IBuildBoundaryParameters parameters, ITrackCancel trackCancel);
        void BuildFootprints(IBuildFootprintsParameters parameters, ITrackCancel trackCancel);
        void DefineOverviews(IDefineOverviewsParameters parameters, ITrackCancel trackCancel);
        void GenerateOverviews(IGenerateOverviewsParameters parameters, ITrackCancel trackCancel);
    }

    public interface ICreateMosaicDatasetParameters { }

    public class CreateMosaicDatasetParametersClass : ICreateMosaicDatasetParameters { }

    public interface IMosaicWorkspaceExtension
    {
        IMosaicDataset CreateMosaicDataset(string name, ISpatialReference spatialReference, ICreateMosaicDatasetParameters parameters, string configKeyword);
        IMosaicDataset OpenMosaicDataset(string name);
    }

    public interface IMosaicWorkspaceExtensionHelper
    {
        IMosaicWorkspaceExtension FindExtension(IWorkspace workspace);
    }

    /// <summary>Mosaic datasets live in the host's raster engine; no workspace here has the extension.</summary>
    public class MosaicWorkspaceExtensionHelperClass : IMosaicWorkspaceExtensionHelper
    {
        /// <summary>
        /// Throws for every workspace in this stub. The host's helper returns the workspace's
        /// mosaic dataset extension.
        /// </summary>
        public IMosaicWorkspaceExtension FindExtension(IWorkspace workspace)
        {
            throw NoEngine.Error("IMosaicWorkspaceExtensionHelper.FindExtension");
        }
    }
}
