// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Output): only the members this project calls.
// Exporters keep their settings; exporting draws, which needs the host.
using System;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Output
{
  public interface IExport
  {
    string ExportFileName { get; set; }
    double Resolution { get; set; }
    IEnvelope PixelBounds { get; set; }
    int StartExporting();
    void FinishExporting();
    void Cleanup();
  }

  public abstract class ExportBase : IExport
  {
    public string ExportFileName { get; set; }
    public double Resolution { get; set; }
    public IEnvelope PixelBounds { get; set; }

    public int StartExporting()
    {
      throw new NotSupportedException("Exporting needs the host's drawing.");
    }

    public void FinishExporting()
    {
      throw new NotSupportedException("Exporting needs the host's drawing.");
    }

    public void Cleanup()
    {
    }
  }

  public class ExportBMPClass : ExportBase
  {
  }

  public class ExportGIFClass : ExportBase
  {
  }

  public class ExportJPEGClass : ExportBase
  {
  }

  public class ExportPNGClass : ExportBase
  {
  }

  public class ExportTIFFClass : ExportBase
  {
  }
}
