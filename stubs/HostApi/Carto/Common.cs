// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Carto): only the members this project calls.
// Maps keep the layers added to them and layers keep what is set on them; there is no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
  public enum esriViewDrawPhase
  {
    esriViewNone = 0,
    esriViewBackground = 1,
    esriViewGeography = 2,
    esriViewGeoSelection = 4,
    esriViewGraphics = 8,
    esriViewGraphicSelection = 16,
    esriViewForeground = 32
  }

  public interface ILayer
  {
    string Name { get; set; }
    bool Visible { get; set; }
  }

  public interface IEnumLayer
  {
    void Reset();
    ILayer Next();
  }

  /// <summary>A list of layers walked with Next; Next gives null past the end.</summary>
  public class EnumLayerClass : IEnumLayer
  {
    private readonly List<ILayer> layers;
    private int position;

    public EnumLayerClass(IEnumerable<ILayer> layers)
    {
      this.layers = layers.ToList();
    }

    public void Reset() { position = 0; }

    public ILayer Next() { return position < layers.Count ? layers[position++] : null; }
  }

  public interface IRasterLayer : ILayer
  {
    string FilePath { get; }
    int BandCount { get; }
    IRaster Raster { get; }
    void CreateFromDataset(IRasterDataset rasterDataset);
  }

  /// <summary>A raster layer keeps the dataset it was made from; reading the raster needs the engine.</summary>
  public class RasterLayerClass : IRasterLayer
  {
    public string Name { get; set; }
    public bool Visible { get; set; }
    public string FilePath { get; set; }
    public IRasterDataset RasterDataset { get; private set; }
    public int BandCount { get; set; }
    public IRaster Raster { get { return RasterDataset == null ? null : RasterDataset.CreateDefaultRaster(); } }

    public void CreateFromDataset(IRasterDataset rasterDataset)
    {
      RasterDataset = rasterDataset;
      IDataset dataset = rasterDataset as IDataset;
      if (dataset != null && dataset.FullName is IDatasetName)
      {
        IDatasetName datasetName = (IDatasetName)dataset.FullName;
        Name = datasetName.Name;
        FilePath = datasetName.WorkspaceName == null ? datasetName.Name : System.IO.Path.Combine(datasetName.WorkspaceName.PathName, datasetName.Name);
      }
    }
  }

  public interface IFeatureLayer : ILayer
  {
    IFeatureClass FeatureClass { get; set; }
  }

  public class FeatureLayerClass : IFeatureLayer
  {
    public string Name { get; set; }
    public bool Visible { get; set; }
    public IFeatureClass FeatureClass { get; set; }
  }

  /// <summary>Layers in a map are indexed by the interface id they must carry and whether to recurse.</summary>
  public class LayersIndex
  {
    private readonly MapClass map;

    internal LayersIndex(MapClass map)
    {
      this.map = map;
    }

    public IEnumLayer this[UID uid, bool recursive]
    {
      get { return map.get_Layers(uid, recursive); }
    }
  }

  public interface IMap
  {
    string Name { get; set; }
    ISpatialReference SpatialReference { get; set; }
    esriUnits MapUnits { get; set; }
    int LayerCount { get; }
    int SelectionCount { get; }
    ISelection FeatureSelection { get; set; }
    LayersIndex Layers { get; }
    ILayer get_Layer(int index);
    IEnumLayer get_Layers(UID uid, bool recursive);
    void AddLayer(ILayer layer);
    void DeleteLayer(ILayer layer);
  }

  public interface IBasicMap
  {
    void AddLayer(ILayer layer);
  }

  public interface IActiveView
  {
    IEnvelope Extent { get; set; }
    IMap FocusMap { get; }
    IScreenDisplay ScreenDisplay { get; }
    tagRECT ExportFrame { get; }
    void Refresh();
    void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope);
    void Output(int hDC, int dpi, ref tagRECT pixelBounds, IEnvelope visibleBounds, ITrackCancel trackCancel);
  }

  /// <summary>
  /// A map: keeps its layers in drawing order (the last added on top, at index 0), its spatial
  /// reference, units and extent. Redraws are counted, not drawn; output needs the host.
  /// </summary>
  public class MapClass : IMap, IBasicMap, IActiveView, IActiveViewEvents_Event
  {
    private readonly List<ILayer> layers = new List<ILayer>();
    private ISelection featureSelection = new FeatureSelectionClass();

    public event Action SelectionChanged;

    public IScreenDisplay ScreenDisplay { get; } = new ScreenDisplayClass();

    public int SelectionCount { get { return ((FeatureSelectionClass)featureSelection).Count; } }

    /// <summary>The selected features; setting a new selection raises SelectionChanged.</summary>
    public ISelection FeatureSelection
    {
      get { return featureSelection; }
      set
      {
        featureSelection = value;
        var handler = SelectionChanged;
        if (handler != null) handler();
      }
    }

    public MapClass()
    {
      Layers = new LayersIndex(this);
    }

    public string Name { get; set; }
    public ISpatialReference SpatialReference { get; set; }
    public esriUnits MapUnits { get; set; }
    public int LayerCount { get { return layers.Count; } }
    public LayersIndex Layers { get; private set; }
    public IEnvelope Extent { get; set; }
    public IMap FocusMap { get { return this; } }
    public tagRECT ExportFrame { get; set; }
    public int RefreshCount { get; private set; }

    public ILayer get_Layer(int index)
    {
      return layers[index];
    }

    /// <summary>Layers carrying the layer interface whose id is given (all layers when uid is null).</summary>
    public IEnumLayer get_Layers(UID uid, bool recursive)
    {
      if (uid == null)
      {
        return new EnumLayerClass(layers);
      }
      Guid id = new Guid((string)uid.Value);
      Type wanted = LayerInterfaceIds.Where(p => p.Value == id).Select(p => p.Key).FirstOrDefault();
      return new EnumLayerClass(layers.Where(l => wanted != null && wanted.IsInstanceOfType(l)));
    }

    private static readonly Dictionary<Type, Guid> LayerInterfaceIds = new Dictionary<Type, Guid>
    {
      { typeof(IRasterLayer), new Guid("{D02371C7-35F7-11D2-B1F2-00C04F8EDEFF}") },
      { typeof(IFeatureLayer), new Guid("{40A9E885-5533-11d0-98BE-00805F7CED21}") }
    };

    public void AddLayer(ILayer layer)
    {
      layers.Insert(0, layer);
    }

    public void DeleteLayer(ILayer layer)
    {
      layers.Remove(layer);
    }

    public void Refresh()
    {
      RefreshCount++;
    }

    public void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope)
    {
      RefreshCount++;
    }

    public void Output(int hDC, int dpi, ref tagRECT pixelBounds, IEnvelope visibleBounds, ITrackCancel trackCancel)
    {
      throw new NotSupportedException("Drawing a map needs the host.");
    }
  }

  public interface IFeatureRenderer
  {
  }

  public interface ISimpleRenderer
  {
    ISymbol Symbol { get; set; }
    string Description { get; set; }
    string Label { get; set; }
  }

  public class SimpleRendererClass : ISimpleRenderer, IFeatureRenderer
  {
    public ISymbol Symbol { get; set; }
    public string Description { get; set; }
    public string Label { get; set; }
  }

  public interface ILayerFactoryHelper
  {
    IEnumLayer CreateLayersFromName(IName name);
  }

  /// <summary>Makes a layer for what a name opens: a feature layer for a feature class, a raster layer for a raster dataset.</summary>
  public class LayerFactoryHelperClass : ILayerFactoryHelper
  {
    public IEnumLayer CreateLayersFromName(IName name)
    {
      object opened = name.Open();
      List<ILayer> layers = new List<ILayer>();
      if (opened is IFeatureClass)
      {
        IFeatureClass featureClass = (IFeatureClass)opened;
        layers.Add(new FeatureLayerClass { FeatureClass = featureClass, Name = featureClass.AliasName, Visible = true });
      }
      else if (opened is IRasterDataset)
      {
        RasterLayerClass rasterLayer = new RasterLayerClass { Visible = true };
        rasterLayer.CreateFromDataset((IRasterDataset)opened);
        layers.Add(rasterLayer);
      }
      return new EnumLayerClass(layers);
    }
  }
}
