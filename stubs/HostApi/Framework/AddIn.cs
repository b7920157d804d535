// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Framework): only the members this project calls.
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
  public interface IDockableWindow
  {
    void Show(bool show);
  }

  /// <summary>A window the host docks; it keeps whether it is shown.</summary>
  public class DockableWindowClass : IDockableWindow
  {
    public bool Visible { get; private set; }

    public void Show(bool show)
    {
      Visible = show;
    }
  }

  public interface IDockableWindowManager
  {
    IDockableWindow GetDockableWindow(UID id);
  }

  /// <summary>A library that runs threads of its own and is told when the host shuts down.</summary>
  public interface IDllThreadManager
  {
    void OnShutdown();
  }

  public interface IMultiThreadedApplication
  {
    void RegisterThreadManager(IDllThreadManager threadManager);
  }
}
