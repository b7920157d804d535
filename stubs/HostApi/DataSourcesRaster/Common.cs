// Stand-in for the desktop GIS host API (ESRI.ArcGIS.DataSourcesRaster): only the members this project calls.
// Function arguments and names keep what is set on them; building function rasters needs the host's raster engine.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesRaster
{
  public enum esriRasterClippingType
  {
    esriRasterClippingOutside = 1,
    esriRasterClippingInside = 2
  }

  public interface IRasterFunction
  {
    string Name { get; }
  }

  public class ClipFunctionClass : IRasterFunction
  {
    public string Name { get { return "Clip"; } }
  }

  public interface IClipFunctionArguments
  {
    object Raster { get; set; }
    esriRasterClippingType ClippingType { get; set; }
    IGeometry ClippingGeometry { get; set; }
  }

  public class ClipFunctionArgumentsClass : IClipFunctionArguments
  {
    public object Raster { get; set; }
    public esriRasterClippingType ClippingType { get; set; }
    public IGeometry ClippingGeometry { get; set; }
  }

  public interface IFunctionRasterDatasetName
  {
    string FullName { get; set; }
  }

  public class FunctionRasterDatasetNameClass : IFunctionRasterDatasetName, IName
  {
    public string FullName { get; set; }

    public object Open()
    {
      throw NoEngine.Error("FunctionRasterDatasetName.Open");
    }
  }

  public interface IFunctionRasterDataset
  {
    IName FullName { get; set; }
    void Init(IRasterFunction function, object functionArguments);
  }

  public class FunctionRasterDatasetClass : IFunctionRasterDataset, IRasterDataset3, ITemporaryDataset
  {
    public IName FullName { get; set; }
    public string CompleteName { get { IFunctionRasterDatasetName name = FullName as IFunctionRasterDatasetName; return name == null ? null : name.FullName; } }
    public IRasterFunction Function { get; private set; }
    public object FunctionArguments { get; private set; }

    /// <summary>
    /// This only stores the function and its arguments. In the host, Init sets up the function
    /// raster, while here the raster calls below throw.
    /// </summary>
    public void Init(IRasterFunction function, object functionArguments)
    {
      Function = function;
      FunctionArguments = functionArguments;
    }

    public void MakePermanent()
    {
      throw NoEngine.Error("ITemporaryDataset.MakePermanent");
    }

    public IRaster CreateDefaultRaster()
    {
      throw NoEngine.Error("IRasterDataset.CreateDefaultRaster");
    }

    public IRaster CreateFullRaster()
    {
      throw NoEngine.Error("IRasterDataset2.CreateFullRaster");
    }
  }
}
