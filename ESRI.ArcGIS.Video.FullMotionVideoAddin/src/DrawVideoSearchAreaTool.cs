/*
 * Map tool that turns a dragged rectangle into the bounding box of a video search. Activating the
 * tool opens the search window and confines the search to both extent and bounding box. Each mouse
 * press first erases the rectangle left by the previous press, then tracks a new one. A non-empty
 * rectangle is kept in map coordinates for the next erase, projected to WGS 1984 geographic
 * coordinates when needed, and its four corners are handed to the search controller.
 */
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Logging;
using SpatialReferenceExtensions = ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions.SpatialReferenceExtensions;
using log4net;
using System;


namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
  public class DrawVideoSearchAreaTool : Tool
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(DrawVideoSearchAreaTool));
    /// <summary>
    /// The rectangle drawn by the last successful drag, in map coordinates; null when there is
    /// nothing left to erase.
    /// </summary>
    private IEnvelope _previousEnvelope = null;
    private ISpatialReference _wgs84GCS  = null;

    public DrawVideoSearchAreaTool()
    {
      // The WGS 1984 spatial reference is built once per tool instance and reused as the
      // projection target for every drawn box.
      _wgs84GCS = SpatialReferenceExtensions.CreateSpatialReferenceWgs1984();
    }

    protected FullMotionVideoExtension Extension
    {
      get
      {
        return FullMotionVideoExtension.Instance;
      }
    }

    protected bool IsExtensionEnabled
    {
      get { return Extension != null && Extension.IsEnabled; }
    }

    protected override void OnUpdate()
    {
      Enabled = ArcMap.Application != null && IsExtensionEnabled;
    }

    protected override bool OnDeactivate()
    {
      return base.OnDeactivate();
    }

    protected override void OnActivate()
    {
      base.OnActivate();
      Extension.MasterVideoVM.MasterVideoVMController.ShowVideoSearchWindow();
      // The confinement flags are set only if a controller exists after the window has been shown.
      if (Extension.MasterVideoVM.MasterVideoVMController.VideoSearchController != null)
      { 
        Extension.MasterVideoVM.MasterVideoVMController.VideoSearchController.IsVideoSearchConfinedToExtent = true;
        Extension.MasterVideoVM.MasterVideoVMController.VideoSearchController.IsVideoSearchConfinedToBoundingBox = true;
      }
    }

    protected override void OnMouseDown(MouseEventArgs arg)
    {
      try
      {
        if (_previousEnvelope != null)
        {
          if (_previousEnvelope.IsEmpty)
          {
            _previousEnvelope = null;
          }
          else
          {
            // The box is grown by a factor of 1.1 about its centre before the refresh, so the
            // redrawn area reaches past the rectangle's edges; for example, 100 by 50 map units
            // becomes 110 by 55.
            _previousEnvelope.Expand(1.1, 1.1, true);
            ArcMap.Document.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, _previousEnvelope);
            ArcMap.Document.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, _previousEnvelope);
            // Clearing the field here means that if the next press draws nothing, no stale box
            // remains to be refreshed.
            _previousEnvelope = null;
          }
        }
        DrawRectangle(((IMxDocument)ArcMap.Application.Document).ActiveView);
      }
      catch(Exception ex)
      {
        log.Error(ex.Message, ex);
      }
    }

    /// <summary>
    /// Draws rectangle version
    /// </summary>
    /// <param name="activeView">IActiveView object passed to indicate context</param>
    public void DrawRectangle(IActiveView activeView)
    {
      if (activeView == null) return;
      IScreenDisplay display = activeView.ScreenDisplay;
      display.StartDrawing(display.hDC, (short)esriScreenCache.esriNoScreenCache);

      IRgbColor rgbColor = new RgbColorClass();
      rgbColor.Red = 255;
      rgbColor.Green = 255;

      ISimpleFillSymbol simpleFillSymbol = new SimpleFillSymbolClass();
      ISimpleLineSymbol simpleLineSymbol = new SimpleLineSymbolClass();
      simpleLineSymbol.Width = 2.0;
      simpleLineSymbol.Color = rgbColor;
      simpleFillSymbol.Outline = simpleLineSymbol;
      simpleFillSymbol.Style = esriSimpleFillStyle.esriSFSHollow;
      ISymbol pSymbol = (ISymbol)simpleFillSymbol;

      IRubberBand rubberBand = new RubberEnvelopeClass();
      IGeometry pGeo = rubberBand.TrackNew(display, (ISymbol)pSymbol);
      // The draw mode is set after tracking and before drawing, so the kept rectangle is drawn
      // with a NOT-XOR pen instead of plain paint.
      pSymbol.ROP2 = esriRasterOpCode.esriROPNotXOrPen;
      display.SetSymbol((ISymbol)pSymbol);
      display.DrawRectangle(pGeo as IEnvelope);
      display.FinishDrawing();

      IEnvelope pEnv = pGeo as IEnvelope;
      // An empty envelope or any empty corner ends the method here, leaving _previousEnvelope null
      // (it was cleared by the press) and the search settings untouched.
      if (pEnv.IsEmpty || pEnv.UpperLeft.IsEmpty || pEnv.UpperRight.IsEmpty || pEnv.LowerLeft.IsEmpty || pEnv.LowerRight.IsEmpty)
      {
        pEnv = null;
        return;
      }

      // Copied before projection so the later erase uses map coordinates; projection below changes
      // pEnv in place.
      _previousEnvelope = pEnv.Envelope;

      // 4326 is the EPSG code for WGS 1984 geographic coordinates; boxes already in it are used as
      // drawn, and all others are projected in place.
      if (pEnv.SpatialReference.FactoryCode != 4326)
      {
        pEnv.Project(_wgs84GCS);
      }   
      // The search window is shown again before its controller's corner and confinement properties
      // are set.
      Extension.MasterVideoVM.MasterVideoVMController.ShowVideoSearchWindow();
      Extension.MasterVideoVM.MasterVideoVMController.VideoSearchController.UpperLeftBoundingBoxCoord = pEnv.UpperLeft;
      Extension.MasterVideoVM.MasterVideoVMController.VideoSearchController.UpperRightBoundingBoxCoord = pEnv.UpperRight;
      Extension.MasterVideoVM.MasterVideoVMController.VideoSearchController.LowerLeftBoundingBoxCoord = pEnv.LowerLeft;
      Extension.MasterVideoVM.MasterVideoVMController.VideoSearchController.LowerRightBoundingBoxCoord = pEnv.LowerRight;
      Extension.MasterVideoVM.MasterVideoVMController.VideoSearchController.IsVideoSearchConfinedToExtent = true;
      Extension.MasterVideoVM.MasterVideoVMController.VideoSearchController.IsVideoSearchConfinedToBoundingBox = true;
    }
  }
}
