// Stand-in for the desktop GIS host API (ESRI.ArcGIS.ArcMapUI): only the members this project calls.
// A document keeps its map, its active view, its command bars and the handlers of its events.
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.ArcMapUI
{
    /// <summary>A view of the table of contents; refreshing it redraws the host's list.</summary>
    public interface IContentsView
    {
        void Refresh(object item);
    }

    public class ContentsViewClass : IContentsView
    {
        public int RefreshCount { get; private set; }

        public void Refresh(object item) { RefreshCount++; }
    }

    /// <summary>The map document; a new one shows a new map in its active view.</summary>
    public class MxDocumentClass : IMxDocument, IDocument, IDocumentEvents_Event
    {
        public event Action OpenDocument;
        public event Action CloseDocument;

        public MxDocumentClass()
        {
            var map = new MapClass();
            FocusMap = map;
            ActiveView = map;
        }

        public IMap FocusMap { get; set; }
        public IActiveView ActiveView { get; set; }
        public IContentsView[] ContentsView { get; } = { new ContentsViewClass() };
        public string Title { get; set; }
        public IApplication Parent { get; set; }
        public ICommandBars CommandBars { get; } = new CommandBarsClass();
        public int UpdateContentsCount { get; private set; }

        public void UpdateContents() { UpdateContentsCount++; }
    }
}
