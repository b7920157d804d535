// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Display): only the members this project calls.
// Values that are set are kept and read back; there is no drawing.
using System;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Display
{
  public struct tagRECT
  {
    public int left;
    public int top;
    public int right;
    public int bottom;
  }

  public enum esriSimpleLineStyle
  {
    esriSLSSolid = 0,
    esriSLSDash = 1,
    esriSLSDot = 2,
    esriSLSDashDot = 3,
    esriSLSDashDotDot = 4,
    esriSLSNull = 5,
    esriSLSInsideFrame = 6
  }

  public enum esriSimpleMarkerStyle
  {
    esriSMSCircle = 0,
    esriSMSSquare = 1,
    esriSMSCross = 2,
    esriSMSX = 3,
    esriSMSDiamond = 4
  }

  public enum esriSimpleFillStyle
  {
    esriSFSSolid = 0,
    esriSFSNull = 1,
    esriSFSHollow = 1
  }

  public enum esriArrowMarkerStyle
  {
    esriAMSPlain = 0
  }

  public enum esriMaskStyle
  {
    esriMSNone = 0,
    esriMSHalo = 1
  }

  public interface IColor
  {
    int RGB { get; set; }
    byte Transparency { get; set; }
    bool NullColor { get; set; }
  }

  public interface IRgbColor : IColor
  {
    int Red { get; set; }
    int Green { get; set; }
    int Blue { get; set; }
  }

  /// <summary>
  /// RGB packs red in the low byte, then green, then blue; the components and RGB stay in step.
  /// </summary>
  public class RgbColorClass : IRgbColor
  {
    public int RGB { get; set; }
    public byte Transparency { get; set; }
    public bool NullColor { get; set; }

    public int Red
    {
      get { return RGB & 0xFF; }
      set { RGB = (RGB & ~0xFF) | (value & 0xFF); }
    }

    public int Green
    {
      get { return (RGB >> 8) & 0xFF; }
      set { RGB = (RGB & ~0xFF00) | ((value & 0xFF) << 8); }
    }

    public int Blue
    {
      get { return (RGB >> 16) & 0xFF; }
      set { RGB = (RGB & ~0xFF0000) | ((value & 0xFF) << 16); }
    }
  }

  public interface ISymbol
  {
    void SetupDC(int hDC, ITransformation transformation);
    void Draw(IGeometry geometry);
    void ResetDC();
    esriRasterOpCode ROP2 { get; set; }
  }

  public interface ITransformation
  {
  }

  public interface IMarkerSymbol
  {
    double Size { get; set; }
    IColor Color { get; set; }
    double Angle { get; set; }
    double XOffset { get; set; }
    double YOffset { get; set; }
  }

  public interface ILineSymbol
  {
    double Width { get; set; }
    IColor Color { get; set; }
  }

  public interface IFillSymbol
  {
    IColor Color { get; set; }
    ILineSymbol Outline { get; set; }
  }

  /// <summary>Base of the stand-in symbols: the host draws them, so drawing is refused here.</summary>
  public abstract class SymbolBase : ISymbol
  {
    /// <summary>
    /// SetupDC and Draw throw in this stub, where the host's symbols draw to the device context.
    /// ROP2 is only stored.
    /// </summary>
    public void SetupDC(int hDC, ITransformation transformation)
    {
      throw new NotSupportedException("Drawing symbols needs the host.");
    }

    public void Draw(IGeometry geometry)
    {
      throw new NotSupportedException("Drawing symbols needs the host.");
    }

    public esriRasterOpCode ROP2 { get; set; }

    public void ResetDC()
    {
    }
  }

  public interface IArrowMarkerSymbol : IMarkerSymbol
  {
    double Length { get; set; }
    double Width { get; set; }
    esriArrowMarkerStyle Style { get; set; }
  }

  public class ArrowMarkerSymbolClass : SymbolBase, IArrowMarkerSymbol
  {
    public double Size { get; set; }
    public IColor Color { get; set; }
    public double Angle { get; set; }
    public double XOffset { get; set; }
    public double YOffset { get; set; }
    public double Length { get; set; }
    public double Width { get; set; }
    public esriArrowMarkerStyle Style { get; set; }
  }

  public interface ISimpleMarkerSymbol : IMarkerSymbol
  {
    esriSimpleMarkerStyle Style { get; set; }
    bool Outline { get; set; }
    IColor OutlineColor { get; set; }
    double OutlineSize { get; set; }
  }

  public class SimpleMarkerSymbolClass : SymbolBase, ISimpleMarkerSymbol
  {
    public double Size { get; set; }
    public IColor Color { get; set; }
    public double Angle { get; set; }
    public double XOffset { get; set; }
    public double YOffset { get; set; }
    public esriSimpleMarkerStyle Style { get; set; }
    public bool Outline { get; set; }
    public IColor OutlineColor { get; set; }
    public double OutlineSize { get; set; }
  }

  public interface ISimpleLineSymbol : ILineSymbol
  {
    esriSimpleLineStyle Style { get; set; }
  }

  public class SimpleLineSymbolClass : SymbolBase, ISimpleLineSymbol
  {
    public double Width { get; set; }
    public IColor Color { get; set; }
    public esriSimpleLineStyle Style { get; set; }
  }

  public interface ISimpleFillSymbol : IFillSymbol
  {
    esriSimpleFillStyle Style { get; set; }
  }

  public class SimpleFillSymbolClass : SymbolBase, ISimpleFillSymbol
  {
    public IColor Color { get; set; }
    public ILineSymbol Outline { get; set; }
    public esriSimpleFillStyle Style { get; set; }
  }

  public interface IMultiLayerMarkerSymbol : IMarkerSymbol
  {
    int LayerCount { get; }
    void AddLayer(IMarkerSymbol markerLayer);
    IMarkerSymbol get_Layer(int index);
  }

  public interface IMask
  {
    esriMaskStyle MaskStyle { get; set; }
    double MaskSize { get; set; }
    IFillSymbol MaskSymbol { get; set; }
  }

  public class MultiLayerMarkerSymbolClass : SymbolBase, IMultiLayerMarkerSymbol, IMask
  {
    private readonly System.Collections.Generic.List<IMarkerSymbol> layers = new System.Collections.Generic.List<IMarkerSymbol>();

    public double Size { get; set; }
    public IColor Color { get; set; }
    public double Angle { get; set; }
    public double XOffset { get; set; }
    public double YOffset { get; set; }
    public int LayerCount { get { return layers.Count; } }

    public void AddLayer(IMarkerSymbol markerLayer)
    {
      layers.Insert(0, markerLayer);
    }

    public IMarkerSymbol get_Layer(int index)
    {
      return layers[index];
    }

    public esriMaskStyle MaskStyle { get; set; }
    public double MaskSize { get; set; }
    public IFillSymbol MaskSymbol { get; set; }
  }
}
