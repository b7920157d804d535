// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geodatabase): only the members this project calls.
// Values that are set are kept and read back; there is no geodatabase or raster engine.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
  public interface IEnumDataset
  {
    void Reset();
    IDataset Next();
  }

  /// <summary>A list of datasets walked with Next; Next gives null past the end.</summary>
  public class EnumDatasetClass : IEnumDataset
  {
    private readonly List<IDataset> datasets;
    private int position;

    public EnumDatasetClass(IEnumerable<IDataset> datasets)
    {
      this.datasets = datasets.ToList();
    }

    public void Reset() { position = 0; }

    public IDataset Next() { return position < datasets.Count ? datasets[position++] : null; }
  }

  public interface IWorkspaceFactory2 : IWorkspaceFactory
  {
  }

  public interface IFieldEdit2 : IFieldEdit
  {
  }

  public interface IGeometryDefEdit
  {
    esriGeometryType GeometryType_2 { set; }
    ISpatialReference SpatialReference_2 { set; }
  }

  /// <summary>The host's field checker class; table names follow the same rules as field names.</summary>
  public class FieldCheckerClass : FieldChecker
  {
  }

  public interface IFeatureDatasetName2
  {
  }

  public interface IFeatureBuffer
  {
    IFields Fields { get; }
    IList<object> Value { get; }
    IGeometry Shape { get; set; }
    object get_Value(int index);
    void set_Value(int index, object value);
  }

  public interface IGeoDataset
  {
    ISpatialReference SpatialReference { get; }
    IEnvelope Extent { get; }
  }

  public interface ITemporaryDataset
  {
    void MakePermanent();
  }

  public enum rstPixelType
  {
    PT_U1 = 0,
    PT_U2 = 1,
    PT_U4 = 2,
    PT_UCHAR = 3,
    PT_CHAR = 4,
    PT_USHORT = 5,
    PT_SHORT = 6,
    PT_ULONG = 7,
    PT_LONG = 8,
    PT_FLOAT = 9,
    PT_DOUBLE = 10
  }

  public enum esriRasterCompressionType
  {
    esriRasterCompressionUncompressed = 0,
    esriRasterCompressionLZ77 = 1,
    esriRasterCompressionJPEG = 2,
    esriRasterCompressionJPEG2000 = 3,
    esriRasterCompressionLZW = 5,
    esriRasterCompressionPackBits = 4,
    esriRasterCompressionUnknown = 6
  }

  public interface IRaster
  {
    IPixelBlock CreatePixelBlock(IPnt size);
    void Read(IPnt topLeft, IPixelBlock block);
  }

  public interface IRasterProps
  {
    ISpatialReference SpatialReference { get; set; }
    int Width { get; set; }
    int Height { get; set; }
    IEnvelope Extent { get; set; }
    rstPixelType PixelType { get; set; }
    object NoDataValue { get; set; }
  }

  public interface IRasterDataset
  {
    string CompleteName { get; }
    IRaster CreateDefaultRaster();
  }

  public interface IRasterDataset2 : IRasterDataset
  {
    IRaster CreateFullRaster();
  }

  public interface IRasterDataset3 : IRasterDataset2
  {
  }

  public interface IRasterStorageDef
  {
    esriRasterCompressionType CompressionType { get; set; }
  }

  public interface IRasterStorageDef3 : IRasterStorageDef
  {
    int CompressionQuality { get; set; }
    bool Tiled { get; set; }
    int TileHeight { get; set; }
    int TileWidth { get; set; }
  }

  public class RasterStorageDefClass : IRasterStorageDef3
  {
    public esriRasterCompressionType CompressionType { get; set; }
    public int CompressionQuality { get; set; }
    public bool Tiled { get; set; }
    public int TileHeight { get; set; }
    public int TileWidth { get; set; }
  }

  public interface ISaveAs
  {
    IDataset SaveAs(string name, IWorkspace workspace, string format);
  }

  public interface ISaveAs2 : ISaveAs
  {
    IRasterDataset SaveAsRasterDataset(string name, IWorkspace workspace, string format, IRasterStorageDef storageDef);
  }
}
