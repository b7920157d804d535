/*
 * Add-in entry point that records the host hooks it is given, so that other code can fetch the
 * running application by interface. The first instance to initialize becomes the shared static
 * manager and owns the hook list; later instances only add hooks that list does not already hold.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using ESRI.ArcGIS.Desktop.AddIns;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin.Internal
{
  [DebuggerNonUserCode()]
  [StartupObject()]
  public sealed class AddInStartupObject : AddInEntryPoint
  {
    static AddInStartupObject _sAddInHostManager; 
    List<object> m_addinHooks;

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public AddInStartupObject()
    { 
    }

    [DebuggerNonUserCode()]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected override bool Initialize(object hook)
    {
      bool firstTime = (_sAddInHostManager == null);
      if (firstTime)
      {
        _sAddInHostManager = this;
        m_addinHooks = new List<object>();
        m_addinHooks.Add(hook);
      }
      else if (!_sAddInHostManager.m_addinHooks.Contains(hook))
      {
        _sAddInHostManager.m_addinHooks.Add(hook);
      }
      // Returns true only for the call that set the manager; a hook that is already stored is not
      // added twice.
      return firstTime;
    }

    [DebuggerNonUserCode()]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    protected override void Shutdown()
    { 
      // Clears the static manager whichever instance shuts down, so GetHook returns null
      // afterwards.
      _sAddInHostManager = null; 
      m_addinHooks = null;
    }

    [DebuggerNonUserCode()]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    internal static T GetHook<T>() where T: class
    {
      // Returns the first stored hook, in insertion order, that is a T; returns null before
      // Initialize, after Shutdown, or when no hook matches.
      if (_sAddInHostManager != null)
      {
        foreach (object item in _sAddInHostManager.m_addinHooks)
        {
          if (item is T)
          {
            return (item as T);
          }
        }
      }
      return null;
    }

    public static AddInStartupObject GetThis()
    { 
      return _sAddInHostManager;
    }
  }
}
