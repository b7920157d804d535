/*
 * Gathers static helpers for an ArcMap add-in that add and find raster layers, build symbols,
 * renderers, fields and geometries, render symbols and map views to images, resolve geodatabase
 * and connection-file paths, and georeference image files. The only shared state is the class
 * logger. Many methods create their COM factories by ProgID on each call, and those that touch the
 * map read the running document through the static ArcMap accessor, so ArcMap must be running with
 * a document open. Georeferencing runs through ProjectImage, which builds two corner polygons with
 * CreatePolygon, may copy the image with CopyRaster, warps and registers the raster, and can then
 * add it with AddRasterLayerFromFile. Path helpers chain the same way:
 * CreateUniqueFeatureClassName shortens a name for its database, then
 * CreateFeatureClassNameFromPath checks the path with IsConnectionStringValid before building a
 * name object. Many failures are logged and turned into null or false instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Editor;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Functions;
using log4net;
using ESRI.ArcGIS.Video.Common.Logging;
using SaveAsType = ESRI.ArcGIS.Video.CommonGeoprocessing.Enums.SaveAsType;
using ArcObjectsActivator = ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects.ArcObjectsActivator;
using SpatialReferenceExtensions = ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions.SpatialReferenceExtensions;
using static ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions.GeodatabaseExtensions;

namespace ESRI.ArcGIS.Video.Common.ArcObjects
{
  public static class GeneralArcObjectsFunctions
  {
    /// <summary>
    /// Shared logger for the whole class; the catch blocks write the exception message together
    /// with the exception here before returning their fallback value.
    /// </summary>
    private static readonly ILog log = ApplicationLog.GetLog(typeof(GeneralArcObjectsFunctions));

    /// <summary>
    /// Adds the given raster layer to the focus map of the running ArcMap document through
    /// IBasicMap, then redraws the active view and the table of contents. When there is no active
    /// view the layer is still added, but nothing is refreshed.
    /// </summary>
    public static void AddRasterLayer(IRasterLayer rasterLayer)
    {
      IDocument doc = ArcMap.Application.Document;
      IMxDocument mxDoc = (IMxDocument)doc;
      IMap map = mxDoc.FocusMap;
      IBasicMap basicMap = (IBasicMap)map;
      basicMap.AddLayer((ILayer)rasterLayer);

      IActiveView activeView = mxDoc.ActiveView;
      if (activeView != null)
      {
        activeView.Refresh();
        mxDoc.UpdateContents();
      }
    }

    /// <summary>
    /// Opens a raster file from disk and adds it to the focus map as a layer. The file's folder is
    /// opened as a raster workspace and the file name is used as the dataset name, so C:\img\a.tif
    /// opens workspace C:\img and dataset a.tif. Nothing is added when the file does not exist, and
    /// unlike AddRasterLayer no refresh follows.
    /// </summary>
    public static void AddRasterLayerFromFile(FileInfo fileInfo)
    {
      if (File.Exists(fileInfo.FullName))
      {
        using (ComReleaser comReleaser = new ComReleaser())
        {
          //Open raster dataset.
          Type rasterWorkspaceType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
          IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(rasterWorkspaceType);
          comReleaser.ManageLifetime(workspaceFactory);
          IRasterWorkspace rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(fileInfo.DirectoryName, 0);
          IRasterDataset rasterDataset = rasterWorkspace.OpenRasterDataset(fileInfo.Name);
          if (rasterDataset is IGeoDataset)
          {
            IGeoDataset geoDataset = (IGeoDataset)rasterDataset;
            // A raster whose spatial reference is an unknown coordinate system ends the call here,
            // so the caller gets neither a layer nor an error.
            if (geoDataset.SpatialReference is IUnknownCoordinateSystem)
            {
              return;
            }

            IRasterLayer rasterLayer = new RasterLayerClass();
            // The layer is handed to the ComReleaser, so its runtime wrapper is released when the
            // using block ends, after map.AddLayer has already given it to the map.
            comReleaser.ManageLifetime(rasterLayer);
            rasterLayer.CreateFromDataset(rasterDataset);

            IDocument doc = ArcMap.Application.Document;
            IMxDocument mxDoc = (IMxDocument)doc;
            IMap map = mxDoc.FocusMap;
            map.AddLayer((ILayer)rasterLayer);
          }
        }
      }
    }


    /// <summary>
    /// Returns the bounding envelope of the given points, or null for a null or empty sequence. For
    /// points (1,2), (4,0) and (3,5) the envelope spans X 1 to 4 and Y 0 to 5. No spatial reference
    /// is assigned here, so callers set one before projecting the result.
    /// </summary>
    public static IEnvelope CalculateVisibleExtent(IEnumerable<WKSPoint> points)
    {
      // Count() walks the sequence, so a lazy sequence is enumerated here, again in the next check
      // and once more by ToArray.
      if (points == null || points.Count() == 0)
      {
        return null;
      }

      IEnvelope frameOutlineExtent = null;

      if (points.Count() > 0)
      {
        frameOutlineExtent = new EnvelopeClass();
        WKSPoint[] wksPoints = points.Cast<WKSPoint>().ToArray();
        ((IEnvelopeGEN)frameOutlineExtent).DefineFromWKSPoints(ref wksPoints);
      }

      return frameOutlineExtent;
    }

    /// <summary>
    /// Moves the active view so it is centred on the middle of the envelope while the view keeps
    /// its current width and height. With XMin 10, Width 4, YMin 20 and Height 6 the centre is (12,
    /// 23). Nothing is projected, so the envelope is taken to be in the view's coordinates already.
    /// </summary>
    public static void CenterActiveViewOnEnvelopeCenter(IEnvelope envelope, IActiveView activeView)
    {
      ESRI.ArcGIS.Geometry.Point centroid = new ESRI.ArcGIS.Geometry.PointClass
      {
        SpatialReference = envelope.SpatialReference,
        X = envelope.XMin + (envelope.Width / 2),
        Y = envelope.YMin + (envelope.Height / 2)
      };
      // The extent is read, recentred and then written back; the view only moves on the assignment
      // to Extent.
      IEnvelope extent = activeView.Extent;
      extent.CenterAt(centroid);
      activeView.Extent = extent;
    }

    /// <summary>
    /// Converts an ArcObjects color (RGBcolorClass...) and layerTransparency (value from 0 - 100) to its equivalent Windows Medial Color
    /// </summary>
    /// <param name="color"></param>
    /// <param name="layerTransparency"></param>
    /// <returns></returns>
    public static void ConvertIColorToWindowsMediaColor(IColor color, int layerTransparency, out System.Windows.Media.Color outputColor)
    {
      // Alpha starts opaque and is then replaced. A null colour with zero transparency becomes
      // fully transparent; otherwise the 0 to 100 layer transparency is mapped onto 255 to 0, so 0
      // gives 255, 50 gives 127 and 100 gives 0.
      int alpha = 255;

      if (color.NullColor && color.Transparency == 0)
      {
        alpha = 0;
      }
      else
      {
        // oldMax 0 and oldMin 100 reverse the range: for 50 the mapping computes ((50 - 100) *
        // 255) / (0 - 100) = 12750 / 100, which integer division truncates to 127.
        alpha = ConvertNumberToNewRange(0, 100, layerTransparency, 255, 0);
      }

      // The packed ArcObjects RGB value is loaded into an RgbColorClass so it can be read back as
      // separate red, green and blue bytes for the .NET colour constructors.
      IRgbColor rgbColor = new RgbColorClass { RGB = color.RGB };
      using (ComReleaser comReleaser = new ComReleaser())
      {
        System.Drawing.Color drawingColor = default(System.Drawing.Color);
        comReleaser.ManageLifetime(drawingColor);

        // The System.Drawing colour is only an intermediate; its four components are copied one to
        // one into the WPF colour returned through outputColor.
        drawingColor = System.Drawing.Color.FromArgb(alpha, rgbColor.Red, rgbColor.Green, rgbColor.Blue);
        outputColor = System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
      }
    }

    /// <summary>
    /// Creates a new file geodatabase named gdbName inside directory and opens it. Any exception
    /// from creating or opening it is logged and null is returned, so callers must check for null.
    /// </summary>
    public static IWorkspace CreateFileGdbWorkspace(string directory, string gdbName)
    {
      try
      {
        Type factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
        IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
        // The null connection properties and the zero window handle mean that no extra properties
        // and no parent window are passed.
        IWorkspaceName workspaceName = workspaceFactory.Create(directory, gdbName, null, 0);
        IName name = (IName)workspaceName;
        IWorkspace workspace = (IWorkspace)name.Open();

        return workspace;
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
        return null;
      }
    }

    /// <summary>
    /// Creates a Windows Medial Color from an ArcObjects color (RGBcolorClass...) and layerTransparency (value from 0 - 100)
    /// </summary>
    /// <param name="color"></param>
    /// <param name="layerTransparency"></param>
    /// <returns></returns>
    public static System.Windows.Media.Color ConvertIColorToWindowsMediaColor(IColor color, int layerTransparency)
    {
      // Computes the same alpha as the overload with the out parameter: fully transparent for a
      // null colour with zero transparency, and otherwise layerTransparency 0 to 100 mapped to
      // alpha 255 to 0.
      int alpha = 255;

      if (color.NullColor && color.Transparency == 0)
      {
        alpha = 0;
      }
      else
      {
        alpha = ConvertNumberToNewRange(0, 100, layerTransparency, 255, 0);
      }

      IRgbColor rgbColor = new RgbColorClass { RGB = color.RGB };

      // The colour goes through System.Drawing.Color before its four bytes are copied into the WPF
      // colour that is returned.
      System.Drawing.Color drawingColor = System.Drawing.Color.FromArgb(alpha, rgbColor.Red, rgbColor.Green, rgbColor.Blue);
      return System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
    }

    /// <summary>
    /// Maps oldValue linearly from the old range onto the new one with integer arithmetic. The
    /// product is divided before newMin is added, so results truncate toward zero: (100, 0, 25,
    /// 255, 0) gives 6375 / 100 = 63. Values outside the old range are not clamped, equal oldMax
    /// and oldMin throw DivideByZeroException, and the intermediate product is an int that very
    /// large ranges can overflow.
    /// </summary>
    public static int ConvertNumberToNewRange(int oldMax, int oldMin, int oldValue, int newMax, int newMin)
    {
      int OldRange = (oldMax - oldMin);
      int NewRange = (newMax - newMin);
      int NewValue = (((oldValue - oldMin) * NewRange) / OldRange) + newMin;

      return NewValue;
    }

    /// <summary>
    /// The same linear mapping in double arithmetic. Nothing is truncated, and equal oldMax and
    /// oldMin give infinity or NaN instead of an exception. Example: (0, 100, 25, 1, 0) gives ((25
    /// - 100) * 1) / (0 - 100) = 0.75.
    /// </summary>
    public static double ConvertNumberToNewRange(double oldMax, double oldMin, double oldValue, double newMax, double newMin)
    {
      double OldRange = (oldMax - oldMin);
      double NewRange = (newMax - newMin);
      double NewValue = (((oldValue - oldMin) * NewRange) / OldRange) + newMin;

      return NewValue;
    }

    /// <summary>
    /// Extension method that copies X, Y and Z of a point into a WKSPointZ. A null or empty point
    /// yields (0, 0, 0), so the nullable result always has a value.
    /// </summary>
    public static WKSPointZ? ConvertIPointToWKSPointZ(this IPoint point)
    {
      WKSPointZ wksPointZ = new WKSPointZ();
      if (point != null && !point.IsEmpty)
      {
        wksPointZ.X = point.X;
        wksPointZ.Y = point.Y;
        wksPointZ.Z = point.Z;
      }
      return wksPointZ;
    }

    /// <summary>
    /// Builds a two-part marker: a plain 7-point arrow in primaryColor, surrounded by a halo mask
    /// of size 1.5 that is filled solid white and has no outline.
    /// </summary>
    public static IMultiLayerMarkerSymbol CreateArrowMarkerSymbol(System.Windows.Media.Color primaryColor)
    {
      //Create an arrow
      IArrowMarkerSymbol arrowMarkerSymbol = new ArrowMarkerSymbolClass
      {
        Size = 7.0,
        Color = primaryColor.AsIRgbColor(),
        Length = 7.0,
        Style = esriArrowMarkerStyle.esriAMSPlain,
        Width = 5.0,
        XOffset = 0.0,
        YOffset = 0.0,
        Angle = 0.0
      };

      //Create a mask - so that the inside of the arrow is white.
      IRgbColor rgbColor = new RgbColorClass
      {
        Red = 255,
        Green = 255,
        Blue = 255
      };
      ISimpleFillSymbol simpleFillSymbol = new SimpleFillSymbolClass
      {
        Color = rgbColor,
        Style = esriSimpleFillStyle.esriSFSSolid,
        Outline = null
      };

      IMultiLayerMarkerSymbol multiLayerMarkerSymbol = new MultiLayerMarkerSymbolClass();
      multiLayerMarkerSymbol.AddLayer(arrowMarkerSymbol);
      // The mask is set through the IMask interface of the multilayer symbol, not on the arrow
      // layer it contains.
      IMask mask = (IMask)multiLayerMarkerSymbol;
      mask.MaskStyle = esriMaskStyle.esriMSHalo;
      mask.MaskSize = 1.5;
      mask.MaskSymbol = simpleFillSymbol;

      return multiLayerMarkerSymbol;
    }

    /// <summary>
    /// Renders the symbol into a width by height image through ImageFromSymbol and converts that
    /// image to a WPF BitmapImage. When no image comes back, the icon at the pack URI is loaded
    /// instead.
    /// </summary>
    public static BitmapImage CreateBitmapImageFromSymbol(ISymbol symbol, int width, int height)
    {
      System.Drawing.Image image = ImageFromSymbol(symbol, width, height);

      BitmapImage bitmapImage = null;

      if (image == null)
      {
        bitmapImage = GeneralFunctions.GetImageNotFoundIcon("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/Image32.png");
      }
      else
      {
        bitmapImage = GeneralFunctions.ConvertImageToBitmap(image, height, width);
      }

      return bitmapImage;
    }

    /// <summary>
    /// Returns a 4 by 4 bitmap cleared to white. ImageFromSymbol uses it as the fallback when
    /// drawing fails. Any exception here is logged and rethrown.
    /// </summary>
    private static System.Drawing.Bitmap CreateEmptyBitmap(int width, int height, System.Drawing.Color color)
    {
      try
      {
        System.Drawing.Bitmap emptyBitmap = new System.Drawing.Bitmap(4, 4);
        System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(emptyBitmap);
        // The using block disposes the Graphics object, while the bitmap itself is returned and
        // then belongs to the caller.
        using (graphics)
        {
          graphics.Clear(System.Drawing.Color.White);
        }
        return emptyBitmap;
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
        throw;
      }
    }

    /// <summary>
    /// Exports the active view at 300 dpi to an image file of the chosen type and returns true once
    /// the export has finished. It returns false for a null view, for an export type not listed
    /// below, or for a visible extent supplied without a spatial reference.
    /// </summary>
    public static bool CreateHiResolutionImageFromActiveView(IActiveView activeView, IEnvelope visibleExtent, double expandRatio, ISpatialReference wgs84SpatialReference, ImageExportType imageExportType, string outputPath)
    {
      if (activeView == null)
      {
        return false;
      }

      IExport export;
      if (imageExportType == ImageExportType.bmp)
      {
        export = new ExportBMPClass();
      }
      else if (imageExportType == ImageExportType.gif)
      {
        export = new ExportGIFClass();
      }
      else if (imageExportType == ImageExportType.jpg)
      {
        export = new ExportJPEGClass();
      }
      else if (imageExportType == ImageExportType.png)
      {
        export = new ExportPNGClass();
      }
      else if (imageExportType == ImageExportType.tiff)
      {
        export = new ExportTIFFClass();
      }
      else
      {
        return false;
      }

      export.ExportFileName = outputPath;

      // Both resolutions are ints, so the scale factor 300 / 96 is integer division and equals 3
      // rather than 3.125.
      int screenResolution = 96;
      int outputResolution = 300;
      export.Resolution = outputResolution;

      tagRECT exportRect;
      exportRect.left = 0;
      exportRect.top = 0;
      // With that factor, an export frame of 800 by 600 pixels becomes an image of 2400 by 1800
      // pixels.
      exportRect.right = activeView.ExportFrame.right * (outputResolution / screenResolution);
      exportRect.bottom = activeView.ExportFrame.bottom * (outputResolution / screenResolution);

      IEnvelope pixelBoundsEnvelope = new EnvelopeClass();
      // PixelBounds is set from the same scaled rectangle that Output later draws into.
      pixelBoundsEnvelope.PutCoords(exportRect.left, exportRect.top, exportRect.right, exportRect.bottom);
      export.PixelBounds = pixelBoundsEnvelope;

      // StartExporting returns the device context handle that Output draws into; FinishExporting
      // and Cleanup below close and release the exporter.
      int hDC = export.StartExporting();

      if (visibleExtent != null)
      {
        if (wgs84SpatialReference == null)
        {
          return false;
        }

        // The spatial reference is assigned, not projected, so the extent's coordinates are taken
        // to be WGS84 already. The caller's envelope is changed in place here and by the
        // projection and expansion that follow.
        visibleExtent.SpatialReference = wgs84SpatialReference;

        ISpatialReference focusMapSpatialReference = ArcMap.Document.FocusMap.SpatialReference;
        if (focusMapSpatialReference != null && !focusMapSpatialReference.Equals(visibleExtent.SpatialReference))
        {
          // The extent is projected only when the focus map has a spatial reference and it differs
          // from WGS84, so Output receives the extent in map coordinates.
          visibleExtent.Project(focusMapSpatialReference);
        }

        // asRatio is true, so the factors scale the width and height about the centre: a 10 by 10
        // extent with expandRatio 1.2 becomes 12 by 12.
        visibleExtent.Expand(expandRatio, expandRatio, true);
      }

      // Output draws the view into hDC at the exporter's resolution. visibleExtent chooses the map
      // area drawn, and it is passed as null when the caller gave none.
      activeView.Output(hDC, (short)export.Resolution, ref exportRect, visibleExtent, null);

      export.FinishExporting();
      export.Cleanup();

      return true;
    }

    /// <summary>
    /// Returns the first layer that LayerFactoryHelper builds from the name. It returns null when
    /// the name opens to null, when no layer is produced, or when anything throws; every exception
    /// is logged.
    /// </summary>
    public static ILayer CreateILayerFromIName(IName name)
    {
      try
      {
        ILayerFactoryHelper layerFactoryHelper = new LayerFactoryHelperClass();

        // The name is opened once up front, and a null result ends the call before any layer is
        // built.
        if (name.Open() == null)
        {
          return null;
        }

        IEnumLayer enumLayer = layerFactoryHelper.CreateLayersFromName(name);
        enumLayer.Reset();

        // Only the first layer of the enumeration is returned; any further layers the factory
        // built are ignored.
        ILayer layer = enumLayer.Next();
        if (layer != null)
        {
          return layer;
        }

        return null;
      }
      catch (COMException ex)
      {
        // This is the table-not-found code named in the log text. It is logged with that
        // explanation, other COM errors with their plain message, and both paths return null.
        if (ex.ErrorCode == -2147220655)
        {
          log.Error("The table wasn't found. " + ex.Message + ", ErrorCode: " + ex.ErrorCode + ", FDO_E_TABLE_NOT_FOUND", ex);
        }
        else
        {
          log.Error(ex.Message, ex);
        }
        return null;
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
        return null;
      }
    }

    /// <summary>
    /// Builds a standalone OID field with the given name; no other field property is set. Name_2
    /// and Type_2 are the write-side setters of IFieldEdit2.
    /// </summary>
    public static IField CreateOIDField(string oidFieldName)
    {
      IField field = new FieldClass();
      IFieldEdit2 fieldEdit = (IFieldEdit2)field;
      fieldEdit.Name_2 = oidFieldName;
      fieldEdit.Type_2 = esriFieldType.esriFieldTypeOID;

      return field;
    }

    /// <summary>
    /// Builds a geometry field of the given geometry type whose geometry definition uses WGS84,
    /// whatever data the field will later hold.
    /// </summary>
    public static IField CreateShapeField(string shapeFieldName, esriGeometryType geometryType)
    {
      IGeometryDefEdit geometryDefEdit = new GeometryDefClass();
      geometryDefEdit.GeometryType_2 = geometryType;
      ISpatialReference spatialReference = SpatialReferenceExtensions.CreateSpatialReferenceWgs1984();
      geometryDefEdit.SpatialReference_2 = spatialReference;

      IField field = new FieldClass();
      IFieldEdit2 fieldEdit = (IFieldEdit2)field;
      fieldEdit.Name_2 = shapeFieldName;
      fieldEdit.Type_2 = esriFieldType.esriFieldTypeGeometry;
      fieldEdit.GeometryDef_2 = (IGeometryDef)geometryDefEdit;

      return field;
    }

    /// <summary>
    /// Builds a polygon from the points in list order, optionally closing the ring and simplifying
    /// it. ProjectImage uses it for both its pixel-space polygon and its reference corner polygon.
    /// Four points with isClose true give five points, because the first point is repeated at the
    /// end.
    /// </summary>
    public static IPolygon CreatePolygon(List<IPoint> points, bool isClose, bool isSimplify)
    {
      IGeometryBridge2 geometryBridge = new GeometryEnvironmentClass();
      IPointCollection4 pointCollection = new PolygonClass();

      IPoint[] pointArray = points.ToArray();
      geometryBridge.SetPoints(pointCollection, ref pointArray);

      // IPolygon4 provides SimplifyPreserveFromTo. The cast is applied to a PolygonClass instance,
      // so it does not yield null here.
      IPolygon4 polygon = pointCollection as IPolygon4;

      if (isClose && !polygon.IsClosed)
      {
        polygon.Close();
      }

      if (isSimplify)
      {
        ITopologicalOperator2 topologicalOperator = (ITopologicalOperator2)polygon;
        // IsKnownSimple is cleared first so the simplify call re-examines the geometry instead of
        // treating it as already simple. Simplifying can change the ring's vertex order or
        // orientation.
        topologicalOperator.IsKnownSimple = false;
        polygon.SimplifyPreserveFromTo();
      }

      return polygon;
    }

    /// <summary>
    /// Turns a geodatabase path into an IFeatureClassName through the geoprocessing utilities,
    /// after IsConnectionStringValid has checked the path and possibly rewritten it. An invalid
    /// path, or a valid .sde path whose rewrite produced no string, returns null.
    /// </summary>
    public static IFeatureClassName CreateFeatureClassNameFromPath(string path)
    {
      string outputConnectionString = null;

      if (IsConnectionStringValid(path, out outputConnectionString))
      {
        if (string.IsNullOrEmpty(outputConnectionString))
        {
          return null;
        }

        IGPUtilities3 gpUtilities = ArcObjectsActivator.New<IGPUtilities3, GPUtilitiesClass>();
        IFeatureClassName featureClassName = (IFeatureClassName)gpUtilities.CreateFeatureClassName(outputConnectionString);
        return featureClassName;
      }

      return null;
    }

    /// <summary>
    /// Prepares proposedName for the target workspace and returns a feature class name for it
    /// inside that workspace. It returns null when the workspace name is null or when the path or
    /// the resulting name is empty.
    /// </summary>
    public static IFeatureClassName CreateUniqueFeatureClassName(string proposedName, string nameExtension, IWorkspaceName workspaceName)
    {
      if (workspaceName == null)
      {
        return null;
      }

      IWorkspace workspace = null;
      IFileNames fileNames = new FileNamesClass();
      // The FileNames list holds only the workspace path, which ContainsWorkspace inspects below.
      fileNames.Add(workspaceName.PathName);

      int maximumNameLength = 0;

      proposedName = GeneralFunctions.ValidateFileGeodatabaseName(proposedName);
      // After ValidateFileGeodatabaseName, any remaining spaces and dots become underscores, so "a
      // b.c" becomes "a_b_c" at this step.
      proposedName = proposedName.Replace(" ", "_").Replace(".", "_");

      switch (workspaceName.Type)
      {
        case esriWorkspaceType.esriLocalDatabaseWorkspace:
          Type fileGdbFactoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
          IWorkspaceFactory fileGdbFactory = (IWorkspaceFactory)Activator.CreateInstance(fileGdbFactoryType);

          // A local database name is trimmed to 160 characters only when the path is recognised as
          // a file geodatabase; other local workspaces keep the untrimmed name.
          if (fileGdbFactory.ContainsWorkspace(workspaceName.PathName, fileNames))
          {
            maximumNameLength = 160;
            proposedName = GeneralFunctions.TrimString(proposedName, nameExtension, maximumNameLength);
          }
          break;
        case esriWorkspaceType.esriRemoteDatabaseWorkspace:
          Type sdeFactoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.SdeWorkspaceFactory");
          IWorkspaceFactory sdeFactory = (IWorkspaceFactory)Activator.CreateInstance(sdeFactoryType);
          // A remote workspace is opened from its connection file so its database type can set the
          // length limit: 30 for Oracle, 128 for SQL Server, and 160 for every other type,
          // including unknown.
          workspace = sdeFactory.OpenFromFile(workspaceName.PathName, 0);

          if (workspace != null)
          {
            switch (GetEsriConnectionDBMS(workspace))
            {
              case esriConnectionDBMS.esriDBMS_Oracle:
                maximumNameLength = 30;
                break;
              case esriConnectionDBMS.esriDBMS_SQLServer:
                maximumNameLength = 128;
                break;
              case esriConnectionDBMS.esriDBMS_DB2:
                maximumNameLength = 160;
                break;
              case esriConnectionDBMS.esriDBMS_Informix:
                maximumNameLength = 160;
                break;
              case esriConnectionDBMS.esriDBMS_Teradata:
                maximumNameLength = 160;
                break;
              case esriConnectionDBMS.esriDBMS_PostgreSQL:
                maximumNameLength = 160;
                break;
              case esriConnectionDBMS.esriDBMS_Unknown:
                maximumNameLength = 160;
                break;
              default:
                maximumNameLength = 160;
                break;
            }

            proposedName = GeneralFunctions.TrimString(proposedName, nameExtension, maximumNameLength);
          }
          break;
      }

      // Other workspace types skip the switch without trimming. The combined path, such as
      // C:\data\out.gdb\a_b_c, is then checked and converted by CreateFeatureClassNameFromPath.
      if (workspaceName != null && !string.IsNullOrEmpty(workspaceName.PathName) && !string.IsNullOrEmpty(proposedName))
      {
        return CreateFeatureClassNameFromPath(Path.Combine(workspaceName.PathName, proposedName));
      }

      return null;
    }

    /// <summary>
    /// Wraps a simple marker symbol with the given size, style, colour and outline settings in a
    /// simple renderer whose Description holds the given text.
    /// </summary>
    public static IFeatureRenderer DefineSimplePointRenderer(double size, IColor color, esriSimpleMarkerStyle simpleMarkerStyle, bool outline, double outlineSize, RgbColorClass outlineColor, string description)
    {
      ISimpleMarkerSymbol simpleMarkerSymbol = new SimpleMarkerSymbolClass
      {
        Size = size,
        Style = simpleMarkerStyle,
        Color = color,
        Outline = outline,
        OutlineColor = outlineColor,
        OutlineSize = outlineSize
      };

      ISimpleRenderer simpleRenderer = new SimpleRendererClass();
      simpleRenderer.Symbol = (ISymbol)simpleMarkerSymbol;
      simpleRenderer.Description = description;

      return simpleRenderer as IFeatureRenderer;
    }

    /// <summary>
    /// Wraps a simple line symbol with the given width, style and colour in a simple renderer whose
    /// Description holds the given text.
    /// </summary>
    public static IFeatureRenderer DefineSimpleLineRenderer(double width, IColor color, esriSimpleLineStyle simpleLineStyle, string description)
    {
      ISimpleLineSymbol simpleLineSymbol = new SimpleLineSymbolClass
      {
        Width = width,
        Style = simpleLineStyle,
        Color = color
      };

      ISimpleRenderer simpleRenderer = new SimpleRendererClass();
      simpleRenderer.Symbol = (ISymbol)simpleLineSymbol;
      simpleRenderer.Description = description;

      return simpleRenderer as IFeatureRenderer;
    }

    /// <summary>
    /// Wraps a simple fill symbol in a simple renderer whose Description holds the given text. The
    /// fill's outline is a simple line symbol built from outlineWidth, outlineStyle and
    /// outlineColor.
    /// </summary>
    public static IFeatureRenderer DefineSimplePolygonRenderer(IColor fillColor, esriSimpleFillStyle polygonFillStyle, bool outline, double outlineWidth, esriSimpleLineStyle outlineStyle, RgbColorClass outlineColor, string description)
    {
      ISimpleFillSymbol simpleFillSymbol = new SimpleFillSymbolClass
      {
        Style = polygonFillStyle,
        Outline = new SimpleLineSymbolClass
        {
          Width = outlineWidth,
          Style = outlineStyle,
          Color = outlineColor
        },
        Color = fillColor
      };

      ISimpleRenderer simpleRenderer = new SimpleRendererClass();
      simpleRenderer.Symbol = (ISymbol)simpleFillSymbol;
      simpleRenderer.Description = description;

      return simpleRenderer as IFeatureRenderer;
    }

    /// <summary>
    /// Tests whether the point lies inside the polygon formed by the given corners, using X and Y
    /// only. The ring is closed if needed and tagged WGS84. A point in an unknown coordinate system
    /// returns false; any other point is projected to WGS84 in place, so the caller's point changes
    /// before the test.
    /// </summary>
    public static bool DoesPolygonGeometryContainPointGeometry(IPoint point, WKSPointZ[] wksPointZCollection)
    {
      IGeometryBridge2 geometryBridge = new GeometryEnvironmentClass();
      IPointCollection4 pointCollection = new PolygonClass();

      // Z values are dropped because the polygon is built from 2D WKSPoint values.
      WKSPoint[] wksPoints = new WKSPoint[wksPointZCollection.Length];
      for (int i = 0; i < wksPointZCollection.Length; i++)
      {
        wksPoints[i].X = wksPointZCollection[i].X;
        wksPoints[i].Y = wksPointZCollection[i].Y;
      }

      geometryBridge.SetWKSPoints(pointCollection, ref wksPoints);

      IPolygon polygon = pointCollection as IPolygon;
      if (!polygon.IsClosed)
      {
        polygon.Close();
      }
      polygon.SpatialReference = SpatialReferenceExtensions.CreateSpatialReferenceWgs1984();

      IRelationalOperator relationalOperator = (IRelationalOperator)polygon;

      if (point.SpatialReference is IUnknownCoordinateSystem)
      {
        return false;
      }

      point.Project(SpatialReferenceExtensions.CreateSpatialReferenceWgs1984());

      if (relationalOperator.Contains(point))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns the folder that holds the catalog's default database. It falls back to the system
    /// temp path when the lookup fails for any reason, including the null returned when the
    /// document's parent lacks the catalog interface.
    /// </summary>
    public static string GetDefaultArcGISHomeDirectory()
    {
      string defaultDirectory = null;

      try
      {
        IGxCatalogDefaultDatabase gxCatalogDefaultDatabase = GetGxCatalogDefaultDatabase();
        defaultDirectory = Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);
      }
      catch (Exception)
      {
        defaultDirectory = System.IO.Path.GetTempPath();
      }

      return defaultDirectory;
    }

    /// <summary>
    /// Returns the midpoint of the envelope in the envelope's spatial reference; XMin 2, XMax 6,
    /// YMin 0 and YMax 4 give (4, 2).
    /// </summary>
    public static IPoint GetEnvelopeCenter(IEnvelope envelope)
    {
      IPoint centerPoint = new ESRI.ArcGIS.Geometry.PointClass();
      centerPoint.SpatialReference = envelope.SpatialReference;
      centerPoint.X = (envelope.XMin + envelope.XMax) / 2;
      centerPoint.Y = (envelope.YMin + envelope.YMax) / 2;

      return centerPoint;
    }

    /// <summary>
    /// Reports the DBMS behind a workspace; a workspace that does not implement
    /// IDatabaseConnectionInfo2 reports unknown.
    /// </summary>
    public static esriConnectionDBMS GetEsriConnectionDBMS(IWorkspace workspace)
    {
      IDatabaseConnectionInfo2 databaseConnectionInfo = workspace as IDatabaseConnectionInfo2;
      if (databaseConnectionInfo != null)
      {
        return databaseConnectionInfo.ConnectionDBMS;
      }

      return esriConnectionDBMS.esriDBMS_Unknown;
    }

    /// <summary>
    /// Opens an existing file geodatabase at path; errors from OpenFromFile reach the caller.
    /// </summary>
    public static IWorkspace GetFileGdbWorkspaceFromPath(string path)
    {
      Type factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
      IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
      return workspaceFactory.OpenFromFile(path, 0);
    }

    /// <summary>
    /// Maps the shape type of the current edit template's feature class to a DigitizingType: Point,
    /// Polyline or Polygon. It returns None when there are no templates, no current template, a
    /// layer that is not a feature layer, or any other shape type such as multipoint.
    /// </summary>
    public static DigitizingType GetGeometryTypeFromCurrentFeatureTemplate(IEditor3 editor3)
    {
      if (editor3.TemplateCount == 0 || editor3.CurrentTemplate == null)
      {
        return DigitizingType.None;
      }

      IEditTemplate editTemplate = editor3.CurrentTemplate;
      if (editTemplate.Layer == null || !(editTemplate.Layer is IFeatureLayer))
      {
        return DigitizingType.None;
      }

      IFeatureLayer featureLayer = editTemplate.Layer as IFeatureLayer;
      IFeatureClass featureClass = featureLayer.FeatureClass;

      switch (featureClass.ShapeType)
      {
        case esriGeometryType.esriGeometryPoint:
          return DigitizingType.Point;
        case esriGeometryType.esriGeometryPolyline:
          return DigitizingType.Polyline;
        case esriGeometryType.esriGeometryPolygon:
          return DigitizingType.Polygon;
        default:
          return DigitizingType.None;
      }
    }

    /// <summary>
    /// Creates a catalog dialog with the given title and selection options and adds each filter in
    /// list order, none of them marked as the default. A null filter list throws from Any, and an
    /// empty list leaves the dialog's filters untouched.
    /// </summary>
    public static IGxDialog GetGxDialog(string title, bool allowMultiSelect, bool rememberLocation, IEnumerable<IGxObjectFilter> gxObjectFilterCollectionList)
    {
      IGxDialog gxDialog = new GxDialogClass();
      IGxObjectFilterCollection gxObjectFilterCollection = null;

      if (gxObjectFilterCollectionList.Any())
      {
        gxObjectFilterCollection = (IGxObjectFilterCollection)gxDialog;
        foreach (IGxObjectFilter gxObjectFilter in gxObjectFilterCollectionList)
        {
          gxObjectFilterCollection.AddFilter(gxObjectFilter, false);
        }
      }

      gxDialog.AllowMultiSelect = allowMultiSelect;
      gxDialog.RememberLocation = rememberLocation;
      gxDialog.Title = title;

      return gxDialog;
    }

    /// <summary>
    /// Returns the focus map's spatial reference when it is known. When it is null or unknown and
    /// setIfNullOrUnknown is true, the map is first switched to WGS84 in decimal degrees and
    /// refreshed. Otherwise null is returned, as it is when there is no focus map.
    /// </summary>
    public static ISpatialReference GetFocusMapSpatialReference(bool setIfNullOrUnknown = false)
    {
      IMxDocument mxDocument = ArcMap.Document;

      if (mxDocument.ActiveView.FocusMap != null)
      {
        ISpatialReference spatialReference = mxDocument.ActiveView.FocusMap.SpatialReference;

        if (spatialReference != null && !(spatialReference is IUnknownCoordinateSystem))
        {
          return mxDocument.ActiveView.FocusMap.SpatialReference;
        }

        if (spatialReference == null || spatialReference is IUnknownCoordinateSystem)
        {
          if (setIfNullOrUnknown)
          {
            mxDocument.FocusMap.SpatialReference = (ISpatialReference)GetWGS84GeographicCoordinateSystem();
            // The map units are set to decimal degrees so they match the geographic system that
            // was just assigned.
            mxDocument.FocusMap.MapUnits = esriUnits.esriDecimalDegrees;
            mxDocument.ActiveView.Refresh();
            return mxDocument.ActiveView.FocusMap.SpatialReference;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Returns the ArcMap document's parent as the catalog's default-database interface, or null
    /// when the parent does not implement it. Each caller wraps the lookup in a try block, so a
    /// null ends in the temp-path fallback.
    /// </summary>
    public static IGxCatalogDefaultDatabase GetGxCatalogDefaultDatabase()
    {
      return ArcMap.Application.Document.Parent as IGxCatalogDefaultDatabase;
    }

    /// <summary>
    /// Finds the first raster layer in the focus map, group layers included, whose FilePath equals
    /// filePath with case-sensitive ordinal comparison; it returns null when none matches.
    /// </summary>
    public static IRasterLayer GetRasterlayer(string filePath)
    {
      // UID to enumerate only raster layers:
      UID uid = new UIDClass();
      uid.Value = "{D02371C7-35F7-11D2-B1F2-00C04F8EDEFF}";   // IRasterLayer

      IEnumLayer enumLayer = ArcMap.Document.FocusMap.get_Layers(uid, true);
      enumLayer.Reset();

      ILayer layer = null;
      while ((layer = enumLayer.Next()) != null)
      {
        if (layer is IRasterLayer)
        {
          IRasterLayer rasterLayer = (IRasterLayer)layer;
          if (rasterLayer.FilePath == filePath)
          {
            return rasterLayer;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Binds to the Desktop runtime and, on success, fills runtimeProduct with the product enum's
    /// name and runtimeVersion with the runtime's version string. When binding fails, both refs
    /// keep their values and false is returned. IsConnectionStringValid joins the two values to
    /// build the user's ArcCatalog folder path.
    /// </summary>
    public static bool GetRuntimeVersion(ref string runtimeVersion, ref string runtimeProduct)
    {
      bool isBound = RuntimeManager.Bind(ProductCode.Desktop);
      if (isBound)
      {
        RuntimeInfo runtimeInfo = RuntimeManager.ActiveRuntime;
        runtimeProduct = runtimeInfo.Product.ToString();
        runtimeVersion = runtimeInfo.Version;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Creates the geographic coordinate system for factory code 4326 from a
    /// SpatialReferenceEnvironment created by ProgID.
    /// </summary>
    public static IGeographicCoordinateSystem GetWGS84GeographicCoordinateSystem()
    {
      Type factoryType = Type.GetTypeFromProgID("esriGeometry.SpatialReferenceEnvironment");
      object spatialReferenceEnvironment = Activator.CreateInstance(factoryType);
      ISpatialReferenceFactory spatialReferenceFactory = spatialReferenceEnvironment as ISpatialReferenceFactory;
      IGeographicCoordinateSystem geographicCoordinateSystem = spatialReferenceFactory.CreateGeographicCoordinateSystem(4326);

      return geographicCoordinateSystem;
    }

    /// <summary>
    /// Creates the projected coordinate system for factory code 3785 from a
    /// SpatialReferenceEnvironment created by ProgID.
    /// </summary>
    public static IProjectedCoordinateSystem GetWebMercatorAuxilarySphereCoordinateSystem()
    {
      Type factoryType = Type.GetTypeFromProgID("esriGeometry.SpatialReferenceEnvironment");
      object spatialReferenceEnvironment = Activator.CreateInstance(factoryType);
      ISpatialReferenceFactory spatialReferenceFactory = spatialReferenceEnvironment as ISpatialReferenceFactory;
      IProjectedCoordinateSystem projectedCoordinateSystem = spatialReferenceFactory.CreateProjectedCoordinateSystem(3785);

      return projectedCoordinateSystem;
    }

    /// <summary>
    /// The attribute lets the catch blocks below receive an AccessViolationException raised by
    /// native drawing, which the runtime otherwise does not deliver to managed catch blocks. The
    /// method draws the symbol onto a new width by height bitmap through its GDI device context.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    public static System.Drawing.Image ImageFromSymbol(ISymbol symbol, int width, int height)
    {
      try
      {
        System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
        System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
        IntPtr hdc = graphics.GetHdc();

        IGeometry geometry = null; //create an IGeometry to draw the symbol - point, line or polygon symbol

        // A marker is drawn at the centre: (16, 8) for a 32 by 16 image. Integer division drops
        // the half pixel for odd sizes.
        if (symbol is IMarkerSymbol)
        {
          IPoint point = new ESRI.ArcGIS.Geometry.PointClass();
          point.X = width / 2;
          point.Y = height / 2;
          geometry = point;
        }
        else if (symbol is ILineSymbol)
        {
          // A line symbol gets a horizontal line across the middle with a 3-pixel margin at each
          // end: from (3, 8) to (29, 8) for a 32 by 16 image.
          IPolyline line = new PolylineClass();
          IPoint fromPoint = new ESRI.ArcGIS.Geometry.PointClass();
          IPoint toPoint = new ESRI.ArcGIS.Geometry.PointClass();
          fromPoint.X = 3; fromPoint.Y = height / 2;
          toPoint.X = width - 3; toPoint.Y = fromPoint.Y;
          line.FromPoint = fromPoint;
          line.ToPoint = toPoint;
          geometry = line;
        }
        else //polygon
        {
          // Every other symbol is treated as a fill and drawn as a rectangle inset by 1 pixel: X 1
          // to 31 and Y 1 to 15 for a 32 by 16 image.
          IEnvelope envelope = new EnvelopeClass();
          envelope.XMin = 1;
          envelope.XMax = width - 1;
          envelope.YMin = 1;
          envelope.YMax = height - 1;
          PolygonClass polygon = new PolygonClass();
          polygon.SetRectangle(envelope);
          geometry = polygon;
        }

        // SetupDC binds the symbol to the bitmap's device context before Draw, and ResetDC unbinds
        // it afterwards. The handle is passed as a 32-bit value.
        symbol.SetupDC(hdc.ToInt32(), null);
        symbol.Draw(geometry);
        symbol.ResetDC();

        // The device context is released before the Graphics object is disposed and the bitmap is
        // returned.
        graphics.ReleaseHdc(hdc);
        graphics.Dispose();

        return bitmap;
      }
      catch (DivideByZeroException ex)
      {
        log.Error(ex.Message, ex);
        return GeneralArcObjectsFunctions.CreateEmptyBitmap(4, 4, System.Drawing.Color.White);
      }
      catch (AccessViolationException ex)
      {
        log.Error(ex.Message, ex);
        return GeneralArcObjectsFunctions.CreateEmptyBitmap(4, 4, System.Drawing.Color.White);
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
        return GeneralArcObjectsFunctions.CreateEmptyBitmap(4, 4, System.Drawing.Color.White);
      }
    }

    /// <summary>
    /// Checks a geodatabase path and returns in outputConnectionString the form that
    /// CreateFeatureClassNameFromPath passes on. A path containing .gdb is accepted when its parent
    /// folder exists and is returned unchanged. A path containing .sde must be a valid SDE
    /// workspace and needs a bound runtime. Anything else, including null or empty input, is
    /// rejected with a null output.
    /// </summary>
    public static bool IsConnectionStringValid(string inputConnectionString, out string outputConnectionString)
    {
      outputConnectionString = null;

      if (string.IsNullOrEmpty(inputConnectionString))
      {
        return false;
      }

      if (inputConnectionString.Contains(".gdb"))
      {
        Type factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
        IWorkspaceFactory2 workspaceFactory = (IWorkspaceFactory2)Activator.CreateInstance(factoryType);

        // Only the parent folder is checked, so C:\data\out.gdb\fc passes whenever C:\data\out.gdb
        // exists, whether or not fc exists.
        if (Directory.Exists(Path.GetDirectoryName(inputConnectionString)))
        {
          outputConnectionString = inputConnectionString;
          return true;
        }
        else
        {
          outputConnectionString = null;
          return false;
        }
      }
      else if (inputConnectionString.Contains(".sde"))
      {
        Type factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.SdeWorkspaceFactory");
        IWorkspaceFactory2 workspaceFactory = (IWorkspaceFactory2)Activator.CreateInstance(factoryType);

        string runtimeVersion = string.Empty;
        string runtimeProduct = string.Empty;

        if (!workspaceFactory.IsWorkspace(inputConnectionString)
          || !GetRuntimeVersion(ref runtimeVersion, ref runtimeProduct))
        {
          outputConnectionString = null;
          return false;
        }

        int sdeSubstringIndex = inputConnectionString.LastIndexOf(".sde"); //LastIndexOf, if the user browses within ArcGIS Desktop - ".sde" appears more than one time in the full directory.

        string connectionStringTrimmed = string.Empty;
        // The path is cut just after the last .sde, so Database Connections\a.sde\db.fc becomes
        // Database Connections\a.sde; a path that already ends in .sde is kept as it is.
        if (sdeSubstringIndex + 4 == inputConnectionString.Length)
        {
          connectionStringTrimmed = inputConnectionString;
        }
        else
        {
          connectionStringTrimmed = inputConnectionString.Remove(sdeSubstringIndex + 4);
        }

        // Removing the ArcCatalog folder prefix leaves the connection file name, which is then
        // placed under APPDATA\ESRI\ followed by the product, the version and \ArcCatalog\.
        connectionStringTrimmed = connectionStringTrimmed.Replace("Database Connections\\", "");

        string userConnectionStringDirectory = string.Concat(System.Environment.GetEnvironmentVariable("APPDATA"), "\\ESRI\\", runtimeProduct, runtimeVersion, "\\ArcCatalog\\");
        string userConnectionStringPath = string.Concat(userConnectionStringDirectory, connectionStringTrimmed);

        if (!string.IsNullOrEmpty(Path.GetFileName(userConnectionStringPath)))
        {
          // The returned string is the whole input with the prefix replaced by that folder, so any
          // dataset part after .sde is kept. True is returned even when this branch leaves
          // outputConnectionString null.
          outputConnectionString = inputConnectionString.Replace("Database Connections\\", userConnectionStringDirectory);
        }
        return true;
      }

      outputConnectionString = null;
      return false;
    }

    /// <summary>
    /// Reports whether any feature layer in the map, nested group layers included, has a feature
    /// class that Equals the given one; layers without a feature class are skipped.
    /// </summary>
    public static bool IsFeatureClassAddedToFocusMap(IFeatureClass featureClass, IMap map)
    {
      // UID to enumerate only feature layers:
      UID uid = new UIDClass();
      uid.Value = "{40A9E885-5533-11d0-98BE-00805F7CED21}";   // IFeatureLayer

      IEnumLayer enumLayer = map.Layers[uid, true];
      enumLayer.Reset();
      ILayer layer = enumLayer.Next();

      while (layer != null)
      {
        if (layer is IFeatureLayer)
        {
          IFeatureClass fc = ((IFeatureLayer)layer).FeatureClass;
          if (fc != null && fc.Equals(featureClass))
          {
            return true;
          }
        }
        layer = enumLayer.Next();
      }
      return false;
    }

    /// <summary>
    /// Tests containment through IRelationalOperator2 on the polygon; the point is used in whatever
    /// spatial reference it already has.
    /// </summary>
    public static bool IsPointInsidePolygon(IPoint point, IPolygon polygon)
    {
      bool ret = false;
      var relop = polygon as IRelationalOperator2;
      ret = relop.Contains(point);
      return ret;
    }

    /// <summary>
    /// Opens the named workspace to confirm that it can be opened, and reports its DBMS and the
    /// longest allowed field name. Local databases get 160, Oracle 30, SQL Server 128 and other
    /// remote databases 160. Other workspace types return false with 0, and a null from
    /// OpenFromFile returns false with -1 and unknown.
    /// </summary>
    public static bool IsWorkspaceValid(IWorkspaceName workspaceName, out esriConnectionDBMS connectionDBMS, out int maximumFieldNameLength)
    {
      bool workspaceValid = false;

      maximumFieldNameLength = -1;
      connectionDBMS = esriConnectionDBMS.esriDBMS_Unknown;

      IWorkspace workspace = null;

      switch (workspaceName.Type)
      {
        case esriWorkspaceType.esriLocalDatabaseWorkspace:
          Type fileGdbFactoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
          IWorkspaceFactory fileGdbFactory = (IWorkspaceFactory)Activator.CreateInstance(fileGdbFactoryType);
          workspace = fileGdbFactory.OpenFromFile(workspaceName.PathName, 0);

          if (workspace != null)
          {
            workspaceValid = true;
          }
          else
          {
            return false;
          }

          maximumFieldNameLength = 160; //database type could also be shapefile, etc
          break;
        case esriWorkspaceType.esriRemoteDatabaseWorkspace:
          Type sdeFactoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.SdeWorkspaceFactory");
          IWorkspaceFactory sdeFactory = (IWorkspaceFactory)Activator.CreateInstance(sdeFactoryType);
          workspace = sdeFactory.OpenFromFile(workspaceName.PathName, 0);

          if (workspace != null)
          {
            workspaceValid = true;
          }
          else
          {
            return false;
          }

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
            case esriConnectionDBMS.esriDBMS_Teradata:
              connectionDBMS = esriConnectionDBMS.esriDBMS_Teradata;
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
          workspaceValid = false;
          break;
      }

      return workspaceValid;
    }

    /// <summary>
    /// Finds a raster by name in workspacePath, first as a file geodatabase by comparing each
    /// raster dataset's layer name with fileName, then as a folder of raster files by opening
    /// fileName directly. It returns null when neither kind of workspace matches or no geodatabase
    /// dataset has that name; any exception is logged and also gives null.
    /// </summary>
    public static IRasterLayer OpenRasterFile(string fileName, string workspacePath)
    {
      try
      {
        using (ComReleaser comReleaser = new ComReleaser())
        {
          Type factoryType = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
          IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

          comReleaser.ManageLifetime(workspaceFactory);

          if (workspaceFactory.IsWorkspace(workspacePath))
          {
            IWorkspace workspace = workspaceFactory.OpenFromFile(workspacePath, 0);

            IWorkspace2 w2 = (IWorkspace2)workspace;

            IEnumDataset enumDataset = workspace.get_Datasets(esriDatasetType.esriDTRasterDataset);
            enumDataset.Reset();

            IRasterDataset rasterDataset = enumDataset.Next() as IRasterDataset;

            while (rasterDataset != null)
            {
              // A layer is built for every dataset because the match is made on the layer's Name
              // rather than on the dataset itself.
              IRasterLayer rasterLayer = new RasterLayerClass();
              rasterLayer.CreateFromDataset(rasterDataset);

              if (rasterLayer.Name == fileName)
              {
                return rasterLayer;
              }
              rasterDataset = enumDataset.Next() as IRasterDataset;
            }          
          }
        }

        // The folder workspace is tried only when the path is not a file geodatabase or no dataset
        // in it matched. An error while opening the dataset here is caught below.
        using (ComReleaser comReleaser = new ComReleaser())
        {
          Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
          IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

          comReleaser.ManageLifetime(workspaceFactory);

          if (workspaceFactory.IsWorkspace(workspacePath))
          {
            IWorkspace workspace = workspaceFactory.OpenFromFile(workspacePath, 0);
            IRasterWorkspace rasterWorkspace = (IRasterWorkspace)workspace;
            IRasterDataset rasterDataset = rasterWorkspace.OpenRasterDataset(fileName);
            IRasterLayer rasterLayer = new RasterLayerClass();
            rasterLayer.CreateFromDataset(rasterDataset);
            return rasterLayer;
          }
        }
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
        return null;
      }

      return null;
    }

    /// <summary>
    /// Shows a single-selection raster dataset open dialog that remembers its location, and opens
    /// the first selected item with OpenRasterFile using the item's name and parent folder. It
    /// returns null on cancel, on an empty selection, or when opening fails.
    /// </summary>
    public static IRasterLayer OpenRasterLayerGxDialog(string windowTitle)
    {
      IRasterLayer rasterLayer = null;

      List<IGxObjectFilter> gxObjectFilterCollectionList = new List<IGxObjectFilter>();
      gxObjectFilterCollectionList.Add(new GxFilterRasterDatasetsClass());
      IEnumGxObject selectedObjects = null;

      if (ShowGxOpenDialog(ArcMap.Application.hWnd,
                            windowTitle,
                            false,
                            true,
                            gxObjectFilterCollectionList,
                            out selectedObjects))
      {
        IGxObject nextGxObject = null;
        nextGxObject = selectedObjects.Next();

        if (nextGxObject != null)
        {
          // For a raster inside a file geodatabase, the parent of its full name is the .gdb
          // itself, which OpenRasterFile tries first.
          string selectedGxObjectDirectory = Path.GetDirectoryName(nextGxObject.FullName);
          rasterLayer = OpenRasterFile(nextGxObject.Name, selectedGxObjectDirectory);
          if (rasterLayer != null)
          {
            return rasterLayer;
          }      
        }
      }

      return rasterLayer;
    }

    /// <summary>
    /// Saves the input raster into outputWorkspace, with storage settings chosen by how
    /// outputFileName ends. A name ending in the jp2 extension is written in JP2 format with JPEG
    /// 2000 compression, quality 40 and 128 by 128 tiles. A name ending in tif is written as TIFF
    /// with quality 85, 256 by 256 tiles and compression type unknown. Names ending in neither
    /// return null without saving.
    /// </summary>
    public static IRasterDataset SaveRasterDataset(string outputFileName, IRasterDataset inputRasterDataset, IWorkspace outputWorkspace)
    {
      string format = "JP2";
      string secFormat = "TIFF";

      IRasterDataset outputRasterDataset = null;

      IRasterStorageDef rsd = null;
      IRasterStorageDef3 rsd3 = null;
      ISaveAs2 saveAs2 = (ISaveAs2)inputRasterDataset;

      if (outputFileName.EndsWith(ImageExtension.jp2.ToString()))
      {
        rsd = new RasterStorageDefClass();
        rsd3 = rsd as IRasterStorageDef3;
        rsd3.CompressionQuality = 40;
        rsd3.Tiled = true;
        rsd3.TileHeight = 128;
        rsd3.TileWidth = 128;
        rsd.CompressionType = esriRasterCompressionType.esriRasterCompressionJPEG2000;

        outputRasterDataset = saveAs2.SaveAsRasterDataset(outputFileName, outputWorkspace, format, rsd);
      }
      else if (outputFileName.EndsWith(ImageExtension.tif.ToString()))
      {
        rsd = new RasterStorageDefClass();
        rsd3 = rsd as IRasterStorageDef3;

        rsd3.CompressionQuality = 85;
        rsd3.Tiled = true;
        rsd3.TileHeight = 256;
        rsd3.TileWidth = 256;
        rsd.CompressionType = esriRasterCompressionType.esriRasterCompressionUnknown;

        outputRasterDataset = saveAs2.SaveAsRasterDataset(outputFileName, outputWorkspace, secFormat, rsd);
      }

      return outputRasterDataset;
    }

    /// <summary>
    /// Opens the input image's folder as a raster workspace, opens the image by file name, and
    /// saves a copy in outputFormat under output's name in output's folder. Both folders must open
    /// as raster workspaces. The saved dataset is returned.
    /// </summary>
    public static IDataset SaveImageAsType(FileInfo input, FileInfo output, string outputFormat)
    {
      Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
      IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

      IWorkspace iWorkspaceIn = workspaceFactory.OpenFromFile(input.DirectoryName, 0);
      IWorkspace iWorkspaceOut = workspaceFactory.OpenFromFile(output.DirectoryName, 0);

      IRasterWorkspace rasterWorkspace = (IRasterWorkspace)iWorkspaceIn;
      IRasterDataset rasterDataset = rasterWorkspace.OpenRasterDataset(input.Name);
      ISaveAs saveas = (ISaveAs)rasterDataset;
      IDataset ds = saveas.SaveAs(output.Name, iWorkspaceOut, outputFormat);

      return ds;
    }

    /// <summary>
    /// Opens the catalog dialog modally over parentWindow and returns whether the user confirmed;
    /// selectedObjects receives the chosen items.
    /// </summary>
    public static bool ShowGxOpenDialog(int parentWindow, string title, bool allowMultiSelect, bool rememberLocation, List<IGxObjectFilter> gxObjectFilterCollectionList, out IEnumGxObject selectedObjects)
    {
      IGxDialog gxDialog = GetGxDialog(title, allowMultiSelect, rememberLocation, gxObjectFilterCollectionList);
      return gxDialog.DoModalOpen(parentWindow, out selectedObjects);
    }

    /// <summary>
    /// Shows a modal save dialog and returns the chosen location's full name joined to the typed
    /// name with a backslash, so C:\data\out.gdb and roads give C:\data\out.gdb\roads. A cancel or
    /// an invalid location gives an empty string.
    /// </summary>
    public static string ShowGxDialogDoModalSave(string title, List<IGxObjectFilter> gxObjectFilterList, IntPtr parentWindow)
    {
      IGxDialog gxDialog = GetGxDialog(title, false, true, gxObjectFilterList);
      if (gxDialog.DoModalSave((int)parentWindow))
      {
        IGxObject gxObject = gxDialog.FinalLocation;

        if (gxObject != null && gxObject.IsValid)
        {
          return gxDialog.FinalLocation.FullName + "\\" + gxDialog.Name;
        }


        return string.Empty;
      }

      return string.Empty;
    }

    /// <summary>
    /// Simplifies the geometry in place and returns the same instance; null input returns null.
    /// </summary>
    public static IGeometry SimplifyGeometry(IGeometry geometry)
    {
      if (geometry == null)
      {
        return null;
      }

      ITopologicalOperator2 topoOp = geometry as ITopologicalOperator2;

      // The flag is cleared before simplifying, so the called simplify methods do the work. Other
      // geometry types are returned with the flag cleared.
      topoOp.IsKnownSimple = false;
      switch (geometry.GeometryType)
      {
        case esriGeometryType.esriGeometryMultipoint:
          topoOp.Simplify();
          break;
        case esriGeometryType.esriGeometryPolygon:
          ((IPolygon)geometry).SimplifyPreserveFromTo();
          break;
        // Polylines that support IPolyline6 are simplified with SimplifyNonPlanar, and other
        // polylines with SimplifyNetwork.
        case esriGeometryType.esriGeometryPolyline:
          if (geometry is IPolyline6)
          {
            ((IPolyline6)geometry).SimplifyNonPlanar();
          }
          else
          {
            ((IPolyline)geometry).SimplifyNetwork();
          }
          break;
      }

      return geometry;
    }

    /// <summary>
    /// Extension method. A null manager throws ArgumentNullException and a null or empty name
    /// throws ArgumentException before any lookup is made.
    /// </summary>
    public static void StartExtensionIfNotRunning(this IExtensionManager extensionManager, string extensionName)
    {
      if (extensionManager == null)
      {
        throw new ArgumentNullException("extensionManager");
      }
      if (string.IsNullOrEmpty(extensionName))
      {
        throw new ArgumentException("Extension name cannot be null or empty.", "extensionName");
      }

      // The extension is looked up by name and started with the ArcMap application when it is
      // found.
      IExtension extension = extensionManager.FindExtension(extensionName);
      if (extension != null)
      {
        extension = extensionManager.FindExtension(extensionName);
        if (extension != null)
        {
          // Startup takes its initialisation data by ref, so the application is first held in a
          // local object.
          object arcMapApplication = ArcMap.Application;
          extension.Startup(ref arcMapApplication);
        }
      }
    }

    /// <summary>
    /// Renames every field whose name is longer than maxLength through IFieldEdit, in place; the
    /// fields collection itself is not replaced. For SupportingImageLeft (19 characters) with
    /// maxLength 13, cutting from the start removes 6 characters and gives tingImageLeft.
    /// </summary>
    public static void TrimFieldsToMaximumFieldLength(int maxLength, bool removeCharsFromEndOfString, ref IFields fields)
    {
      foreach (IField field in fields.GetEnumerator())
      {
        if (field.Name.Length > maxLength)
        {
          if (removeCharsFromEndOfString) //It appears ArcGIS removes the first part of a string if it needs to fit into a max length => "SupportingImageLeft" becomes "ageLeft". Then I decided tor remove the last part of a string "SupportingImageLeft" becomes "SupportingIma".
          {
            IFieldEdit fieldEdit = (IFieldEdit)field;
            fieldEdit.Name = field.Name.Trim().Remove(maxLength); //"SupportingIma"
          }
          else
          {
            // Math.Abs of maxLength minus the name length is the number of excess characters. Trim
            // runs after the cut, so spaces at the cut can leave a shorter name.
            var charsToRemove = Math.Abs(maxLength - field.Name.Length);
            string aux = field.Name.Substring(charsToRemove);
            IFieldEdit fieldEdit = field as IFieldEdit;
            fieldEdit.Name = aux.Trim();
          }
        }
      }
    }

    /// <summary>
    /// Returns a usable default directory. When the given one is empty or its parent folder does
    /// not exist, the result is the default database's folder or, if that lookup fails, the temp
    /// path. A directory under Users\name\Documents\ArcGIS is rebased onto the default database's
    /// folder, and any other directory is returned unchanged.
    /// </summary>
    public static string VerifyArgGISDefaultDirectory(string defaultDirectory)
    {
      if (string.IsNullOrEmpty(defaultDirectory) || !Directory.Exists(Path.GetDirectoryName(defaultDirectory)))
      {
        try
        {
          IGxCatalogDefaultDatabase gxCatalogDefaultDatabase = GetGxCatalogDefaultDatabase();
          defaultDirectory = Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);
        }
        catch (Exception)
        {
          defaultDirectory = System.IO.Path.GetTempPath();
        }

        return defaultDirectory;
      }
      else
      {
        // Splitting C:\Users\name\Documents\ArcGIS\Video\Out gives seven parts. Part 1 must be
        // Users, part 3 Documents and part 4 ArcGIS, and a path with fewer than five parts can
        // never match.
        string[] directoryParts = defaultDirectory.Split('\\');
        bool isUserDefinedDirectoryOnUsersPath = false;

        if (directoryParts.Length < 5)
        {
          isUserDefinedDirectoryOnUsersPath = false;
        }
        else
        {
          if (directoryParts[1] == "Users") //Does the defaultDirectory point to C:\Users?
          {
            if (directoryParts[3] == "Documents") //Does the defaultDirectory point to C:\Users\{username}\Documents?
            {
              if (directoryParts[4] == "ArcGIS") //Does the defaultDirectory point to C:\Users\{username}\Documents\ArcGIS?
              {
                isUserDefinedDirectoryOnUsersPath = true;
              }
            }
          }
        }

        if (isUserDefinedDirectoryOnUsersPath)
        {
          try
          {
            IGxCatalogDefaultDatabase gxCatalogDefaultDatabase = GetGxCatalogDefaultDatabase();
            defaultDirectory = Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);

            bool userDirectoryAppended = false;
            // Parts from index 5 up to but not including the last one are appended, so in that
            // example only Video is added to the default database folder and Out is not.
            for (int i = 5; i < directoryParts.Length - 1; i++)
            {
              defaultDirectory = defaultDirectory + "\\" + directoryParts[i];
              userDirectoryAppended = true;
            }

            if (userDirectoryAppended)
            {
              defaultDirectory.TrimEnd('\\');
            }
          }
          catch (Exception)
          {
            defaultDirectory = System.IO.Path.GetTempPath();
          }
        }
        return defaultDirectory;
      }
    }

    /// <summary>
    /// Runs the CopyRaster geoprocessing tool from inputRaster to outputRaster with AddOutputsToMap
    /// set to isAddOutputsToMap for this run. The finally block restores the previous setting, even
    /// when Execute throws.
    /// </summary>
    public static void CopyRaster(string inputRaster, string outputRaster, bool isAddOutputsToMap)
    {
      bool addOutputsToMapChanged = false;
      bool isAddOutputsToMap2 = false;

      var gp = new ESRI.ArcGIS.Geoprocessor.Geoprocessor();

      try
      {
        string toolName = "CopyRaster";

        IVariantArray args = new VarArrayClass();
        args.Add(inputRaster);
        args.Add(outputRaster);

        isAddOutputsToMap2 = gp.AddOutputsToMap;
        gp.AddOutputsToMap = isAddOutputsToMap; //Can set this to false on high volume geoprocessing operations to improve performance.
        // The flag is raised only after the setting has changed, so the finally block restores
        // only what was actually altered.
        addOutputsToMapChanged = true;

        gp.Execute(toolName, args, null);
      }
      finally
      {
        if (addOutputsToMapChanged)
        {
          gp.AddOutputsToMap = isAddOutputsToMap2;
        }
      }
    }

    /// <summary>
    /// Copies an image with the CopyRaster tool under temporary environment settings, then
    /// optionally deletes the input. It returns without copying when a raster dataset with the
    /// output's file name already exists in the input image's folder.
    /// </summary>
    public static void CopyRaster(string inputImageFile, string outputImageFile, SaveAsType saveAsType, bool isAddOutputsToMap = false, bool isDeleteInputImageFile = false)
    {
      bool addOutputsToMapChanged = false;
      bool oldAddOutputsToMap = false;
      string oldCompression = null;
      string oldPyramids = null;
      string oldRasterStatistics = null;

      IGeoProcessor2 gp = new GeoProcessorClass();

      try
      {
        using (ComReleaser comReleaser = new ComReleaser())
        {
          Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
          IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

          comReleaser.ManageLifetime(workspaceFactory);

          IRasterWorkspace rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(Path.GetDirectoryName(inputImageFile), 0);

          IEnumDatasetName enumDataSetName = ((IWorkspace)rasterWorkspace).get_DatasetNames(esriDatasetType.esriDTRasterDataset);
          enumDataSetName.Reset();

          IDatasetName dsname = enumDataSetName.Next();
          while (dsname != null)
          {
            // The lookup covers only the input image's folder and compares file names only.
            if (dsname.Name == Path.GetFileName(outputImageFile))
            {
              return;
            }
            dsname = enumDataSetName.Next();
          }

          string toolName = "CopyRaster";
          IVariantArray args = new VarArrayClass();
          args.Add(inputImageFile);
          args.Add(outputImageFile);

          // The current AddOutputsToMap, compression, pyramid and raster statistics settings are
          // saved as strings so the finally block can restore them after the run.
          oldAddOutputsToMap = gp.AddOutputsToMap;
          oldCompression = gp.GetEnvironmentValue("compression").ToString();
          oldPyramids = gp.GetEnvironmentValue("pyramid").ToString();
          oldRasterStatistics = gp.GetEnvironmentValue("rasterStatistics").ToString();

          gp.AddOutputsToMap = isAddOutputsToMap; //Can set this to false on high volume geoprocessing operations to improve performance.

          // For this copy, the output gets JPEG_YCbCr compression at quality 75, pyramids built
          // with bilinear resampling and the same compression, and no statistics.
          gp.SetEnvironmentValue("compression", @"JPEG_YCbCr 75");
          gp.SetEnvironmentValue("pyramid", @"PYRAMIDS -1 BILINEAR JPEG_YCbCr 75 NO_SKIP");
          gp.SetEnvironmentValue("rasterStatistics", @"NONE");

          // Set only after all four settings have changed, so the early return for an existing
          // output skips the restore, since nothing was changed.
          addOutputsToMapChanged = true;

          gp.Execute(toolName, args, null);

          // The input is opened as a dataset only after the copy, so it can be deleted when
          // isDeleteInputImageFile is true and the dataset allows deletion.
          IRasterDataset2 rasterDs = (IRasterDataset2)rasterWorkspace.OpenRasterDataset(Path.GetFileName(inputImageFile));
          if (isDeleteInputImageFile && ((IDataset)rasterDs).CanDelete())
          {
            ((IDataset)rasterDs).Delete();
          }
        }
      }
      finally
      {
        if (addOutputsToMapChanged)
        {
          gp.AddOutputsToMap = oldAddOutputsToMap;
          gp.SetEnvironmentValue("compression", oldCompression);
          gp.SetEnvironmentValue("pyramid", oldPyramids);
          gp.SetEnvironmentValue("rasterStatistics", oldRasterStatistics);
        }
      }
    }

    /// <summary>
    /// Georeferences an image file in place by tying its four pixel corners to the four frame
    /// outline corners with a projective transform that is registered on the input raster itself.
    /// It returns without any change when either corner polygon fails the shape checks, and it can
    /// add the image to the map afterwards.
    /// </summary>
    public static void ProjectImage(FileInfo inputImageFile, WKSPointZ[] frameOutlineCornerPoints, bool addOutputImageToMap = false)
    {
      //inputImageFile is the input image file.
      //WKSPointZ[] is needed - target coordinates for the corresponding image coordinates - transformed earlier when outputImageCorners were projected from InputFrameCenter.

      using (ComReleaser comReleaser = new ComReleaser())
      {
        Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
        IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

        comReleaser.ManageLifetime(workspaceFactory);

        IRasterWorkspace rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(inputImageFile.DirectoryName, 0);

        IRasterDataset2 originalRasterDataset = (IRasterDataset2)rasterWorkspace.OpenRasterDataset(inputImageFile.Name);
        IRaster2 imageFileRaster2 = originalRasterDataset.CreateFullRaster() as IRaster2;
        IRasterProps imageFileRasterProps = (IRasterProps)imageFileRaster2;

        // For a 640 by 480 image the corners are the pixel centres (0.5, -0.5), (639.5, -0.5),
        // (639.5, -479.5) and (0.5, -479.5), with Y going negative downward from the top row.
        IPointCollection inputImageFileCornerPoints = null; //polygon

        //Pixel size is 1  //pixelWidth: 0, pixelHeight: -1
        inputImageFileCornerPoints = CreatePolygon(new List<IPoint> { new ESRI.ArcGIS.Geometry.PointClass { X = 0.50, Y = -0.50 }
        , new ESRI.ArcGIS.Geometry.PointClass { X = Convert.ToDouble(imageFileRasterProps.Width) - 0.50, Y = - 0.50 }
        , new ESRI.ArcGIS.Geometry.PointClass { X = Convert.ToDouble(imageFileRasterProps.Width) - 0.50, Y = -(imageFileRasterProps.Height - 0.50) }
        , new ESRI.ArcGIS.Geometry.PointClass {X = 0.50, Y = -(imageFileRasterProps.Height - 0.50) } }, true, false) as IPointCollection;

        ((IPolygon)inputImageFileCornerPoints).SpatialReference = new UnknownCoordinateSystemClass();

        // A closed quadrilateral has five points, four segments and a positive area and length.
        // The ring above runs clockwise, which gives a positive area, so an image only one pixel
        // wide or high has zero area and stops here.
        if (inputImageFileCornerPoints == null || inputImageFileCornerPoints.PointCount != 5 || ((ISegmentCollection)inputImageFileCornerPoints).SegmentCount != 4 || ((IArea)inputImageFileCornerPoints).Area <= 0 || ((ICurve)inputImageFileCornerPoints).Length <= 0)
        {
          return;
        }

        List<IPoint> referencePoints = new List<IPoint>();
        // Only X and Y of each frame corner are used; Z is dropped.
        foreach (var item in frameOutlineCornerPoints)
        {
          referencePoints.Add(new ESRI.ArcGIS.Geometry.PointClass { X = item.X, Y = item.Y });
        }

        // Unlike the pixel polygon, this one is simplified before the same shape checks, and it is
        // tagged WGS84 only after passing them.
        IPointCollection referenceCornerPoints = CreatePolygon(referencePoints, true, true) as IPointCollection;

        if (referenceCornerPoints == null || referenceCornerPoints.PointCount != 5 || ((ISegmentCollection)referenceCornerPoints).SegmentCount != 4 || ((IArea)referenceCornerPoints).Area <= 0 || ((ICurve)referenceCornerPoints).Length <= 0)
        {
          return;
        }

        ((IPolygon)referenceCornerPoints).SpatialReference = SpatialReferenceExtensions.CreateSpatialReferenceWgs1984();

        // Warp fits a projective transform from the pixel polygon's vertices to the reference
        // polygon's vertices and applies it to the raster; Register then writes that transform to
        // the dataset on disk.
        IRasterGeometryProc pRGeomProc = new RasterGeometryProcClass();

        //Warp
        pRGeomProc.Warp(inputImageFileCornerPoints, referenceCornerPoints, esriGeoTransTypeEnum.esriGeoTransProjective, (IRaster)imageFileRaster2);

        //Register ##### used to update the extent on the image.
        pRGeomProc.Register((IRaster)imageFileRaster2); //This stores the GCPs as GeodataXform 1 and thereby stores 2 geodataxforms on the image.

        // The dataset's wrapper is released before AddRasterLayerFromFile reopens the file from
        // disk.
        Marshal.ReleaseComObject(originalRasterDataset);

        if (addOutputImageToMap)
        {
          AddRasterLayerFromFile(inputImageFile);
        }
      }
    }

    /// <summary>
    /// Performs the same georeferencing on a copy. It returns early when a raster with the output's
    /// file name already exists in the input's folder. It then copies the input to outputImageFile
    /// with the three-argument CopyRaster, warps and registers the copy, and can delete the input
    /// and add the output to the map.
    /// </summary>
    public static void ProjectImage(FileInfo inputImageFile, FileInfo outputImageFile, WKSPointZ[] frameOutlineCornerPoints, bool addOutputImageToMap = false, bool deleteInputImage = false)
    {
      using (ComReleaser comReleaser = new ComReleaser())
      {
        Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
        IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

        comReleaser.ManageLifetime(workspaceFactory);

        IRasterWorkspace rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(inputImageFile.DirectoryName, 0);

        IEnumDatasetName enumDataSetName = ((IWorkspace)rasterWorkspace).get_DatasetNames(esriDatasetType.esriDTRasterDataset);
        enumDataSetName.Reset();

        IDatasetName dsname = enumDataSetName.Next();
        while (dsname != null)
        {
          if (dsname.Name == outputImageFile.Name)
          {
            return;
          }
          dsname = enumDataSetName.Next();
        }

        IRasterDataset2 originalRasterDataset = (IRasterDataset2)rasterWorkspace.OpenRasterDataset(inputImageFile.Name);
        IRaster2 imageFileRaster2 = originalRasterDataset.CreateFullRaster() as IRaster2;
        IRasterProps imageFileRasterProps = (IRasterProps)imageFileRaster2;

        IPointCollection inputImageFileCornerPoints = null; //polygon

        //Pixel size is 1  //pixelWidth: 0, pixelHeight: -1
        inputImageFileCornerPoints = CreatePolygon(new List<IPoint> { new ESRI.ArcGIS.Geometry.PointClass { X = 0.50, Y = -0.50 }
        , new ESRI.ArcGIS.Geometry.PointClass { X = Convert.ToDouble(imageFileRasterProps.Width) - 0.50, Y = - 0.50 }
        , new ESRI.ArcGIS.Geometry.PointClass { X = Convert.ToDouble(imageFileRasterProps.Width) - 0.50, Y = -(imageFileRasterProps.Height - 0.50) }
        , new ESRI.ArcGIS.Geometry.PointClass {X = 0.50, Y = -(imageFileRasterProps.Height - 0.50) } }, true, false) as IPointCollection;

        ((IPolygon)inputImageFileCornerPoints).SpatialReference = new UnknownCoordinateSystemClass();

        if (inputImageFileCornerPoints == null || inputImageFileCornerPoints.PointCount != 5 || ((ISegmentCollection)inputImageFileCornerPoints).SegmentCount != 4 || ((IArea)inputImageFileCornerPoints).Area <= 0 || ((ICurve)inputImageFileCornerPoints).Length <= 0)
        {
          return;
        }

        List<IPoint> referencePoints = new List<IPoint>();
        foreach (var item in frameOutlineCornerPoints)
        {
          referencePoints.Add(new ESRI.ArcGIS.Geometry.PointClass { X = item.X, Y = item.Y });
        }

        IPointCollection referenceCornerPoints = CreatePolygon(referencePoints, true, true) as IPointCollection;

        if (referenceCornerPoints == null || referenceCornerPoints.PointCount != 5 || ((ISegmentCollection)referenceCornerPoints).SegmentCount != 4 || ((IArea)referenceCornerPoints).Area <= 0 || ((ICurve)referenceCornerPoints).Length <= 0)
        {
          return;
        }

        ((IPolygon)referenceCornerPoints).SpatialReference = SpatialReferenceExtensions.CreateSpatialReferenceWgs1984();

        //Copy
        CopyRaster(inputImageFile.FullName, outputImageFile.FullName, false);


        // The copy is opened from the output's own folder, which may differ from the input's, with
        // the same raster workspace factory.
        IRasterGeometryProc rasterGeometryProc = new RasterGeometryProcClass();
        //Open projected image
        IRasterWorkspace outputRasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(outputImageFile.DirectoryName, 0);
        IRasterDataset2 projectedRasterDataset = (IRasterDataset2)outputRasterWorkspace.OpenRasterDataset(outputImageFile.Name);
        IRaster2 projectedImageFile = projectedRasterDataset.CreateFullRaster() as IRaster2;

        //Warp
        rasterGeometryProc.Warp(inputImageFileCornerPoints, referenceCornerPoints, esriGeoTransTypeEnum.esriGeoTransProjective, (IRaster)projectedImageFile);

        //Register ##### used to update the extent on the projected image. It is not possible to use SaveAs because the everything has to be written into a new file GDB
        rasterGeometryProc.Register((IRaster)projectedImageFile); //This stores the GCPs as GeodataXform 1 and thereby stores 2 geodataxforms on the image.

        // The copy's wrapper is released before the input is deleted and before
        // AddRasterLayerFromFile reopens the output.
        Marshal.ReleaseComObject(projectedRasterDataset);

        // The input is deleted only after the warped copy has been registered, and only when
        // deleteInputImage is set and the dataset allows deletion.
        if (deleteInputImage && ((IDataset)originalRasterDataset).CanDelete())
        {
          ((IDataset)originalRasterDataset).Delete();
        }

        Marshal.ReleaseComObject(originalRasterDataset);

        if (addOutputImageToMap)
        {
          AddRasterLayerFromFile(outputImageFile);
        }
      }
    }

    /// <summary>
    /// Another georeferencing path with the same early exit and the same polygon checks as
    /// ProjectImage. For a .tif output it computes the transform itself, saves a transformed TIFF,
    /// clips it through a function raster and saves the clipped result. For any other extension it
    /// copies, warps and registers as the second ProjectImage overload does.
    /// </summary>
    public static void ProjectImage_Old(FileInfo inputImageFile, FileInfo outputImageFile, WKSPointZ[] frameOutlineCornerPoints, bool addOutputImageToMap = false, bool deleteInputImage = false)
    {
      using (ComReleaser comReleaser = new ComReleaser())
      {
        Type factoryType = Type.GetTypeFromProgID("esriDataSourcesRaster.RasterWorkspaceFactory");
        IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

        comReleaser.ManageLifetime(workspaceFactory);

        IRasterWorkspace rasterWorkspace = (IRasterWorkspace)workspaceFactory.OpenFromFile(inputImageFile.DirectoryName, 0);

        IEnumDatasetName enumDataSetName = ((IWorkspace)rasterWorkspace).get_DatasetNames(esriDatasetType.esriDTRasterDataset);
        enumDataSetName.Reset();

        IDatasetName dsname = enumDataSetName.Next();
        while (dsname != null)
        {
          if (dsname.Name == outputImageFile.Name)
          {
            return;
          }
          dsname = enumDataSetName.Next();
        }

        IRasterDataset2 originalRasterDataset = (IRasterDataset2)rasterWorkspace.OpenRasterDataset(inputImageFile.Name);
        IRaster2 imageFileRaster2 = originalRasterDataset.CreateFullRaster() as IRaster2;
        IRasterProps imageFileRasterProps = (IRasterProps)imageFileRaster2;

        IPointCollection inputImageFileCornerPoints = null; //polygon

        //Pixel size is 1  //pixelWidth: 0, pixelHeight: -1
        inputImageFileCornerPoints = CreatePolygon(new List<IPoint> { new ESRI.ArcGIS.Geometry.PointClass { X = 0.50, Y = -0.50 }
        , new ESRI.ArcGIS.Geometry.PointClass { X = Convert.ToDouble(imageFileRasterProps.Width) - 0.50, Y = - 0.50 }
        , new ESRI.ArcGIS.Geometry.PointClass { X = Convert.ToDouble(imageFileRasterProps.Width) - 0.50, Y = -(imageFileRasterProps.Height - 0.50) }
        , new ESRI.ArcGIS.Geometry.PointClass {X = 0.50, Y = -(imageFileRasterProps.Height - 0.50) } }, true, false) as IPointCollection;

        ((IPolygon)inputImageFileCornerPoints).SpatialReference = new UnknownCoordinateSystemClass();

        if (inputImageFileCornerPoints == null || inputImageFileCornerPoints.PointCount != 5 || ((ISegmentCollection)inputImageFileCornerPoints).SegmentCount != 4 || ((IArea)inputImageFileCornerPoints).Area <= 0 || ((ICurve)inputImageFileCornerPoints).Length <= 0)
        {
          return;
        }

        List<IPoint> referencePoints = new List<IPoint>();
        foreach (var item in frameOutlineCornerPoints)
        {
          referencePoints.Add(new ESRI.ArcGIS.Geometry.PointClass { X = item.X, Y = item.Y });
        }

        IPointCollection referenceCornerPoints = CreatePolygon(referencePoints, true, true) as IPointCollection;

        if (referenceCornerPoints == null || referenceCornerPoints.PointCount != 5 || ((ISegmentCollection)referenceCornerPoints).SegmentCount != 4 || ((IArea)referenceCornerPoints).Area <= 0 || ((ICurve)referenceCornerPoints).Length <= 0)
        {
          return;
        }

        ((IPolygon)referenceCornerPoints).SpatialReference = SpatialReferenceExtensions.CreateSpatialReferenceWgs1984();

        // The extension comparison is exact, so .TIF or .tiff takes the copy-and-warp branch.
        if (outputImageFile.Extension == ".tif")
        {
          IProjectiveXform projectiveXform = new ProjectiveXformClass();
          // The transform is defined from the same two corner polygons that the other branch
          // passes to Warp. TransformExtent then maps the raster's native pixel extent forward
          // into reference coordinates.
          projectiveXform.DefineFromControlPoints(inputImageFileCornerPoints, referenceCornerPoints);
          //International meridian is not handled

          IEnvelope rEnv = ((IGeoDataset2)imageFileRaster2).NativeExtent;

          //transform extent
          projectiveXform.TransformExtent(esriTransformDirection.esriTransformForward, rEnv);
          //set data xform
          imageFileRaster2.GeodataXform = (IGeodataXform)projectiveXform;
          // The raster in memory now carries both the transform and the transformed extent, which
          // SaveAs writes out in the next step.
          imageFileRasterProps.Extent = rEnv;

          //--
          //### 1 ### save new raster dataset
          //--
          SaveAsType saveAsType = SaveAsType.TIFF;

          // The temporary file is placed in the input's folder and named after the output, with
          // _xform added before the tif extension.
          string outputFileName_short = inputImageFile.Directory.FullName + "\\" + Path.GetFileNameWithoutExtension(outputImageFile.Name);

          FileInfo outputFileTemp = new FileInfo(outputFileName_short + "_xform." + ImageExtension.tif);


          // SaveAs receives the temporary file's full path as the name, together with the input's
          // workspace and the TIFF format value.
          IDataset outputRasterDataset = ((ISaveAs)imageFileRaster2).SaveAs(outputFileTemp.FullName, (IWorkspace)rasterWorkspace, saveAsType.Value);

          //--
          //### 2 ### clip new raster dataset
          //--
          IRasterFunction clipFunc = new ClipFunctionClass();

          IClipFunctionArguments clipArgs = new ClipFunctionArgumentsClass();
          clipArgs.Raster = outputRasterDataset as IRasterDataset2;
          clipArgs.ClippingType = esriRasterClippingType.esriRasterClippingOutside;
          // The clip takes the dataset just saved as its raster and the reference polygon as its
          // clipping geometry.
          clipArgs.ClippingGeometry = (IGeometry)(IPolygon)referenceCornerPoints;

          IFunctionRasterDataset functionRasterDataset = new FunctionRasterDatasetClass();

          IFunctionRasterDatasetName functionRasterDatasetName = (IFunctionRasterDatasetName)new FunctionRasterDatasetNameClass();
          // The function raster definition gets a .afr name in the input's folder and is made
          // permanent so a full raster can be created from it; the file is deleted again at the
          // end.
          functionRasterDatasetName.FullName = ((IWorkspace)rasterWorkspace).PathName + "\\" + Path.GetFileNameWithoutExtension(outputImageFile.Name) + ".afr";

          functionRasterDataset.FullName = functionRasterDatasetName as IName;

          functionRasterDataset.Init(clipFunc, clipArgs);

          ITemporaryDataset temporaryDataset = (ITemporaryDataset)functionRasterDataset;
          temporaryDataset.MakePermanent();

          IRasterDataset3 newDataSet = (IRasterDataset3)functionRasterDataset;
          IRaster cRaster = newDataSet.CreateFullRaster();
          IRasterProps props3 = (IRasterProps)cRaster;
          // The clipped raster is read as unsigned 16-bit pixels with 256 as NoData. The final
          // TIFF is stored with LZW compression in 256 by 256 tiles at quality 75.
          props3.PixelType = rstPixelType.PT_USHORT;
          props3.NoDataValue = 256;

          IRasterStorageDef rsd = new RasterStorageDefClass();
          IRasterStorageDef3 rsd3 = rsd as IRasterStorageDef3;

          rsd3.CompressionQuality = 75;
          rsd3.Tiled = true;
          rsd3.TileHeight = 256;
          rsd3.TileWidth = 256;
          rsd.CompressionType = esriRasterCompressionType.esriRasterCompressionLZW;

          ISaveAs2 saveAs2 = (ISaveAs2)cRaster;
          // Saved under outputImageFile.Name into the input image's workspace.
          saveAs2.SaveAsRasterDataset(outputImageFile.Name, (IWorkspace)rasterWorkspace, saveAsType.Value, rsd);

          if (addOutputImageToMap)
          {
            AddRasterLayerFromFile(outputImageFile);
          }

          // Cleanup deletes the temporary _xform TIFF once the final file is saved, then deletes
          // the input if requested, and finally deletes the .afr definition file.
          if (outputRasterDataset.CanDelete())
          {
            outputRasterDataset.Delete();
          }

          Marshal.ReleaseComObject(outputRasterDataset);

          if (deleteInputImage && ((IDataset)originalRasterDataset).CanDelete())
          {
            ((IDataset)originalRasterDataset).Delete();
          }

          Marshal.ReleaseComObject(originalRasterDataset);

          File.Delete(((IWorkspace)rasterWorkspace).PathName + "\\" + Path.GetFileNameWithoutExtension(outputImageFile.Name) + ".afr");
        }
        else
        {
          //###1.1#### We copy the original image file and overwrite the GeodataXform 0 and give it a GCP. 	
          CopyRaster(inputImageFile.FullName, outputImageFile.FullName, false); //This outputImageFile has to be .tif in order to be able to use rasterStatistics and Pyramids in async mode

          //Open projected image
          IRasterDataset2 outputRasterDataset = (IRasterDataset2)rasterWorkspace.OpenRasterDataset(outputImageFile.Name);
          // This branch opens the copy by the output's file name from the input's workspace, then
          // warps and registers it as the second overload does.
          IRaster2 projectedImageFile = outputRasterDataset.CreateFullRaster() as IRaster2;

          IRasterGeometryProc rasterGeometryProc = new RasterGeometryProcClass();

          //Warp
          rasterGeometryProc.Warp(inputImageFileCornerPoints, referenceCornerPoints, esriGeoTransTypeEnum.esriGeoTransProjective, (IRaster)projectedImageFile);

          //Register
          rasterGeometryProc.Register((IRaster)projectedImageFile); //This stores the GCPs as GeodataXform 1 and thereby stores 2 geodataxforms on the image.

          Marshal.ReleaseComObject(outputRasterDataset);

          if (deleteInputImage && ((IDataset)originalRasterDataset).CanDelete())
          {
            ((IDataset)originalRasterDataset).Delete();
          }

          Marshal.ReleaseComObject(originalRasterDataset);

          if (addOutputImageToMap)
          {
            AddRasterLayerFromFile(outputImageFile);
          }
        }
      }
    }
  }
}
