// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Carto): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Carto
{
    public interface IActiveViewEvents_Event
    {
        event Action SelectionChanged;
    }

    /// <summary>A display that shows the map at a time or over a time extent.</summary>
    public interface ITimeDisplay
    {
        ITimeReference TimeReference { get; set; }
        ITimeValue TimeValue { get; set; }
    }

    public interface ITimeData
    {
        bool SupportsTime { get; }
        bool UseTime { get; set; }
    }

    public interface IMosaicLayer : ILayer
    {
        void CreateFromMosaicDataset(IMosaicDataset mosaicDataset);
    }

    /// <summary>A layer of a mosaic dataset; it keeps the dataset it was made from.</summary>
    public class MosaicLayerClass : IMosaicLayer
    {
        public string Name { get; set; }
        public bool Visible { get; set; }
        public IMosaicDataset MosaicDataset { get; private set; }

        public void CreateFromMosaicDataset(IMosaicDataset mosaicDataset) { MosaicDataset = mosaicDataset; }
    }

    public interface IPageLayout
    {
    }

    public interface ISelection
    {
    }

    /// <summary>The features selected in a map, walked with Next; Next gives null past the end.</summary>
    public class FeatureSelectionClass : ISelection, IEnumFeature, IEnumFeatureSetup
    {
        private readonly List<IFeature> features;
        private int position;

        public FeatureSelectionClass() : this(Enumerable.Empty<IFeature>())
        {
        }

        public FeatureSelectionClass(IEnumerable<IFeature> features)
        {
            this.features = features.ToList();
        }

        public int Count { get { return features.Count; } }
        public bool AllFields { get; set; }

        public void Reset() { position = 0; }

        public IFeature Next() { return position < features.Count ? features[position++] : null; }
    }
}
