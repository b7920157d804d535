/*
 * Map tool that lets the user click a map location and shows it on every open video whose
 * footprint contains it. Activating the tool turns on marking mode and the graphics cursor for all
 * videos in the extension's master view model, and deactivating it turns both off. Each click
 * converts the screen pixel to a map point and tests that point against each video's four frame
 * corners. Errors raised during a click are logged, not thrown.
 */
using System;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using log4net;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using ESRI.ArcGIS.Video.Integration.Controller;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
  public class DisplayMapPointOnVideoTool : Tool
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(DisplayMapPointOnVideoTool));  
    /// <summary>
    /// Tracks whether the tool is active; it is set before being passed to Activate and
    /// EnableDisplayGeometryOnMapAndVideoCursor.
    /// </summary>
    private bool IsActivated = false;
    protected  FullMotionVideoExtension Extension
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
      IsActivated = false;
      EnableDisplayGeometryOnMapAndVideoCursor(IsActivated);
      Activate(IsActivated);
      return base.OnDeactivate();
    }

    protected override void OnActivate()
    {
      base.OnActivate();
      IsActivated = true;
      Activate(IsActivated);
      EnableDisplayGeometryOnMapAndVideoCursor(IsActivated);
      
    }

    /// <summary>
    /// Every video's controller is cast to VideoDigitizingController, so a controller of any other
    /// type makes the cast throw InvalidCastException.
    /// </summary>
    private void EnableDisplayGeometryOnMapAndVideoCursor(bool value)
    {
      foreach (VideoItemVM videoitem in Extension.MasterVideoVM.Videos)
      {
        VideoDigitizingController controller = (VideoDigitizingController)videoitem.VideoItem.VideoDigitizingController;
        controller.EnableDisplayGraphicsCursor = value;
      }
    }

    protected override void OnMouseDown(MouseEventArgs arg)
    {
      try
      {
        // Marking is re-enabled on every click, and this happens before the null check, so it
        // still takes effect when a click carries no event arguments.
        Activate(true);
        if(arg == null)
        {
          return;
        }
        // The click's pixel position is converted to map units through the active view's display
        // transformation.
        IPoint mapPoint1 = ((IMxDocument)ArcMap.Application.Document).ActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(arg.X, arg.Y);
       
        foreach (VideoItemVM videoitem in Extension.MasterVideoVM.Videos)
        {
          // Videos whose footprint is missing or does not have exactly four corners are skipped; a
          // point that falls inside several footprints is sent to each of them.
          if (videoitem.FrameCorners != null && videoitem.FrameCorners.Length == 4)
          {
            if (GeneralArcObjectsFunctions.DoesPolygonGeometryContainPointGeometry(mapPoint1, videoitem.FrameCorners))
            {
              videoitem.VideoItem.VideoDigitizingController.DisplayMapGeometryOnVideo(mapPoint1.X, mapPoint1.Y);
            }
          }
        }      
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
      }
    }

    /// <summary>
    /// Lets the user drag a rubber-band rectangle, draws it as a hollow outline 2 wide with red and
    /// green set to 255, then shows its bounds in a message box in the order xmin, xmax, ymin,
    /// ymax; for example, a box from (10, 20) to (30, 40) shows "10, 30, 20, 40".
    /// </summary>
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
      display.SetSymbol((ISymbol)pSymbol);
      display.DrawRectangle(pGeo as IEnvelope);
      display.FinishDrawing();

      IEnvelope pEnv = pGeo as IEnvelope;
      double xmin, ymin, xmax, ymax;
      pEnv.QueryCoords(out xmin, out ymin, out xmax, out ymax);

      System.Windows.MessageBox.Show(xmin.ToString() + ", " + xmax.ToString() + ", " + ymin.ToString() + ", " + ymax.ToString());
    }
    
    
    /// <summary>
    /// Sets IsMarkingEnabled on every video's digitizing controller to the given flag; when no
    /// videos are loaded, it does nothing.
    /// </summary>
    private void Activate(bool isActivated)
    {
      foreach (VideoItemVM videoitem in Extension.MasterVideoVM.Videos)
      {
        if (isActivated)
        {
          videoitem.VideoItem.VideoDigitizingController.IsMarkingEnabled = true; 
        }
        else
        {
          videoitem.VideoItem.VideoDigitizingController.IsMarkingEnabled = false;
        }
      }
    }
  }
}
