/*
 * Wraps ArcObjects calls for video-frame imagery in one static helper class. It georeferences a
 * raster from four ground corner points: CreatePolygon builds a pixel-corner ring and a ground
 * ring, and a projective transform pairs the two. It builds and maintains mosaic datasets (adding
 * rasters, footprints, boundaries and overviews), creates and opens file geodatabase workspaces
 * and fields, and finds unused dataset names. It also copies and converts rasters and checks names
 * and field sets. The class keeps no shared state: each method creates its own workspace factories
 * by ProgID. Polygon and field builders share the coordinate system returned by
 * GetWGSGeographicCoordinateSystem.
 */
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Functions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects
{
  /// <summary>
  /// Declares no fields, so nothing carries over between calls. Callers pass in workspaces,
  /// datasets and message sinks, and each method creates any factory it needs.
  /// </summary>
  public static class GeneralArcObjectsFunctions
  {
    #region Images/Rasters

    /// <summary>
    /// Attaches a projective transform to the dataset itself, so readers of the dataset see it
    /// georeferenced. The pixel rectangle of the full raster is paired with the ground polygon
    /// built from frameOutlineCornerPoints. If either polygon fails its shape check, the method
    /// returns without changing the dataset and without telling the caller.
    /// </summary>
    public static void AddProjectiveXFormToRasterDataset(IRasterDataset rasterDataset, WKSPointZ[] frameOutlineCornerPoints, ISpatialReference spatialReference)
    {
      using (ComReleaser comReleaser = new ComReleaser())
      {
        // The full raster supplies the pixel width and height used for the image-side control
        // points.
        IRaster2 raster = ((IRasterDataset2)rasterDataset).CreateFullRaster() as IRaster2;
        IRasterProps pRasterProps = (IRasterProps)raster;

        IPointCollection inPoints = null;

        // The control points are pixel centres, with Y negated because image rows grow downward.
        // For a 640 x 480 raster the corners are (0.5,-0.5), (639.5,-0.5), (639.5,-479.5) and
        // (0.5,-479.5). They are listed right then down, so the ring runs clockwise.
        inPoints = CreatePolygon(new List<IPoint> 
        { 
         new PointClass { X = 0.5, Y = -0.5 },
         new PointClass { X = Convert.ToDouble(pRasterProps.Width) - 0.5, Y = -0.5 },
         new PointClass { X = Convert.ToDouble(pRasterProps.Width) - 0.5, Y = -(pRasterProps.Height - 0.5) },
         new PointClass { X = 0.5, Y = -(pRasterProps.Height - 0.5) }
        }, true, false) as IPointCollection;

        //Verify Input 'Image' Polygon
        (inPoints as IPolygon).SpatialReference = new UnknownCoordinateSystemClass();
        // A closed four-corner ring has five points (the last repeats the first) and four
        // segments, with positive area and length. Any other shape makes the transform undefined,
        // so the method stops here.
        if ((inPoints == null)
          || (inPoints.PointCount != 5)
          || ((inPoints as PolygonClass).SegmentCount != 4)
          || ((inPoints as PolygonClass).Area <= 0)
          || ((inPoints as PolygonClass).Length <= 0))
        {
          return;
        }

        IPointCollection outPoints = null;

        List<IPoint> points = new List<IPoint>();
        // Only X and Y of each corner are used; Z is dropped. Exactly four usable corners are
        // needed to pass the check below.
        foreach (WKSPointZ geoCornerPt in frameOutlineCornerPoints)
        {
          points.Add(new PointClass() { X = geoCornerPt.X, Y = geoCornerPt.Y });
        }

        // Simplification is requested for the ground ring, unlike the image ring. A ground outline
        // that self-intersects or has repeated points is reshaped first and then rejected by the
        // check if it no longer has four segments.
        outPoints = CreatePolygon(points, true, true) as IPointCollection;

        if ((outPoints == null)
            || (outPoints.PointCount != 5)
            || ((outPoints as PolygonClass).SegmentCount != 4)
            || ((outPoints as PolygonClass).Area <= 0)
            || ((outPoints as PolygonClass).Length <= 0))
        {
          return;
        }

        // Set the SpatialReference of the 'Geographic' Output Polygon
        (outPoints as IPolygon).SpatialReference = spatialReference;

        // Initialize the ProjectiveXForm
        IProjectiveXform projectiveXForm = new ProjectiveXformClass();

        // Set the Control Points (InPoints : Image, Width\Height of the Raster) ==> (OutPoints : Geographic)
        projectiveXForm.DefineFromControlPoints(inPoints, outPoints);

        // Create an Envelope using the Raster Dataset's Extents
        IEnvelope nativeExtent = ((IGeoDataset2)raster).NativeExtent;

        // Transform the Envelope Extent
        projectiveXForm.TransformExtent(esriTransformDirection.esriTransformForward, nativeExtent);

        // Assign the ProjectiveXForm to the GeodataXform
        raster.GeodataXform = projectiveXForm;
        ((IRasterProps)raster).Extent = nativeExtent;

        // Use the RasterDataset2.GeodataXform assignment method to Attach the GeodataXformer to the Raster Dataset
        IGeoDataset2 _Dataset = (IGeoDataset2)rasterDataset;
        IGeodataXform projectiveXform = _Dataset.GeodataXform;
        projectiveXform = projectiveXForm;

        // This schema edit stores the transform in the dataset. Setting GeodataXform on the raster
        // above only changes that in-memory raster object.
        IGeoDatasetSchemaEdit2 _Schema = (IGeoDatasetSchemaEdit2)rasterDataset;
        _Schema.AlterGeodataXform(projectiveXform);
      }
    }

    /// <summary>
    /// Georeferences an image file in place. It warps the raster from its pixel corners to
    /// frameOutlineCornerPoints, using the geographic system from GetWGSGeographicCoordinateSystem,
    /// then registers the result with the dataset. The polygon checks match
    /// AddProjectiveXFormToRasterDataset, and it also returns silently when they fail.
    /// </summary>
    public static void ProjectImage(FileInfo inputImageFile, WKSPointZ[] frameOutlineCornerPoints)
    {
      using (ComReleaser comReleaser = new ComReleaser())
      {
        Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
        IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
        comReleaser.ManageLifetime(workspaceFactory);

        // The raster workspace is the file's directory, and the dataset is opened by its bare file
        // name.
        IRasterWorkspace rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(inputImageFile.DirectoryName, 0);
        IRasterDataset2 rasterDataset = (IRasterDataset2)rasterWorkspace.OpenRasterDataset(inputImageFile.Name);

        IRaster2 raster = rasterDataset.CreateFullRaster() as IRaster2;
        IRasterProps pRasterProps = (IRasterProps)raster;

        IPointCollection inPoints = null;

        inPoints = CreatePolygon(new List<IPoint> 
        { 
         new PointClass { X = 0.5, Y = -0.5 },
         new PointClass { X = Convert.ToDouble(pRasterProps.Width) - 0.5, Y = -0.5 },
         new PointClass { X = Convert.ToDouble(pRasterProps.Width) - 0.5, Y = -(pRasterProps.Height - 0.5) },
         new PointClass { X = 0.5, Y = -(pRasterProps.Height - 0.5) }
        }, true, false) as IPointCollection;

        //Verify Input 'Image' Polygon
        (inPoints as IPolygon).SpatialReference = new UnknownCoordinateSystemClass();
        if ((inPoints == null)
          || (inPoints.PointCount != 5)
          || ((inPoints as PolygonClass).SegmentCount != 4)
          || ((inPoints as PolygonClass).Area <= 0)
          || ((inPoints as PolygonClass).Length <= 0))
        {
          return;
        }

        IPointCollection outPoints = null;

        List<IPoint> points = new List<IPoint>();
        foreach (WKSPointZ geoCornerPt in frameOutlineCornerPoints)
        {
          points.Add(new PointClass() { X = geoCornerPt.X, Y = geoCornerPt.Y });
        }

        outPoints = CreatePolygon(points, true, true) as IPointCollection;

        if ((outPoints == null)
            || (outPoints.PointCount != 5)
            || ((outPoints as PolygonClass).SegmentCount != 4)
            || ((outPoints as PolygonClass).Area <= 0)
            || ((outPoints as PolygonClass).Length <= 0))
        {
          return;
        }

        // Set the SpatialReference of the 'Geographic' Output Polygon
        (outPoints as IPolygon).SpatialReference = GetWGSGeographicCoordinateSystem();

        // Initialize the Raster Geometry Processor
        IRasterGeometryProc rasterGeometryProc = new RasterGeometryProcClass();

        // Set the Control Points (InPoints : Image, Width\Height of the Raster) ==> (OutPoints : Geographic)
        rasterGeometryProc.Warp(inPoints, outPoints, esriGeoTransTypeEnum.esriGeoTransProjective, (IRaster)raster);
        // Register writes the warp computed on the line above into the dataset. Without it, the
        // transform would exist only on the in-memory raster.
        rasterGeometryProc.Register((IRaster)raster);

        // Release
        Marshal.ReleaseComObject(rasterDataset as IDataset);
      }
    }

    /// <summary>
    /// Adds every raster that the named raster type recognises in one directory. It then computes
    /// cell size ranges and extends the boundary, in that order, so the boundary reflects the newly
    /// added items. Progress and cancellation go through trackCancel.
    /// </summary>
    public static void AddDataToMosaicDataset(string dataSourceDirectory, string rasterTypeName, IMosaicDataset theMosaicDataset,
                                                     IGPMessages gpMessages, ITrackCancel trackCancel)
    {
      // A null or empty directory returns at once with no message. Both comparisons run because |
      // does not short-circuit, and comparing a null string with == does not throw.
      if ((dataSourceDirectory == "") | (dataSourceDirectory == null))
        return;

      IPropertySet inPropertySet = null;
      IRasterTypeName theRasterTypeName = null;
      IBuildBoundaryParameters theBuildBoundaryParameters = null;
      IAddRastersParameters addRastersParameters = null;
      ICalculateCellSizeRangesParameters calculateCellSizeRangesParameters = null;
      IRasterType theRasterType = null;
      IMosaicDatasetOperation theMDOperation = (IMosaicDatasetOperation)theMosaicDataset;

      theRasterTypeName = new RasterTypeNameClass();
      theRasterTypeName.Name = rasterTypeName;

      // The raster type is resolved by name. An unknown name reports error code 1 through
      // gpMessages and returns before the mosaic dataset is touched.
      theRasterType = (IRasterType)((IName)theRasterTypeName).Open();
      if (theRasterType == null)
      {
        gpMessages.AddError(1, "Raster Type not found: " + rasterTypeName);
        theRasterTypeName = null;
        return;
      }

      // Create the set of properties needed to control the Datasource Crawler.
      inPropertySet = new PropertySetClass();
      // With Recurse false, the crawler reads only the given directory and not its subfolders.
      inPropertySet.SetProperty("Recurse", false);
      inPropertySet.SetProperty("Source", dataSourceDirectory);

      // Call the method that returns crawler properties specific to the Raster Type.
      IDataSourceCrawler addCrawler = ((IRasterBuilder)theRasterType).GetRecommendedCrawler(inPropertySet);

      // Create the Add Rasters parameters
      addRastersParameters = (IAddRastersParameters)new AddRastersParametersClass();
      addRastersParameters.Crawler = addCrawler;
      addRastersParameters.RasterType = theRasterType;
      // Overwrite means re-adding a file that is already in the catalog replaces its item instead
      // of creating a second one.
      addRastersParameters.DuplicateItemsAction = esriDuplicateItemsAction.esriDuplicateActionOverwrite;

      // Add the images into the Mosaic Dataset.
      theMDOperation.AddRasters(addRastersParameters, trackCancel);

      // Analyze the mosaic cell sizes of the first image added
      calculateCellSizeRangesParameters = (ICalculateCellSizeRangesParameters)new CalculateCellSizeRangesParametersClass();
      // Runs with default parameters after AddRasters, so the items just added get cell size
      // ranges.
      theMDOperation.CalculateCellSizeRanges(calculateCellSizeRangesParameters, trackCancel);

      // Build the Mosaic Boundary
      theBuildBoundaryParameters = (IBuildBoundaryParameters)new BuildBoundaryParametersClass();
      // Appending extends the existing boundary with the new items instead of rebuilding it.
      // BuildBoundaryOnMosaicDataset does the opposite.
      theBuildBoundaryParameters.AppendToExistingBoundary = true;
      theMDOperation.BuildBoundary(theBuildBoundaryParameters, trackCancel);

      // Release
      theRasterTypeName = null;
      inPropertySet = null;
      addRastersParameters = null;
      calculateCellSizeRangesParameters = null;
      theBuildBoundaryParameters = null;
    }

    /// <summary>
    /// Extension method that adds a field while holding an exclusive schema lock. Any failure,
    /// whether taking the lock or adding the field, is swallowed, so callers cannot tell whether
    /// the field was added. The lock is always set back to shared in finally, even on failure.
    /// </summary>
    public static void AddFieldToFeatureClass(this IFeatureClass featureClass, IField field)
    {
      ISchemaLock schemaLock = (ISchemaLock)featureClass;

      try
      {
        // The exclusive lock must be held before AddField, because schema changes need it.
        schemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
        featureClass.AddField(field);
      }
      catch (Exception)
      {
        // Do Nothing
      }
      finally
      {
        // Runs whether or not AddField succeeded, so the exclusive lock is never left in place by
        // this method.
        schemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
      }
    }

    /// <summary>
    /// Rebuilds the whole mosaic boundary from scratch, because appending is off.
    /// </summary>
    public static void BuildBoundaryOnMosaicDataset(IMosaicDataset theMosaicDataset, ITrackCancel trackCancel)
    {
      IMosaicDatasetOperation theMDOperation = (IMosaicDatasetOperation)theMosaicDataset;

      IBuildBoundaryParameters2 theBuildBoundaryParameters = new BuildBoundaryParametersClass();
      theBuildBoundaryParameters.AppendToExistingBoundary = false;
      // A convex hull turns the boundary into one simple outline around all footprints.
      theBuildBoundaryParameters.BoundarySimplificationMethod = esriGeometrySimplificationMethod.esriGeometrySimplificationConvexHull;

      theMDOperation.BuildBoundary((IBuildBoundaryParameters)theBuildBoundaryParameters, trackCancel);
    }

    /// <summary>
    /// Recomputes item footprints from each raster's geometry instead of from its pixel values.
    /// </summary>
    public static void BuildFootprintsOnMosaicDataset(IMosaicDataset theMosaicDataset, ITrackCancel trackCancel)
    {
      IMosaicDatasetOperation theMDOperation = (IMosaicDatasetOperation)theMosaicDataset;

      IBuildFootprintsParameters buildFootprintsParameters =
                                   (new BuildFootprintsParametersClass() as IBuildFootprintsParameters);
      IBuildFootprintsByGeometryParameters buildFootprintsByGeometryParameters =
                                      (buildFootprintsParameters as IBuildFootprintsByGeometryParameters);
      // Limits each footprint to four vertices, which suits rectangular or quadrilateral video
      // frames.
      buildFootprintsByGeometryParameters.MaximumVertices = 4;

      buildFootprintsParameters.Method = esriBuildFootprintsMethods.esriBFMByGeometry;
      theMDOperation.BuildFootprints(buildFootprintsParameters, trackCancel);
    }

    /// <summary>
    /// Defines overview tiles for the mosaic dataset and then generates them. Defining must come
    /// first, because generation builds only the overviews that have been defined.
    /// </summary>
    public static void BuildOverviewsOnMosaicDataset(IMosaicDataset theMosaicDataset, ITrackCancel trackCancel)
    {
      IMosaicDatasetOperation theMDOperation = (IMosaicDatasetOperation)theMosaicDataset;

      IDefineOverviewsParameters theDefineOverviewsParameters = new DefineOverviewsParametersClass();
      ((IOverviewTileParameters)theDefineOverviewsParameters).OverviewFactor = 3;
      // The null track-cancel means this definition step cannot be cancelled or report progress.
      // Only the generation step below uses trackCancel.
      theMDOperation.DefineOverviews(theDefineOverviewsParameters, null);

      // Build the overviews
      IGenerateOverviewsParameters theGenerateOverviewsParameters = new GenerateOverviewsParametersClass();
      // A query filter with no where clause selects every catalog item, so overviews are
      // considered for the whole dataset.
      IQueryFilter theQueryFilter = new QueryFilterClass();
      ((ISelectionParameters)theGenerateOverviewsParameters).QueryFilter = theQueryFilter;
      // Both missing and out-of-date overview images are built, so a rerun after adding rasters
      // refreshes stale tiles.
      theGenerateOverviewsParameters.GenerateMissingImages = true;
      theGenerateOverviewsParameters.GenerateStaleImages = true;
      theMDOperation.GenerateOverviews(theGenerateOverviewsParameters, trackCancel);
    }

    #endregion

    #region Geodatabase

    /// <summary>
    /// Creates a file geodatabase named gdbName inside gdbParentFolder and opens it. Any exception,
    /// such as an existing geodatabase or a bad folder, returns null.
    /// </summary>
    public static IWorkspace CreateFileGdbWorkspace(string gdbParentFolder, string gdbName)
    {
      try
      {
        Type factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
        IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

        IWorkspaceName workspaceName = workspaceFactory.Create(gdbParentFolder, gdbName, null, 0);
        IName name = (IName)workspaceName;
        IWorkspace workspace = (IWorkspace)name.Open();

        return workspace;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Builds an unattached geometry field whose spatial reference comes from
    /// GetWGSGeographicCoordinateSystem. Data written to it is expected in that system.
    /// </summary>
    public static IField CreateGeometryField(string shapeFieldName, esriGeometryType geometryType)
    {
      GeometryDefClass geometryDef = new GeometryDefClass();
      geometryDef.GeometryType = geometryType;
      geometryDef.SpatialReference = GetWGSGeographicCoordinateSystem();

      Field field = new Field();
      ((IFieldEdit)field).Name_2 = shapeFieldName;
      ((IFieldEdit)field).Type_2 = esriFieldType.esriFieldTypeGeometry;
      ((IFieldEdit)field).GeometryDef_2 = geometryDef;

      return field;
    }

    /// <summary>
    /// Builds a GlobalID field, which the geodatabase fills with identifiers itself instead of the
    /// caller supplying values.
    /// </summary>
    public static IField CreateGUIDField(string guidFieldName)
    {
      Field field = new Field();
      ((IFieldEdit)field).Name_2 = guidFieldName;
      ((IFieldEdit)field).Type_2 = esriFieldType.esriFieldTypeGlobalID;

      return field;
    }

    /// <summary>
    /// Creates a mosaic dataset with default creation parameters and an empty configuration
    /// keyword. On any exception it adds the message to gpMessages with code 1 and returns null.
    /// </summary>
    public static IMosaicDataset CreateMosaicDataset(string mosaicDatasetName, ISpatialReference mosaicDatasetSrs, IWorkspace gdbWorkspace, IGPMessages gpMessages)
    {
      ICreateMosaicDatasetParameters theCreateParameters = null;
      IMosaicWorkspaceExtensionHelper extensionHelper = null;

      try
      {
        IMosaicDataset theMosaicDataset = null;
        IMosaicWorkspaceExtension mosaicWorkspaceExtension = null;

        // Create the C.A.T.
        theCreateParameters = new CreateMosaicDatasetParametersClass();

        // Get the Extension
        extensionHelper = new MosaicWorkspaceExtensionHelperClass();
        // If the workspace has no mosaic extension, the call on the next step fails and the catch
        // block reports it.
        mosaicWorkspaceExtension = extensionHelper.FindExtension(gdbWorkspace);

        //Create the MD.
        theMosaicDataset = mosaicWorkspaceExtension.CreateMosaicDataset(mosaicDatasetName, mosaicDatasetSrs, theCreateParameters, "");

        // Release
        theCreateParameters = null;
        extensionHelper = null;
        mosaicWorkspaceExtension = null;

        return theMosaicDataset;

      }
      catch (Exception ex)
      {
        // Release
        theCreateParameters = null;
        extensionHelper = null;

        // Fail
        gpMessages.AddError(1, "CreateMosaicDataset(): " + ex.Message);
        return null;
      }
    }

    /// <summary>
    /// Builds an ObjectID field, whose values the geodatabase assigns.
    /// </summary>
    public static IField CreateOIDField(string oidFieldName)
    {
      Field field = new Field();
      ((IFieldEdit)field).Name_2 = oidFieldName;
      ((IFieldEdit)field).Type_2 = esriFieldType.esriFieldTypeOID;

      return field;
    }

    /// <summary>
    /// Builds a polygon from IPoint objects. It optionally closes the ring and forces
    /// simplification. It sets no spatial reference, so callers such as the georeferencing methods
    /// assign one afterwards.
    /// </summary>
    public static IPolygon CreatePolygon(List<IPoint> points, bool isClose, bool isSimplify)
    {
      // Initialize IGeometryBridge2 to IPolygon - Easier way to convert a List<IPoint> to a Polygon.
      IGeometryBridge2 pGeomBridge = new GeometryEnvironmentClass();
      IPointCollection4 pPointCollection = new PolygonClass();

      // The geometry bridge takes an array by ref, so the list is copied into one.
      IPoint[] buffer = points.ToArray();

      pGeomBridge.SetPoints(pPointCollection, ref buffer);

      IPolygon4 polygon = pPointCollection as IPolygon4;

      // Close the Polygon - if it is not already closed
      if ((isClose == true) && (polygon.IsClosed == false))
      {

        // Closing adds a final point equal to the first, so four corners become five points and
        // four segments.
        polygon.Close();
      }

      if (isSimplify == true)
      {
        ITopologicalOperator2 top = (ITopologicalOperator2)polygon;

        // Force the Polygon to be simplified
        top.IsKnownSimple = false;
        // Setting IsKnownSimple to false makes the simplify step actually run instead of trusting
        // a cached flag. SimplifyPreserveFromTo then corrects orientation and self-intersections
        // while keeping the ring's start and end points.
        polygon.SimplifyPreserveFromTo();
      }

      return polygon;
    }

    /// <summary>
    /// Builds a polygon from only the X and Y of each point and optionally closes it. Unlike the
    /// first overload, it never simplifies, and it stamps the geographic system from
    /// GetWGSGeographicCoordinateSystem on the result.
    /// </summary>
    public static IPolygon CreatePolygon(List<IPoint> points, bool closePolygon)
    {
      // Initialize IGeometryBridge2 to IPolygon - Easier way to convert a List<IPoint> to a Polygon.
      IGeometryBridge2 pGeomBridge = new GeometryEnvironmentClass();
      IPointCollection4 pPointCollection = new PolygonClass();

      // Copying into WKSPoint structs drops any Z or M values from the input points.
      WKSPoint[] buffer = new WKSPoint[points.Count];
      for (int x = 0; x < points.Count; x++)
      {
        buffer[x].X = points[x].X;
        buffer[x].Y = points[x].Y;
      }

      pGeomBridge.SetWKSPoints(pPointCollection, ref buffer);

      IPolygon polygon = pPointCollection as IPolygon;

      // Close the Polygon - if it is not already closed
      if ((closePolygon == true) && (polygon.IsClosed == false))
      {
        polygon.Close();
      }

      polygon.SpatialReference = GetWGSGeographicCoordinateSystem();

      return polygon;
    }

    /// <summary>
    /// Wraps an existing point buffer as a polygon in the GetWGSGeographicCoordinateSystem system.
    /// It neither closes nor simplifies the ring, so the buffer must already describe the intended
    /// ring.
    /// </summary>
    public static IPolygon CreatePolygon(WKSPoint[] aWKSPointBuffer)
    {
      IGeometryBridge2 pGeometryBridge2 = new GeometryEnvironmentClass();

      IPointCollection4 ipPC = null;
      ipPC = new PolygonClass();

      ((IPolygon)ipPC).SpatialReference = GetWGSGeographicCoordinateSystem();

      pGeometryBridge2.SetWKSPoints(ipPC, ref aWKSPointBuffer);

      return ipPC as IPolygon;
    }

    public static IFeatureClassName CreateUniqueFeatureClassNameFGDB(string proposedName, IWorkspaceName workspaceName)
    {
      // The name is validated before any existence check, so the returned name is built from the
      // validated form, not the caller's string.
      proposedName = GeneralFunctions.ValidateFileGeodatabaseName(proposedName);

      IFileNames fileNames = new FileNamesClass();
      fileNames.Add(workspaceName.PathName);

      IWorkspaceFactory workspaceFactory = new FileGDBWorkspaceFactoryClass();

      // Returns null when the path is not a file geodatabase workspace.
      if (workspaceFactory.ContainsWorkspace(workspaceName.PathName, fileNames) != true)
      {
        return null;
      }

      Type factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
      IWorkspaceFactory workspaceFactory2 = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
      IWorkspace workspace = workspaceFactory2.OpenFromFile(workspaceName.PathName, 0);

      IWorkspace2 workspace2 = (IWorkspace2)workspace;

      int i = 1;
      string suffix = proposedName;

      // Retries until no feature class has the name. For example, taken "roads" becomes "roads_1".
      // If that is also taken, the check sees an underscore followed by a single digit, parses 1,
      // and replaces it to give "roads_2". Only one trailing digit is recognised by this check.
      while (workspace2.get_NameExists(esriDatasetType.esriDTFeatureClass, suffix) == true)
      {
        if ((proposedName.LastIndexOf('_') == proposedName.Length - 2) && (int.TryParse(proposedName.Substring(proposedName.Length - 1), out int i2) == true))
        {
          i = ++i2;

          proposedName = proposedName.Remove(proposedName.Length - 1);
          proposedName = proposedName + i;
        }
        // Add Index
        else
        {
          proposedName = proposedName + "_" + (i++);
        }

        suffix = proposedName;
      }

      // GetFeatureClassNameFromPath applies its own directory and ".gdb" checks, so this can still
      // return null.
      return GetFeatureClassNameFromPath(Path.Combine(workspaceName.PathName, suffix));
    }

    /// <summary>
    /// Returns mosaicDatasetName unchanged if it is free. Otherwise it tries suffixes "_1", "_2"
    /// and so on until OpenMosaicDataset finds no match. For example, "md" taken and "md_1" taken
    /// gives "md_2". Each attempt enumerates the workspace's mosaic datasets again.
    /// </summary>
    public static string CreateUniqueMosaicDatasetName(string mosaicDatasetName, IWorkspace gdbWorkspace)
    {
      string theNewMosaicDatasetName = mosaicDatasetName;
      IMosaicDataset theMosaicDataset = OpenMosaicDataset(mosaicDatasetName, gdbWorkspace);

      if (theMosaicDataset != null)
      {
        for (int i = 0; i < int.MaxValue; i++)
        {
          theNewMosaicDatasetName = mosaicDatasetName + "_" + (i + 1);

          theMosaicDataset = OpenMosaicDataset(theNewMosaicDatasetName, gdbWorkspace);

          if (theMosaicDataset == null)
          {
            break;
          }
        }
      }

      return theNewMosaicDatasetName;
    }

    /// <summary>
    /// Reorders a digit string laid out as year (0-3), month (4-5), day (6-7), hour (8-9), minute
    /// (10-11) and second (12-13) into month/day/year, time and AM/PM. Input shorter than 14
    /// characters makes Substring throw, which yields an empty string.
    /// </summary>
    public static string ConvertToEsriFieldTypeDateFormat(string inputTime)
    {
      try
      {
        string returnString = string.Empty;
        // Month
        returnString += inputTime.Substring(4, 2) + "/";

        // Day
        returnString += inputTime.Substring(6, 2) + "/";

        // Year
        returnString += inputTime.Substring(0, 4) + " ";

        // The hour is copied as-is in 24-hour form, so hour "14" appears as 14 followed by "PM".
        returnString += (inputTime.Substring(8, 2)) + ":";

        // HH:MM:SS
        returnString += inputTime.Substring(10, 2) + ":";
        returnString += inputTime.Substring(12, 2) + " ";

        // AM or PM
        returnString += Convert.ToInt32(inputTime.Substring(8, 2)) < 12 ? "AM" : "PM";

        return returnString;
      }
      // Return an empty string.
      catch (Exception)
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Opens inputName from inputDirectory and saves it as a TIFF named outputName in
    /// outputDirectory. Both directories are opened through the same raster workspace factory.
    /// </summary>
    public static IDataset ConvertNTFtoTIF(string inputDirectory, string inputName, string outputDirectory, string outputName)
    {
      Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
      IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

      IWorkspace inputWorkspace = workspaceFactory.OpenFromFile(inputDirectory, 0);
      IWorkspace outputWorkspace = workspaceFactory.OpenFromFile(outputDirectory, 0);

      IRasterWorkspace inputRasterWorkspace = (IRasterWorkspace)inputWorkspace;
      IRasterDataset intermediateDataset = inputRasterWorkspace.OpenRasterDataset(inputName);

      ISaveAs saveAs = (ISaveAs)intermediateDataset;
      IDataset dataset = saveAs.SaveAs(outputName, outputWorkspace, "TIFF");

      try
      {
        // After a successful save the source dataset is deleted if it allows deletion. Errors
        // while deleting are ignored and the new dataset is still returned.
        if (((IDataset)intermediateDataset).CanDelete() == true)
        {
          ((IDataset)intermediateDataset).Delete();
        }
      }
      catch (Exception)
      {
        // Do Nothing
      }

      return dataset;
    }

    /// <summary>
    /// Gives Guid.Empty as null. Any other value uses the default hyphenated, lowercase hex form of
    /// Guid.ToString wrapped in curly braces.
    /// </summary>
    public static string ConvertSystemGUIDToEsriDatabaseFormat(System.Guid guid)
    {
      if (guid == System.Guid.Empty)
      {
        return null;
      }

      return "{" + guid.ToString() + "}";
    }

    /// <summary>
    /// Workspaces that do not expose IDatabaseConnectionInfo2, such as local file workspaces,
    /// report an unknown DBMS.
    /// </summary>
    public static esriConnectionDBMS GetEsriConnectionDBMS(IWorkspace workspace)
    {
      if ((workspace as IDatabaseConnectionInfo2) != null)
      {
        return (workspace as IDatabaseConnectionInfo2).ConnectionDBMS;
      }

      return esriConnectionDBMS.esriDBMS_Unknown;
    }

    /// <summary>
    /// Turns a full path into a feature class name object for a file geodatabase. It returns null
    /// for an empty path, a missing parent directory, an empty final segment, or a parent path that
    /// does not contain ".gdb".
    /// </summary>
    public static IFeatureClassName GetFeatureClassNameFromPath(string path)
    {
      if (string.IsNullOrEmpty(path) == true)
      {
        return null;
      }

      // Only the parent directory has to exist. The feature class named by the last segment may be
      // new.
      if (Directory.Exists(Path.GetDirectoryName(path)) == false ||
          String.IsNullOrEmpty(Path.GetFileName(path)) == true)
      {
        return null;
      }

      // The ".gdb" test is a case-sensitive substring match anywhere in the parent path.
      if (Path.GetDirectoryName(path).Contains(".gdb") == false)
      {
        return null;
      }

      IGPUtilities3 gpUtilities = ArcObjectsActivator.New<IGPUtilities3, GPUtilitiesClass>();

      IFeatureClassName fcName = gpUtilities.CreateFeatureClassName(path) as IFeatureClassName;

      return fcName;
    }

    /// <summary>
    /// Copies every property of a property set into a dictionary as strings.
    /// </summary>
    public static Dictionary<string, string> GetIPropertySetValues(IPropertySet propertySet)
    {
      Dictionary<string, string> dictionary = new Dictionary<string, string>();

      int count = propertySet.Count;

      object[] propertyNames = new object[1];
      object[] values = new object[1];
      // GetAllProperties returns two out objects, each itself an array of names or values. The
      // one-element holders receive them and are then cast to object arrays.
      propertySet.GetAllProperties(out propertyNames[0], out values[0]);

      object[] propertyNameArray = (object[])propertyNames[0];
      object[] valueArray = (object[])values[0];
      // Runs up to Count read beforehand. A property whose value is null makes ToString throw.
      for (int i = 0; i < count; i++)
      {
        dictionary.Add(propertyNameArray[i].ToString(), valueArray[i].ToString());
      }
      return dictionary;
    }

    /// <summary>
    /// Creates the geographic coordinate system from factory code 4326 through the spatial
    /// reference environment. The field and polygon builders in this class use it.
    /// </summary>
    public static IGeographicCoordinateSystem GetWGSGeographicCoordinateSystem()
    {
      Type factoryType = Type.GetTypeFromProgID("esriGeometry.SpatialReferenceEnvironment");
      object obj = Activator.CreateInstance(factoryType);
      ISpatialReferenceFactory spatialReferenceFactory = obj as ISpatialReferenceFactory;
      IGeographicCoordinateSystem coordinateSystem = spatialReferenceFactory.CreateGeographicCoordinateSystem(4326);
      return coordinateSystem;
    }

    public static bool IsFeatureClassInWorkspace(string featureClassName, IWorkspace workspace)
    {
      // The cast throws InvalidCastException for a workspace without IFeatureWorkspace, so such
      // input throws instead of returning false.
      IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)workspace;

      IEnumDatasetName datasetNames = workspace.get_DatasetNames(esriDatasetType.esriDTFeatureClass);

      datasetNames.Reset();
      IDatasetName datasetName = null;

      // Compares names with case-sensitive string equality and returns on the first match.
      while ((datasetName = datasetNames.Next()) != null)
      {
        if (datasetName.Name == featureClassName)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Opens the workspace behind workspaceName to check it and reports the longest allowed field
    /// name. For local databases the DBMS output stays unknown with a limit of 160. Remote
    /// connections get limits by DBMS. Any other workspace type returns false with a limit of 0.
    /// </summary>
    public static bool IsWorkspaceValid(IWorkspaceName workspaceName,
                                               out esriConnectionDBMS connectionDBMS,
                                               out int maximumFieldNameLength)
    {
      bool isValid = false;

      // These defaults are what callers see if a branch returns early.
      maximumFieldNameLength = -1;
      connectionDBMS = esriConnectionDBMS.esriDBMS_Unknown;

      IWorkspace workspace = null;
      switch (workspaceName.Type)
      {
        // File Geodatabse
        case esriWorkspaceType.esriLocalDatabaseWorkspace:
          new FileGDBWorkspaceFactoryClass();

          Type factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
          IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
          workspace = workspaceFactory.OpenFromFile(workspaceName.PathName, 0);

          if (workspace != null)
          {
            isValid = true;
          }
          else
          {
            return false;
          }

          // Local geodatabases get 160 and leave connectionDBMS unknown.
          maximumFieldNameLength = 160;
          break;

        // An enterprise geodatabase (Connection file)
        case esriWorkspaceType.esriRemoteDatabaseWorkspace:
          new SdeWorkspaceFactoryClass();

          // Get the sde workspace factory type from registry and create an instance of it.
          factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.SdeWorkspaceFactory");
          workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
          workspace = workspaceFactory.OpenFromFile(workspaceName.PathName, 0);

          if (workspace != null)
          {
            isValid = true;
          }
          else
          {
            return false;
          }

          // Two DBMS types get tighter limits of 30 and 128. Every other DBMS, including unknown
          // ones, gets 160.
          switch (GetEsriConnectionDBMS(workspace))
          {
            case esriConnectionDBMS.esriDBMS_Oracle:
              connectionDBMS = esriConnectionDBMS.esriDBMS_Oracle;
              maximumFieldNameLength = 30;
              break;
            case esriConnectionDBMS.esriDBMS_SQLServer:
              connectionDBMS = esriConnectionDBMS.esriDBMS_SQLServer;
              maximumFieldNameLength = 128;
              break;
            case esriConnectionDBMS.esriDBMS_DB2:
              connectionDBMS = esriConnectionDBMS.esriDBMS_DB2;
              maximumFieldNameLength = 160;
              break;
            case esriConnectionDBMS.esriDBMS_Informix:
              connectionDBMS = esriConnectionDBMS.esriDBMS_Informix;
              maximumFieldNameLength = 160;
              break;
            case esriConnectionDBMS.esriDBMS_Netezza:
              connectionDBMS = esriConnectionDBMS.esriDBMS_Netezza;
              maximumFieldNameLength = 160;
              break;
            case esriConnectionDBMS.esriDBMS_PostgreSQL:
              connectionDBMS = esriConnectionDBMS.esriDBMS_PostgreSQL;
              maximumFieldNameLength = 160;
              break;
            case esriConnectionDBMS.esriDBMS_Unknown:
              connectionDBMS = esriConnectionDBMS.esriDBMS_Unknown;
              maximumFieldNameLength = 160;
              break;
            default:
              connectionDBMS = esriConnectionDBMS.esriDBMS_Unknown;
              maximumFieldNameLength = 160;
              break;
          }
          break;
        default:
          maximumFieldNameLength = 0;
          isValid = false;
          break;
      }
      return isValid;
    }

    /// <summary>
    /// Returns the names of geoprocessing environments that match searchString. The default "*"
    /// matches all of them.
    /// </summary>
    public static List<string> ListGeoprocessingEnvironments(string searchString = "*")
    {
      IGeoProcessor2 _GeoProcessor = new GeoProcessorClass();

      IGpEnumList _GPEnumList = _GeoProcessor.ListEnvironments(searchString);
      _GPEnumList.Reset();

      string _Environment = null;

      List<string> _Environments = new List<string>();

      while ((_Environment = _GPEnumList.Next()) != null)
      {
        // The enumerator may signal its end with either null or an empty string, and both stop the
        // collection.
        if (_Environment == null || _Environment == string.Empty)
        {
          return _Environments;
        }

        _Environments.Add(_Environment);
      }
      return _Environments;
    }

    /// <summary>
    /// Opens an existing file geodatabase and returns null instead of throwing on any failure.
    /// </summary>
    public static IWorkspace OpenFileGdbWorkspace(string gdbPath)
    {
      try
      {
        Type factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
        IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
        IWorkspace workspace = workspaceFactory.OpenFromFile(gdbPath, 0);

        return workspace;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Opens a mosaic dataset only if a dataset with exactly that name is listed in the workspace.
    /// Otherwise it returns null, which CreateUniqueMosaicDatasetName relies on to detect a free
    /// name.
    /// </summary>
    public static IMosaicDataset OpenMosaicDataset(string mosaicDatasetName, IWorkspace gdbWorkspace)
    {
      IMosaicDataset theMosaicDataset = null;

      IMosaicWorkspaceExtensionHelper extensionHelper = null;
      IMosaicWorkspaceExtension mosaicWorkspaceExtension = null;

      // Get the Extension
      extensionHelper = new MosaicWorkspaceExtensionHelperClass();
      mosaicWorkspaceExtension = extensionHelper.FindExtension(gdbWorkspace);

      IDatasetName theDatasetName;
      IEnumDatasetName theEnumDatasetName = gdbWorkspace.get_DatasetNames(esriDatasetType.esriDTMosaicDataset);

      theEnumDatasetName.Reset();
      theDatasetName = theEnumDatasetName.Next();

      while (theDatasetName != null)
      {
        // The loop keeps scanning after a match, so the returned dataset comes from the last
        // matching entry.
        if (theDatasetName.Name == mosaicDatasetName)
        {
          theMosaicDataset = mosaicWorkspaceExtension.OpenMosaicDataset(mosaicDatasetName);
        }
        theDatasetName = theEnumDatasetName.Next();
      }

      extensionHelper = null;

      return theMosaicDataset;
    }

    #endregion

    #region Raster Datasets

    /// <summary>
    /// Copies a raster through the CopyRaster geoprocessing tool with fixed JPEG compression,
    /// pyramid and statistics settings. It then restores the geoprocessor's previous settings and
    /// optionally deletes the input.
    /// </summary>
    public static void CopyRaster(string inputImageFile,
                                  string outputImageFile,
                                  SaveAsType saveAsType,
                                  bool isOutputDataAddedToMap = false,
                                  bool isDeleteInputImageFile = false)
    {
      bool isReset = false;

      bool outputArcMapData = false;

      string gpCompressionType = null;
      string gpPyramidType = null;
      string gpRasterStatistics = null;

      IGeoProcessor2 geoProcessor = new GeoProcessorClass();

      try
      {
        using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
        {
          Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
          IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
          comReleaser.ManageLifetime(workspaceFactory);

          // The existence check below looks only in the input's directory, so outputs targeted
          // elsewhere are not checked.
          IRasterWorkspace rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(Path.GetDirectoryName(inputImageFile), 0);

          IEnumDatasetName enumDatasetName = ((IWorkspace)rasterWorkspace).get_DatasetNames(esriDatasetType.esriDTRasterDataset);
          enumDatasetName.Reset();

          IDatasetName datasetName = enumDatasetName.Next();

          while (datasetName != null)
          {
            // If a dataset with the output's file name already exists there, the method returns
            // without copying.
            if (datasetName.Name == Path.GetFileName(outputImageFile))
            {
              return;
            }
            datasetName = enumDatasetName.Next();
          }

          // Create the Input Variant Array
          IVariantArray arguments = new VarArrayClass();
          arguments.Add((object)inputImageFile);
          arguments.Add((object)outputImageFile);

          // Configure the Variables for the GeoProcessor
          outputArcMapData = geoProcessor.AddOutputsToMap;

          // The current values are captured so that finally can put them back. If any is null,
          // ToString throws before isReset is set, and nothing is restored.
          gpCompressionType = (geoProcessor.GetEnvironmentValue("compression")).ToString();
          gpPyramidType = (geoProcessor.GetEnvironmentValue("pyramid")).ToString();
          gpRasterStatistics = (geoProcessor.GetEnvironmentValue("rasterStatistics")).ToString();

          geoProcessor.AddOutputsToMap = isOutputDataAddedToMap;

          // The pyramid setting builds all levels (-1) with bilinear resampling and the same JPEG
          // quality of 75.
          geoProcessor.SetEnvironmentValue("compression", "JPEG_YCbCr 75");
          geoProcessor.SetEnvironmentValue("pyramid", "PYRAMIDS -1 BILINEAR JPEG_YCbCr 75 NO_SKIP");
          geoProcessor.SetEnvironmentValue("rasterStatistics", "NONE");

          // The flag is set only after every original value is captured, so finally never writes
          // back values that were not read.
          isReset = true;

          // Execute the GeoProcessor Tool
          geoProcessor.Execute("CopyRaster", arguments, null);

          // Delete 'input' Raster Dataset, if specified
          IRasterDataset2 rasterDataset = (IRasterDataset2)rasterWorkspace.OpenRasterDataset(Path.GetFileName(inputImageFile));
          // The input is deleted only when the caller asks and the dataset allows it. The output
          // has already been written by this point.
          if (isDeleteInputImageFile == true && ((IDataset)rasterDataset).CanDelete() == true)
          {
            ((IDataset)rasterDataset).Delete();
          }
        }
      }
      finally
      {
        // Restores AddOutputsToMap and the three environments even when the tool throws.
        if (isReset == true)
        {
          // Reset the GeoProcessors values
          geoProcessor.AddOutputsToMap = outputArcMapData;

          geoProcessor.SetEnvironmentValue("compression", gpCompressionType);
          geoProcessor.SetEnvironmentValue("pyramid", gpPyramidType);
          geoProcessor.SetEnvironmentValue("rasterStatistics", gpRasterStatistics);
        }
      }
    }

    /// <summary>
    /// Saves a raster dataset only when the output name ends in ".jp2" or ".tif". The test is
    /// case-sensitive, and any other name returns null without saving.
    /// </summary>
    public static IRasterDataset SaveAs(string outputFileName, IRasterDataset inputRasterDataset, IWorkspace outputWorkspace)
    {
      IRasterDataset outputRasterDataset = null;

      IRasterStorageDef rasterStorageDef = null;
      IRasterStorageDef3 rasterStorageDef3 = null;

      ISaveAs2 saveAs = (ISaveAs2)inputRasterDataset;
      if (outputFileName.EndsWith(".jp2"))
      {
        rasterStorageDef = new RasterStorageDefClass();
        rasterStorageDef3 = rasterStorageDef as IRasterStorageDef3;
        // JPEG 2000 output uses quality 40, 128 x 128 tiles and PackBits compression in the
        // storage definition.
        rasterStorageDef3.CompressionQuality = 40;
        rasterStorageDef3.Tiled = true;
        rasterStorageDef3.TileHeight = 128;
        rasterStorageDef3.TileWidth = 128;
        rasterStorageDef.CompressionType = esriRasterCompressionType.esriRasterCompressionPackBits;

        outputRasterDataset = saveAs.SaveAsRasterDataset(outputFileName, outputWorkspace, "JP2", rasterStorageDef);
      }
      else if (outputFileName.EndsWith(".tif"))
      {
        rasterStorageDef = new RasterStorageDefClass();
        rasterStorageDef3 = rasterStorageDef as IRasterStorageDef3;
        // TIFF output uses quality 85, 256 x 256 tiles and LZW compression.
        rasterStorageDef3.CompressionQuality = 85;
        rasterStorageDef3.Tiled = true;
        rasterStorageDef3.TileHeight = 256;
        rasterStorageDef3.TileWidth = 256;
        rasterStorageDef.CompressionType = esriRasterCompressionType.esriRasterCompressionLZW;

        outputRasterDataset = saveAs.SaveAsRasterDataset(outputFileName, outputWorkspace, "TIFF", rasterStorageDef);
      }

      return outputRasterDataset;
    }

    /// <summary>
    /// Saves input as outputFormat under output's name and directory. It then deletes the input
    /// dataset if it allows deletion. Unlike ConvertNTFtoTIF, a delete failure is not caught.
    /// </summary>
    private static IDataset SaveImageAsType(FileInfo input, FileInfo output, string outputFormat)
    {
      Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
      IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

      IWorkspace inputWorkspace = workspaceFactory.OpenFromFile(input.DirectoryName, 0);
      IWorkspace outputWorkspace = workspaceFactory.OpenFromFile(output.DirectoryName, 0);

      IRasterWorkspace inputRasterWorkspace = (IRasterWorkspace)inputWorkspace;
      IRasterDataset intermediateDataset = inputRasterWorkspace.OpenRasterDataset(input.Name);

      ISaveAs saveAs = (ISaveAs)intermediateDataset;
      IDataset dataset = saveAs.SaveAs(output.Name, outputWorkspace, outputFormat);

      if (((IDataset)intermediateDataset).CanDelete() == true)
      {
        ((IDataset)intermediateDataset).Delete();
      }

      return dataset;
    }

    /// <summary>
    /// Saves the full raster of inputPath with LZ77 compression in saveAsType format and by default
    /// deletes the input. It returns null without writing if a dataset named like outputPath
    /// already exists in the input's directory.
    /// </summary>
    public static IRasterDataset SaveRasterAsType(string inputPath, string outputPath, string saveAsType = "TIFF", bool deleteInputImage = true)
    {
      using (ESRI.ArcGIS.ADF.ComReleaser comReleaser = new ESRI.ArcGIS.ADF.ComReleaser())
      {
        Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
        IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
        comReleaser.ManageLifetime(workspaceFactory);

        IRasterWorkspace rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(Path.GetDirectoryName(inputPath), 0);

        IEnumDatasetName enumDatasetName = ((IWorkspace)rasterWorkspace).get_DatasetNames(esriDatasetType.esriDTRasterDataset);
        enumDatasetName.Reset();

        IDatasetName datasetName = enumDatasetName.Next();
        while (datasetName != null)
        {
          // Only the file name of outputPath is compared, and only against the input's directory.
          if (datasetName.Name == Path.GetFileName(outputPath))
          {
            return null;
          }
          datasetName = enumDatasetName.Next();
        }

        IRasterDataset2 rasterDataset = (IRasterDataset2)rasterWorkspace.OpenRasterDataset(Path.GetFileName(inputPath));

        IRaster2 raster = rasterDataset.CreateFullRaster() as IRaster2;
        IRasterProps pRasterProps = (IRasterProps)raster;

        IRasterStorageDef rasterStorageDef = new RasterStorageDefClass();
        rasterStorageDef.CompressionType = esriRasterCompressionType.esriRasterCompressionLZ77;

        // The output is written into the input's raster workspace, and outputPath is passed as the
        // name.
        IRasterDataset outputDataset = ((ISaveAs2)raster).SaveAsRasterDataset(outputPath, (IWorkspace)rasterWorkspace, saveAsType, rasterStorageDef);

        if (deleteInputImage == true)
        {
          if (((IDataset)rasterDataset).CanDelete() == true)
          {
            ((IDataset)rasterDataset).Delete();
          }
        }

        return outputDataset;
      }
    }

    #endregion

    #region Utility

    /// <summary>
    /// Makes a geodatabase-friendly name. A leading digit gets the prefix "video_", spaces at
    /// either end are trimmed, and every character other than ASCII letters, digits, '.' and '_' is
    /// removed. An empty string makes the first-character test throw.
    /// </summary>
    public static string ValidateFileGeodatabaseName(string proposedName)
    {
      // The digit test runs before trimming, so a name starting with a space gets no prefix even
      // if a digit follows.
      if (Char.IsNumber(proposedName, 0) == true)
      {
        proposedName = "video_" + proposedName;
      }
      // Remove any white space.
      char[] trimCharacters = { ' ' };
      proposedName = proposedName.Trim(trimCharacters);

      // New string from validated characters.
      StringBuilder stringBuilder = new StringBuilder();
      foreach (char c in proposedName)
      {
        // For example, "2 roads-a" becomes "video_2 roads-a" and is filtered to "video_2roadsa".
        if (('0' <= c && c <= '9')
          || ('A' <= c && c <= 'Z')
          || ('a' <= c && c <= 'z')
          || (c == '.' || c == '_'))
        {
          stringBuilder.Append(c);
        }
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Checks if any of the Input IFields are invalid.
    /// </summary>
    /// <param name="fields">The <see cref="T:ESRI.ArcGIS.Geodatabase.IFields" /> to check for invalid fields.</param>
    /// <param name="workspace">The <see cref="T:ESRI.ArcGIS.Geodatabase.IWorkspace" /> which is used to retrieve the correct field checker for the <see cref="T:ESRI.ArcGIS.Geodatabase.IFields" />.</param>
    /// <returns>IFields</returns>
    /// <remarks>
    /// <para>This method can be used to remove any possible issues that might have occured with the IFields before creation of an ITable, especially the IFieldChecker.</para>
    /// </remarks>
    /// <exception cref="System.ArgumentException">One or more fields were invalid.</exception>
    public static IFields ValidateFieldsOrException(IFields fields, IWorkspace workspace)
    {
      IEnumFieldError fieldErrors;
      IFields validatedFields;
      if (!fields.ValidateFields(workspace, out fieldErrors, out validatedFields))
      {
        var errorStringBuilder = new StringBuilder(100);
        foreach (IFieldError fieldError in fieldErrors.GetEnumerator())
        {
          // The index refers to the caller's original fields, so the message names the field as
          // the caller defined it.
          int index = fieldError.FieldIndex;
          string fieldName = fields.get_Field(fieldError.FieldIndex).Name;
          // Error types not listed here add no text, but they still cause the exception below.
          switch (fieldError.FieldError)
          {
            case esriFieldNameErrorType.esriDuplicatedFieldName:
              errorStringBuilder.AppendFormat("The field {0}({1}) is a duplicate of another field.\n", fieldName, index);
              break;
            case esriFieldNameErrorType.esriInvalidCharacter:
              errorStringBuilder.AppendFormat("The field name {0}({1}) contains an invalid character.\n", fieldName, index);
              break;
            case esriFieldNameErrorType.esriInvalidFieldNameLength:
              errorStringBuilder.AppendFormat("The field name {0}({1}) is too long.\n", fieldName, index);
              break;
            case esriFieldNameErrorType.esriNoFieldError:
              errorStringBuilder.AppendFormat("The field {0}({1}) is not a field.\n", fieldName, index);
              break;
            case esriFieldNameErrorType.esriSQLReservedWord:
              errorStringBuilder.AppendFormat("The field {0}({1}) contains/uses a reserved word.\n", fieldName, index);
              break;
          }
        }
        // All messages are collected first, so one exception reports every invalid field.
        throw new ArgumentException("One or more fields were invalid: \n" + errorStringBuilder);
      }
      return validatedFields;
    }

    #endregion

    #region Debug

    /// <summary>
    /// The Conditional attribute drops calls to this method unless DEBUG is defined. It queries
    /// environments by letter and reads each value as a string, ignoring errors from individual
    /// reads.
    /// </summary>
    [Conditional("DEBUG")]
    public static void WriteGPEnvironmentValuesToFile(IGeoProcessor2 geoprocessor, string outputPath = @"C:\temp\output.txt")
    {
      // iterate through entire alphabet
      IGpEnumList gpEnumList;
      // Each pass lists the environments whose names start with the lowercase letter, covering 'a'
      // to 'z'.
      for (char i = 'A'; i <= 'Z'; i++)
      {
        // get a list of all environment variables
        string s = i.ToString();
        gpEnumList = geoprocessor.ListEnvironments(s.ToLower() + "*");
        gpEnumList.Reset();
        string envVar;
        // The inner loop ends when the enumerator returns an empty string.
        while ((envVar = gpEnumList.Next()) != "")
        {
          if (envVar.Length > 0)
          {
            string envString = string.Empty;
            // A failed read of one environment is caught so the remaining environments are still
            // read.
            try
            {
              object envValue = geoprocessor.GetEnvironmentValue(envVar);
              if (envValue != null)
                envString = envValue.ToString();
            }
            catch (Exception ex)
            {
              string msg = ex.Message;
            }
          }
        }
      }
    }

    #endregion
  }
}
