// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Framework): only the members this project calls.
// The application keeps what is set on it and the extensions added to it; command bars keep the
// command items added to them and find them by id.
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
    public interface ICommandItem
    {
        UID ID { get; }
    }

    public class CommandItemClass : ICommandItem
    {
        public UID ID { get; set; }
    }

    public interface ICommandBars
    {
        ICommandItem Find(object identifier, bool noRecurse, bool noCreate);
    }

    /// <summary>
    /// The running application: it keeps its document, its current tool, its extensions, the
    /// dockable windows docked under their IDs and the thread managers registered with it.
    /// </summary>
    public class ApplicationClass : IApplication, ESRI.ArcGIS.ArcMapUI.IMxApplication, IDockableWindowManager, IMultiThreadedApplication
    {
        private readonly List<IExtension> extensions = new List<IExtension>();
        private readonly Dictionary<object, object> extensionsByCLSID = new Dictionary<object, object>();
        private readonly Dictionary<object, IDockableWindow> dockableWindows = new Dictionary<object, IDockableWindow>();

        public string Name { get; set; }
        public int hWnd { get; set; }
        public IDocument Document { get; set; }
        public ICommandItem CurrentTool { get; set; }

        public void AddExtension(IExtension extension) { extensions.Add(extension); }

        public void AddExtension(UID extensionCLSID, object extension) { extensionsByCLSID[extensionCLSID.Value] = extension; }

        public IExtension FindExtensionByName(string extensionName)
        {
            return extensions.FirstOrDefault(e => e.Name == extensionName);
        }

        public object FindExtensionByCLSID(UID extensionCLSID)
        {
            object extension;
            return extensionsByCLSID.TryGetValue(extensionCLSID.Value, out extension) ? extension : null;
        }

        public IList<IDllThreadManager> ThreadManagers { get; } = new List<IDllThreadManager>();

        public void RegisterThreadManager(IDllThreadManager threadManager) { ThreadManagers.Add(threadManager); }

        /// <summary>The host docks an add-in's window under the ID that the add-in declares.</summary>
        public void AddDockableWindow(string id, IDockableWindow window) { dockableWindows[id] = window; }

        public IDockableWindow GetDockableWindow(UID id)
        {
            IDockableWindow window;
            return dockableWindows.TryGetValue(id.Value, out window) ? window : null;
        }
    }

    public class CommandBarsClass : ICommandBars
    {
        private readonly List<ICommandItem> items = new List<ICommandItem>();

        public void Add(ICommandItem item) { items.Add(item); }

        /// <summary>The item whose id has the value of the given id, or null.</summary>
        public ICommandItem Find(object identifier, bool noRecurse, bool noCreate)
        {
            UID id = identifier as UID;
            object value = id != null ? id.Value : identifier;
            return items.FirstOrDefault(item => item.ID != null && object.Equals(item.ID.Value, value));
        }
    }
}
