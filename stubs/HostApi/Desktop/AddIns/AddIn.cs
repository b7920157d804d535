// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Desktop.AddIns): only the members this project calls, and the calls the host makes into an add-in.
using System;
using System.IO;

namespace ESRI.ArcGIS.Desktop.AddIns
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class StartupObjectAttribute : Attribute
  {
  }

  public abstract class AddInEntryPoint
  {
    protected virtual bool Initialize(object hook)
    {
      return false;
    }

    protected virtual void Shutdown()
    {
    }

    /// <summary>The host hands the add-in its application object.</summary>
    public bool HostInitialize(object hook)
    {
      return Initialize(hook);
    }

    /// <summary>The host unloads the add-in.</summary>
    public void HostShutdown()
    {
      Shutdown();
    }
  }

  public enum ExtensionState
  {
    Disabled,
    Enabled
  }

  public abstract class Extension
  {
    public ExtensionState State { get; private set; }

    protected virtual void OnStartup()
    {
    }

    protected virtual void OnShutdown()
    {
    }

    protected virtual void OnSave(Stream outStrm)
    {
    }

    protected virtual void OnLoad(Stream inStrm)
    {
    }

    protected virtual bool OnSetState(ExtensionState state)
    {
      State = state;
      return true;
    }

    /// <summary>The host switches the extension on or off.</summary>
    public bool HostSetState(ExtensionState state)
    {
      return OnSetState(state);
    }

    /// <summary>The host saves the map document; the extension writes its part to the stream.</summary>
    public void HostSave(Stream outStrm)
    {
      OnSave(outStrm);
    }

    /// <summary>The host opens a map document; the extension reads back its part.</summary>
    public void HostLoad(Stream inStrm)
    {
      OnLoad(inStrm);
    }
  }

  public abstract class Button
  {
    public bool Enabled { get; protected set; }

    protected virtual void OnClick()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    /// <summary>The host polls the button before drawing it.</summary>
    public void HostUpdate()
    {
      OnUpdate();
    }
  }

  public class MouseEventArgs : EventArgs
  {
    public MouseEventArgs(int x, int y)
    {
      X = x;
      Y = y;
    }

    public int X { get; private set; }

    public int Y { get; private set; }
  }

  public abstract class Tool
  {
    public bool Enabled { get; protected set; }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnActivate()
    {
    }

    protected virtual bool OnDeactivate()
    {
      return true;
    }

    protected virtual void OnMouseDown(MouseEventArgs arg)
    {
    }

    /// <summary>The host polls the tool before drawing it.</summary>
    public void HostUpdate()
    {
      OnUpdate();
    }
  }

  public abstract class DockableWindow
  {
    protected virtual IntPtr OnCreateChild()
    {
      return IntPtr.Zero;
    }

    protected virtual void Dispose(bool disposing)
    {
    }
  }
}
