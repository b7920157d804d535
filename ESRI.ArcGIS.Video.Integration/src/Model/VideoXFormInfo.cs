/*
 * Holds the elevation settings for video transform accuracy. AccuracyElevationType selects the
 * mode, ElevationConstant serves the constant mode, and the raster file path, chosen raster layer
 * and list of raster layers serve the raster or DTED mode. Each setter captures the old value and
 * passes the property name with old and new values to the base OnPropertyChanged. The indexer
 * validates RasterFilePath by opening the file and requiring a single band.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.GvPar;
using System.IO;
using System;

namespace ESRI.ArcGIS.Video.Integration.Model
{
    public class VideoXFormInfo : AbstractNotifyPropertyChanged, IVideoXFormInfo, IDataErrorInfo
    {
        private static readonly log4net.ILog
           log = ESRI.ArcGIS.Video.Common.Logging.ApplicationLog.GetLog(typeof(VideoXFormInfo));

        #region Properties

        private AccuracyElevationType accuracyElevationType;

        public AccuracyElevationType AccuracyElevationType
        {
            get { return accuracyElevationType; }
            set { var oldValue = accuracyElevationType; accuracyElevationType = value; base.OnPropertyChanged("AccuracyElevationType", oldValue, value); }
        }

        #region Accuracy Elevation = Constant

        private int elevationConstant;

        public int ElevationConstant
        {
            get { return elevationConstant; }
            set { var oldValue = elevationConstant; elevationConstant = value; base.OnPropertyChanged("ElevationConstant", oldValue, value); }
        }

        #endregion

        #region Accuracy Elevation = Raster or DTED

        private string rasterFilePath;
        /// <summary>
        /// RasterFilePath is for display - IRasterLayer or DTED is for calculations
        /// </summary>
        public string RasterFilePath
        {
            get { return rasterFilePath; }
            set 
            { 
                var oldValue = rasterFilePath; 
                rasterFilePath = value;

                base.OnPropertyChanged("RasterFilePath", oldValue, value); 
            }
        }

        /// <summary>
        /// This must equal the name the RasterFilePath setter passes, since the indexer matches
        /// columnName against this field.
        /// </summary>
        private string rasterFilePathPropertyName = "RasterFilePath";
        private UIRasterLayer rasterMapLayer;

        public UIRasterLayer RasterMapLayer
        {
            get { return rasterMapLayer; }
            set
            {
                var oldValue = rasterMapLayer;
                rasterMapLayer = value;

                base.OnPropertyChanged("RasterMapLayer", oldValue, value);
            }
        }

        /// <summary>
        /// Assigning a new collection raises RasterLayerCollection, while adds and removes inside
        /// an existing collection are signalled by the ObservableCollection itself.
        /// </summary>
        private ObservableCollection<UIRasterLayer> rasterLayerCollection;

        public ObservableCollection<UIRasterLayer> RasterLayerCollection
        {
            get { return rasterLayerCollection; }
            set
            {
                var oldValue = rasterLayerCollection;
                rasterLayerCollection = value;
                base.OnPropertyChanged("RasterLayerCollection", oldValue, value);
            }
        }      

        #endregion

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Always null; only the indexer reports errors.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Only RasterFilePath is checked. Null is returned for every other column and for a usable
        /// file.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string errorMessage = null;
                if (columnName == rasterFilePathPropertyName)
                {
                    try
                    {
                        // A null, empty or whitespace-only path counts as valid, so a blank field
                        // shows no error.
                        if (string.IsNullOrEmpty(RasterFilePath) || string.IsNullOrWhiteSpace(RasterFilePath) || RasterFilePath.Length == 0)
                            return errorMessage;

                        //Open the raster file
                        string filePath = RasterFilePath;
                        string folderPath = Path.GetDirectoryName(filePath);
                        string fileName = Path.GetFileName(filePath);

                        // The path is split because OpenRasterFile takes folder and file name
                        // separately; a null result means nothing usable was opened.
                        IRasterLayer iRasterLayer = GeneralArcObjectsFunctions.OpenRasterFile(fileName, folderPath);

                        //Verify if it is a valid Raster
                        if (iRasterLayer == null)
                        {
                            return "The selected file was not found or is invalid";
                        }
                        else if (iRasterLayer.BandCount != 1)
                        {
                            // A DEM or DTED holds a single elevation band, so a three-band RGB
                            // image, for example, is rejected.
                            return "The selected file must contain only 1 band to be a valid DEM or DTED";
                        }
                    }
                    catch (System.Exception e)
                    {
                        log.Error(e.Message, e);
                        // Clearing the path goes through the setter, so a RasterFilePath change
                        // notification is raised before the message is returned.
                        RasterFilePath = null;
                        return "The selected file was not found or is invalid";
                    }
                }
                return errorMessage;
            }
        }

        #endregion
    }
}
