using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    public partial class VideoMosaicController
    {
        /// <summary>
        /// Adds a layer of the mosaic dataset to the focus map once; RefreshMosaicDatasetLayers
        /// then redraws it as frames are added.
        /// </summary>
        public void AddMosaicDatasetLayerToArcMap()
        {
            if (_mosaicDataset == null || _mosaicLayer != null)
            {
                return;
            }

            IMosaicLayer mosaicLayer = new MosaicLayerClass();
            mosaicLayer.CreateFromMosaicDataset(_mosaicDataset);
            IMxDocument mxDocument = (IMxDocument)ArcMap.Application.Document;
            mxDocument.FocusMap.AddLayer(mosaicLayer);
            _mosaicLayer = mosaicLayer;
        }
    }
}
