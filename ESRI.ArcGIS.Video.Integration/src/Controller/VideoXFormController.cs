/*
 * Backs a video transform view with a bound info object and fills that object's raster layer
 * collection from the single-band raster layers in the current focus map. It also exposes a
 * command that opens a raster dataset dialog and writes the chosen dataset's file path back to the
 * same info object. Both paths write into VideoXFormInfo, so it has to be non-null before either
 * the refresh or the command runs.
 */
using System.Collections.ObjectModel;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Common.Logging;
using System.Windows.Input;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    public class VideoXFormController : AbstractNotifyPropertyChanged, IVideoXFormController
    {
        #region bound properites

        /// <summary>
        /// Target of every collection refresh and file-path update; the constructor sets it and the
        /// property can replace it.
        /// </summary>
        private IVideoXFormInfo videoXFormInfo;
        private ICommand openRasterLayerCommand = null;

        public VideoXFormController(IVideoXFormInfo info)
        {
            VideoXFormInfo = info;
        }

        // implementation of the VideoInfo binding
        public IVideoXFormInfo VideoXFormInfo
        {
            get { return videoXFormInfo; }
            set
            {
                var oldVal = videoXFormInfo;
                // Interfaces cannot overload !=, so this is a reference comparison: assigning the
                // same instance again raises no PropertyChanged.
                if(oldVal != value)
                {
                    videoXFormInfo = value;
                    OnPropertyChanged("VideoXFormInfo", oldVal, value);
                }
            }
        }

        #endregion bound properites


        #region instance methods

        /// <summary>
        /// Handler for the XFormInfo.RefreshRasterLayerCommand
        /// </summary>
        public void RefreshRasterLayerCollection()
        {
            // clear out all previous layerCollection entries
            VideoXFormInfo.RasterLayerCollection.Clear();
            var rasterLayerList = new ObservableCollection<IRasterLayer>();

            // The layers are read from ArcMap.Document's focus map at call time, so a refresh
            // reflects whichever map is active then.
            IMap focusMap = ArcMap.Document.FocusMap;
            IUID uid = new UIDClass();
            uid.Value = "{D02371C7-35F7-11D2-B1F2-00C04F8EDEFF}";
            // The UID limits which layer kinds the enumeration returns, and the final true makes
            // it recursive, so layers nested inside group layers are visited as well.
            IEnumLayer layers = focusMap.get_Layers((UID)uid, true);
            layers.Reset();
            ILayer layer = layers.Next();

            // Next returns null after the last layer; on an empty map the loop never runs and the
            // collection stays empty after the Clear above.
            while (layer != null)
            {
                if (layer is IRasterLayer)
                {
                    // consider only single-banded raster dataset
                    var rasterLayer = (IRasterLayer) layer;
                    // Multi-band rasters are skipped, so the collection only ever offers
                    // single-band layers, added in the map's enumeration order.
                    if (rasterLayer.BandCount == 1)
                    {
                        var UIRasterLayer = new UIRasterLayer
                        {
                            RasterLayer = rasterLayer
                        };

                        VideoXFormInfo.RasterLayerCollection.Add(UIRasterLayer);
                    }
                }
                layer = layers.Next();
            }
        }


        /// <summary>
        /// Run by OpenRasterLayerCommand; it changes only RasterFilePath and leaves
        /// RasterLayerCollection as it was.
        /// </summary>
        private void OpenRasterLayerGxDialog()
        {
            // open a gxdialog
            IRasterLayer rasterLayer = GeneralArcObjectsFunctions.OpenRasterLayerGxDialog("Open Raster Dataset");

            // When no layer comes back, the previously stored path is kept.
            if (rasterLayer != null)
            {
                VideoXFormInfo.RasterFilePath = rasterLayer.FilePath;
            }
        }

        #endregion instance methods

        #region logging

        private static readonly log4net.ILog log = ApplicationLog.GetLog(typeof (VideoXFormController));

        #endregion logging

        #region RelayCommand
        public ICommand OpenRasterLayerCommand
        {
            get
            {
                // Built on the first read and then reused, so every binding gets the same command
                // instance.
                if (openRasterLayerCommand == null)
                {
                    // The can-execute delegate always returns true, so the command is enabled
                    // whenever it is bound.
                    openRasterLayerCommand = new RelayCommand(() => OpenRasterLayerGxDialog(), () => CanOpenRasterLayerCommand());
                }

                return openRasterLayerCommand;
            }
        }

        private bool CanOpenRasterLayerCommand()
        {
            return true;
        }
        #endregion
    }
}
