// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Framework): only the members this project calls.
namespace ESRI.ArcGIS.Framework
{
  public interface IDocument
  {
    string Title { get; }
    IApplication Parent { get; }
    ICommandBars CommandBars { get; }
  }

  public interface IApplication
  {
    string Name { get; }
    int hWnd { get; }
    IDocument Document { get; }
    ICommandItem CurrentTool { get; set; }
    ESRI.ArcGIS.esriSystem.IExtension FindExtensionByName(string extensionName);
    object FindExtensionByCLSID(ESRI.ArcGIS.esriSystem.UID extensionCLSID);
  }
}
