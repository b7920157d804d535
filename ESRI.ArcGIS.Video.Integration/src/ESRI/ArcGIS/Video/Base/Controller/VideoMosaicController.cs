using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesRaster;
using System.IO;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Extensions;
using SpatialReferenceExtensions = ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions.SpatialReferenceExtensions;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;
using ESRI.ArcGIS.Video.Base.Model;
using System.Timers;
using ESRI.ArcGIS.Video.Common.Threading;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Base.Events;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Catalog;
using Path = System.IO.Path;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    public partial class VideoMosaicController : IVideoMosaicController, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Stored in milliseconds. SaveFrameInterval exposes it in seconds, so 5 seconds is held
        /// here as 5000.
        /// </summary>
        private bool _autoRefreshMosaicDatasetLayer = false;
        private bool _isMosaickingEnabled = false;
        private bool disposed;
        private int _saveFrameInterval;
        private static ILog log = ApplicationLog.GetLog(typeof(VideoMosaicController));
        private string _gdbName;
        private string _fullMosaicDatasetName;
        private string _dataSourceDirectory;
        private string _mosaicDatasetName;
        private string _outputDirectory;
        private System.Timers.Timer _refreshMosaicTimer;
        private bool _recreateMD = true;
        private TimeSpan _currentTime;
        private IWorkspace _gdbWorkspace;
        private DirectoryInfo _imageOutputDirectory;
        private MosaicDatasetImageFormat _mosaicDatasetImageFormat;
        private IMosaicLayer _mosaicLayer;
        private IVideoItem _mosaicControllerVideoItem;
        private IMosaicDataset _mosaicDataset;
        private ISpatialReference _mosaicDatasetSpatialReference;
        private string _savedDirPath = string.Empty;
        private string _errorString = string.Empty;
        private DirectoryInfo _ntfDirectoryInfo;
        /// <summary>
        /// Frame saves and mosaic loads are both queued through this factory, so they run on the
        /// scheduler made by SingleThreadTaskSchedulerFactory.
        /// </summary>
        private Lazy<TaskFactory> _taskFactory;
        private Lazy<TaskScheduler> _taskScheduler;
        private TaskFactory TaskFactory { get { return _taskFactory.Value; } }
        private TaskScheduler TaskScheduler { 
            get { return _taskScheduler.Value; }
            // The factory is built from this scheduler on its first use. Assigning a new scheduler
            // after that does not change the factory.
            set { _taskScheduler = new Lazy<TaskScheduler>(() => value); }
        }

        public VideoMosaicController(IVideoItem videoItem)
        {
            _mosaicControllerVideoItem = videoItem;
            SaveFrameInterval = 5;
            ErrorString = string.Empty;
            DataSourceDirectory = string.Empty;
            // GdbName must be set before OutputDirectory is assigned below, because the
            // OutputDirectory setter combines it into a path.
            GdbName = "TestGdb";
            MosaicDatasetName = "TestGdbMD";
            MosaicDatasetSpatialReference = SpatialReferenceExtensions.CreateSpatialReferenceWgs1984();

            // Default to the catalog's default database folder, or the temp folder
            string defaultDirectory;
            try
            {
                IGxCatalogDefaultDatabase catalogDefaultDatabase = GeneralArcObjectsFunctions.GetGxCatalogDefaultDatabase();
                // Uses the folder that holds the catalog's default geodatabase, not the
                // geodatabase itself.
                defaultDirectory = Path.GetDirectoryName(catalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);
            }
            catch (Exception)
            {
                // Any failure to reach the catalog default falls back to the user temp folder, so
                // the constructor never leaves OutputDirectory unset.
                defaultDirectory = Path.GetTempPath();
            }
            // The setter runs its change logic here, because _savedDirPath is still empty and so
            // differs from the new value.
            OutputDirectory = defaultDirectory;
            _savedDirPath = OutputDirectory;
            MosaicDatasetImageFormat = MosaicDatasetImageFormat.tif;

            _taskScheduler = new Lazy<TaskScheduler>(() => new SingleThreadTaskSchedulerFactory().Create());
            _taskFactory = new Lazy<TaskFactory>(() => new TaskFactory(TaskScheduler));
            WireMetadataProducerEvents();
        }

        #region To support animations

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        #endregion

        #region IVideoMosaicController Members

        private const string _gdbFileExtension = ".gdb";
        private const string _JP2FileExtension = "JP2";
        private const string _TIFFFileExtension = "TIFF";
        private DateTime? _metadataInfoTimestamp = null;
        public string DataSourceDirectory
        {
            get { return _dataSourceDirectory; }
            set { _dataSourceDirectory = value; NotifyPropertyChanged("DataSourceDirectory"); }
        }

        public string ErrorString
        {
            get { return _errorString; }
            set { _errorString = value; NotifyPropertyChanged("ErrorString"); }
        }

        public string FullMosaicDatasetName
        {
            // Falls back to the short dataset name while no workspace path has been prefixed,
            // whether the full name is null or empty.
            get { if (_fullMosaicDatasetName == null || _fullMosaicDatasetName == string.Empty) return _mosaicDatasetName; else return _fullMosaicDatasetName; }
            set { _fullMosaicDatasetName = value; NotifyPropertyChanged("FullMosaicDatasetName"); }
        }

        public string GdbName
        {
            get { return _gdbName; }
            set { _gdbName = value; }
        }

        public string MosaicDatasetName
        {
            get { return _mosaicDatasetName; }
            set { _mosaicDatasetName = value;  NotifyPropertyChanged("MosaicDatasetName"); }
        }

        public IMosaicDataset MosaicDataset 
        { 
            get { return _mosaicDataset; } 
            set { _mosaicDataset = value; }
        }
        
        public ISpatialReference MosaicDatasetSpatialReference 
        {
            get { return _mosaicDatasetSpatialReference; }
            set { _mosaicDatasetSpatialReference = value; }
        }

        /// <summary>
        /// Builds the frame's file path as prefix + stamp + format name. The stamp always ends in a
        /// dot, so the extension needs no separator. For example, a recorded item at 12.5 s of
        /// playback in TIFF gives "&lt;ShortName&gt;.12.50.TIFF".
        /// </summary>
        private FileInfo CreateImageFileInfo(MosaicDatasetImageFormat _mosaicDatasetImageFormat)
        {
            string dt = string.Empty;
            // The trailing dot separates the stamp from the extension that is appended later.
            string csd = "MM.dd.yyyy_H.mm.ss.ff.";

            if (_mosaicControllerVideoItem.VideoItemInfo.IsLiveStream)
            {
                if (_metadataInfoTimestamp.HasValue)
                {
                    DateTime _tstamp = _metadataInfoTimestamp.Value;
                    // Metadata timestamps are stripped of invalid file name characters and spaces.
                    // The DateTime.Now branch below is used as formatted.
                    dt = (_tstamp.ToString(csd)).RemoveInvalidFileNameChars().RemoveChars(new HashSet<char>(new char[] {' '}));
                }
                else
                {
                    DateTime now = DateTime.Now;
                    dt = now.ToString(csd);
                }
            }
            else
            {
                if (_metadataInfoTimestamp.HasValue)
                {
                    dt = _metadataInfoTimestamp.Value.ToString(csd).RemoveInvalidFileNameChars().RemoveChars(new HashSet<char>(new char[] { ' ' }));
                }
                else
                {
                    // Recorded video without a metadata timestamp is named by playback position in
                    // seconds, with two decimals and a trailing dot. For example, 7.256 s gives
                    // "7.26.".
                    dt = string.Format("{0:0.00}.", _mosaicControllerVideoItem.VideoMasterController.VideoPlayerController.ElapsedTime.TotalSeconds);
                }
            }

            var prependText = string.Empty;

            if (_mosaicControllerVideoItem.VideoItemInfo.IsLiveStream)
            {
                // Live frames get no prefix; only recorded items are prefixed with their short
                // name and a dot.
                prependText = "";
            }
            else
            {
                prependText = _mosaicControllerVideoItem.VideoItemInfo.ShortName.RemoveInvalidFileNameChars() + ".";
            }

            //Check if the string length exceeds the MAX_PATH length 260
            int totContCountdt = this.ImageOutputDirectory.FullName.Count() + prependText.Count() + dt.Count() + 4;
            if (totContCountdt > 260)
            {
                int maxCharExcess = totContCountdt - 260;
                prependText = prependText.Truncate(Math.Max(0, prependText.Length - maxCharExcess));
            }

            string fileExt;
            // The extension is the enum member's name, for example "TIFF" or "NITF".
            fileExt = "" + _mosaicDatasetImageFormat;

            string filenameonly = prependText + dt;

            string fullfilepath = Path.Combine(ImageOutputDirectory.FullName, filenameonly + fileExt);
            FileInfo frameFileInfo = new FileInfo(fullfilepath);
            return frameFileInfo;
        }

        /// <summary>
        /// Uses the _mosaicDatasetName and _mosaicDatasetSpatialReference fields, so both must be
        /// set first. Returns null, and logs, on any failure.
        /// </summary>
        public IMosaicDataset CreateMosaicDataset(IWorkspace gdbWorkspace)
        {
            ICreateMosaicDatasetParameters createMosaicDatasetParameters = null;
            IMosaicWorkspaceExtensionHelper mosaicWorkspaceExtensionHelper = null;
            try
            {
                IMosaicDataset mosaicDataset = null;
                IMosaicWorkspaceExtension mosaicWorkspaceExtension = null;
          
                createMosaicDatasetParameters = new CreateMosaicDatasetParametersClass();

                mosaicWorkspaceExtensionHelper = new MosaicWorkspaceExtensionHelperClass();
                mosaicWorkspaceExtension = mosaicWorkspaceExtensionHelper.FindExtension(gdbWorkspace);
                mosaicDataset = mosaicWorkspaceExtension.CreateMosaicDataset(_mosaicDatasetName, _mosaicDatasetSpatialReference, createMosaicDatasetParameters, "");

                createMosaicDatasetParameters = null;
                mosaicWorkspaceExtensionHelper = null;
                mosaicWorkspaceExtension = null;
                return mosaicDataset;
            }
            catch (Exception exc)
            {
                createMosaicDatasetParameters = null;
                mosaicWorkspaceExtensionHelper = null;
                log.Error(exc.Message, exc);
                return null;
            }
        }

        private void EnableMosaicking()
        {
            IsMosaickingEnabled = true;
            // Each call adds another subscription of the handler, on top of the one made in the
            // constructor.
            _mosaicControllerVideoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged += new EventHandler<ESRI.ArcGIS.Video.Base.Events.VideoMetadataEventArgs>(VideoMetadataChanged);
        }

        private void DisableMosaicking()
        {
            IsMosaickingEnabled = false;
            _mosaicControllerVideoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= new EventHandler<ESRI.ArcGIS.Video.Base.Events.VideoMetadataEventArgs>(VideoMetadataChanged);
            // Puts the imagery controller back to JPEG snapshots once mosaicking stops.
            _mosaicControllerVideoItem.VideoMasterController.VideoImageryController.SelectedImageExtension = ImageExtension.jpg;

            //Clean up the temp directory;
            if (_ntfDirectoryInfo != null && _ntfDirectoryInfo.Exists && GeneralFunctions.HasWriteAccessToFolder(_ntfDirectoryInfo.FullName))
            {
                try
                {
                    _ntfDirectoryInfo.Delete(true);
                }
                catch (Exception exc)
                {
                    log.Error(exc.Message, exc);
                }
            }
        }

        /// <summary>
        /// Returns null, and logs, when the factory cannot be created or the path cannot be opened.
        /// </summary>
        public IWorkspace OpenFileGdbWorkspace(string gdbPath)
        {
            try
            {
                Type factoryTypeFileGdb = Type.GetTypeFromProgID("esriDataSourcesGDB.FileGDBWorkspaceFactory");
                IWorkspaceFactory workspaceFactoryFile = (IWorkspaceFactory)Activator.CreateInstance(factoryTypeFileGdb);
                IWorkspace ws = workspaceFactoryFile.OpenFromFile(gdbPath, 0);
                return ws;
            }
            catch (Exception exc)
            {
                log.Error(exc.Message, exc);
                return null;
            }
        }

        /// <summary>
        /// Returns null unless a mosaic dataset named _mosaicDatasetName is listed in the
        /// workspace. Errors are not caught here.
        /// </summary>
        public IMosaicDataset OpenMosaicDataset(IWorkspace gdbWorkspace)
        {
            //get the mosaic dataset
            IMosaicDataset mosaicDataset = null;
            IMosaicWorkspaceExtensionHelper mosaicWorkspaceExtensionHelper = null;
            IMosaicWorkspaceExtension mosaicWorkspaceExtension = null;
            mosaicWorkspaceExtensionHelper = new MosaicWorkspaceExtensionHelperClass();
            mosaicWorkspaceExtension = mosaicWorkspaceExtensionHelper.FindExtension(gdbWorkspace);
            IEnumDatasetName enumDatasetNames;
            IDatasetName datasetName;
            enumDatasetNames = gdbWorkspace.get_DatasetNames(esriDatasetType.esriDTMosaicDataset);
            enumDatasetNames.Reset();
            datasetName = enumDatasetNames.Next();
            while (datasetName != null)
            {
                if (datasetName.Name == _mosaicDatasetName)
                {
                    mosaicDataset = mosaicWorkspaceExtension.OpenMosaicDataset(_mosaicDatasetName);
                }
                datasetName = enumDatasetNames.Next();
            }
            mosaicWorkspaceExtensionHelper = null;
            return mosaicDataset;
        }

        private void RefreshMosaicDatasetLayers()
        {
            // Does nothing until both a dataset and a layer are held.
            if (_mosaicDataset == null || _mosaicLayer == null) return;
            IMxDocument mxDocument = (IMxDocument)ArcMap.Application.Document;

            mxDocument.ContentsView[0].Refresh(null);
            // Redraws only the geography phase of the mosaic layer over the current extent, not
            // the whole map.
            mxDocument.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, _mosaicLayer, mxDocument.ActiveView.Extent);
        }

        private void SaveFrame(MosaicDatasetImageFormat mosaicDatasetImageFormat, WKSPointZ[] frameCorners = null)
        {
            TimeSpan eTime = _mosaicControllerVideoItem.VideoMasterController.VideoPlayerController.ElapsedTime;
            var timeDifference = eTime.Subtract(_currentTime).TotalMilliseconds;
            // Saves only when at least the interval, in milliseconds of playback time, has passed
            // since the last save. With a 5000 ms interval, a last save at 20 s and playback at 26
            // s, the difference is 6000, so the frame is saved.
            if (timeDifference >= _saveFrameInterval)
            {
                FileInfo outputFile = CreateImageFileInfo(mosaicDatasetImageFormat);

                if (mosaicDatasetImageFormat == MosaicDatasetImageFormat.ntf)
                {
                    // NITF frames are snapped straight to their final file, with no conversion
                    // step.
                    _mosaicControllerVideoItem.VideoMasterController.VideoImageryController.SnapFrameToFile(outputFile.FullName);
                    _currentTime = _mosaicControllerVideoItem.VideoMasterController.VideoPlayerController.ElapsedTime;
                    return;
                }
                else
                {
                    //Check for NTF Directory
                    _ntfDirectoryInfo = new DirectoryInfo(outputFile.DirectoryName + @"\temp");


                    if (!_ntfDirectoryInfo.Exists)
                    {
                        _ntfDirectoryInfo.Create();
                    }

                    FileInfo ntfOutputFile = new FileInfo(_ntfDirectoryInfo.FullName + @"\" + Path.GetFileNameWithoutExtension(outputFile.Name) + "." + ImageExtension.ntf);
                    _mosaicControllerVideoItem.VideoMasterController.VideoImageryController.SnapFrameToFile(ntfOutputFile.FullName);

                    string imageFormatCode = string.Empty;

                    if (mosaicDatasetImageFormat == MosaicDatasetImageFormat.jp2)
                    {
                        imageFormatCode = _JP2FileExtension;
                    }
                    else if (mosaicDatasetImageFormat == MosaicDatasetImageFormat.tif)
                    {
                        imageFormatCode = _TIFFFileExtension;
                    }
                    else
                    {
                        log.Info("Unsupported mosaic dataset image format: " + mosaicDatasetImageFormat.ToString());
                        return;
                    }
                    //Create the image
                    GeneralArcObjectsFunctions.SaveImageAsType(ntfOutputFile, outputFile, imageFormatCode);
                    // The baseline is re-read after the save, so the time spent saving counts
                    // toward the next interval.
                    _currentTime = _mosaicControllerVideoItem.VideoMasterController.VideoPlayerController.ElapsedTime;
                    return;
                }
            }
            else
            {
                //Reset time with a negative time
                if (timeDifference < 0)
                {
                    // A negative difference means playback moved backwards. Resetting the baseline
                    // makes saving resume one interval after the new position instead of waiting
                    // for the old time to come round again.
                    _currentTime = _mosaicControllerVideoItem.VideoMasterController.VideoPlayerController.ElapsedTime;
                }
            }
        }
        
        /// <summary>
        /// Toggles: starts when disabled, otherwise disables. Exceptions are logged, not thrown.
        /// </summary>
        public void StartStopMosaicking()
        {
            try
            {
                if (!IsMosaickingEnabled)
                {
                    StartMosaicking();
                    return;
                }
                DisableMosaicking();
            }
            catch (Exception exc)
            {
                log.Error(exc.Message, exc);
            }
        }

        private void StartMosaicking()
        {
            try
            {
                if (_mosaicControllerVideoItem == null)
                {
                    return;
                }
                // The existing dataset is reused unless an output directory change has flagged it
                // for recreation.
                if (MosaicDataset != null && !_recreateMD)
                {
                    EnableMosaicking();
                    return;
                }
                else
                {
                    // Determine data directory
                    string dir = _savedDirPath;
                    // A saved path ending in .gdb names a geodatabase, so image folders go beside
                    // it, in its parent directory.
                    if (_savedDirPath.EndsWith(_gdbFileExtension))
                    {
                        dir = Path.GetDirectoryName(_savedDirPath);
                    }
                    // The image folder is named from the short name with spaces, hyphens, slashes,
                    // dots and colons removed. For example, "Flight 1-A.mp4" becomes
                    // "Flight1Amp4".
                    string folder = Path.Combine(dir, _mosaicControllerVideoItem.VideoItemInfo.ShortName.Replace(" ", "").Replace("-", "").Replace("/", "").Replace(".", "").Replace(":", ""));
                    if (!Directory.Exists(folder))
                    {
                        var dirInfo = Directory.CreateDirectory(folder);
                        if (dirInfo.Exists)
                        {
                            ImageOutputDirectory = dirInfo;
                            DataSourceDirectory = folder;
                        }
                    }
                    else
                    {
                        var dirInfo = new DirectoryInfo(folder);
                        ImageOutputDirectory = dirInfo;
                        DataSourceDirectory = folder;
                    }
                    // Assigning OutputDirectory can set _recreateMD and disable mosaicking. It
                    // must therefore happen before CreateMosaicDataset and before _recreateMD is
                    // cleared below.
                    if (_savedDirPath.EndsWith(_gdbFileExtension))
                    {
                        GdbName = Path.GetFileNameWithoutExtension(_savedDirPath);
                        OutputDirectory = Path.GetDirectoryName(_savedDirPath);
                        MosaicDatasetName = _mosaicControllerVideoItem.VideoItemInfo.ShortName.Replace(" ", "").Replace("-", "").Replace("/", "").Replace(".", "").Replace(":", "") + "MD";
                    }
                    else
                    {
                        OutputDirectory = _savedDirPath;
                        GdbName = _mosaicControllerVideoItem.VideoItemInfo.ShortName.Replace(" ", "").Replace("-", "").Replace("/", "").Replace(".", "").Replace(":", "");
                        MosaicDatasetName = GdbName + "MD";
                    }
                    // On failure the controller is left disabled and _recreateMD stays set, so the
                    // next start tries again.
                    var mdCreated = CreateMosaicDataset();
                    if (mdCreated)
                    {
                        _recreateMD = false;
                        EnableMosaicking();
                    }
                    else
                    {
                        DisableMosaicking();
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error(exc.Message, exc);
            }
        }

        private void WireMetadataProducerEvents()
        {
            if (_mosaicControllerVideoItem == null)
            {
                return;
            }
            IMetadataProducer metadataProducer = _mosaicControllerVideoItem.VideoMasterController.MetadataProducer;
            if (metadataProducer == null)
            {
                return;
            }
            metadataProducer.VideoMetadataChanged += new EventHandler<VideoMetadataEventArgs>(VideoMetadataChanged);
        }

        private void UnwireMetadataProducerEvents()
        {
            if (_mosaicControllerVideoItem == null)
            {
                return;
            }
            IMetadataProducer metadataProducer = _mosaicControllerVideoItem.VideoMasterController.MetadataProducer;
            if (metadataProducer == null)
            {
                return;
            }
            metadataProducer.VideoMetadataChanged -= new EventHandler<VideoMetadataEventArgs>(VideoMetadataChanged);
        }

        private void VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            try
            {
                // Events without metadata, while disabled, or while paused are ignored, and so are
                // events with no player to read time from.
                if (e.MetadataInfo2 == null)
                {
                    return;
                }
                if (!IsMosaickingEnabled)
                {
                    return;
                }
                if (_mosaicControllerVideoItem == null || _mosaicControllerVideoItem.VideoMasterController == null || _mosaicControllerVideoItem.VideoMasterController.VideoPlayerController == null || _mosaicControllerVideoItem.VideoMasterController.VideoPlayerController.VideoPlayerState == VideoState.Paused)
                {
                    return;
                }
                // Kept for naming the next saved frame. It is cleared when an event carries no
                // timestamp, so naming falls back to the clock or playback position.
                if (e.MetadataInfo2.Timestamp != null)
                {
                    _metadataInfoTimestamp = e.MetadataInfo2.Timestamp;
                }
                else
                {
                    _metadataInfoTimestamp = null;
                }
                    // Frames are only saved when the metadata carries frame corners.
                    if (e.MetadataInfo2.FrameCorners != null)
                    {
                        if (_isMosaickingEnabled)
                        {
                            WKSPointZ[] frameCorners = null;
                            if (e.MetadataInfo2.FrameCorners != null)
                                frameCorners = e.MetadataInfo2.FrameCorners;
                            // The save is queued rather than run on the event's thread. The format
                            // is read from the field at the moment the task runs.
                            TaskFactory.StartNew(() => SaveFrame(_mosaicDatasetImageFormat, frameCorners));

                            if (_refreshMosaicTimer == null)
                            {
                                _refreshMosaicTimer = new System.Timers.Timer();
                                _refreshMosaicTimer.Elapsed += refreshMosaicTimer_Elapsed;
                                // The timer's interval is fixed when it is first created. Later
                                // changes to SaveFrameInterval do not change it.
                                _refreshMosaicTimer.Interval = _saveFrameInterval;
                            }
                            if (!_refreshMosaicTimer.Enabled) 
                            { 
                                _refreshMosaicTimer.Enabled = true; 
                            }
                        }
                        else
                        {
                            _currentTime = _mosaicControllerVideoItem.VideoMasterController.VideoPlayerController.ElapsedTime;
                            UnwireMetadataProducerEvents();
                        }
                    }
            }
            catch (Exception exc)
            {
                log.Error(exc.Message, exc);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The timer switches itself off once mosaicking has been
        /// disabled.
        /// </summary>
        private void refreshMosaicTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (IsMosaickingEnabled)
                {
                    RefreshMosaic();
                }
                else
                {
                    _refreshMosaicTimer.Enabled = false;
                }
            }
            catch (Exception exc)
            {
                log.Error(exc.Message, exc);
            }
        }

        private System.Threading.Tasks.Task RefreshMosaic()
        {
            // The returned task is not awaited. AddDataToMosaicDataset logs its own exceptions.
            return TaskFactory.StartNew(() =>
            {
                AddDataToMosaicDataset();
            });
        }
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public bool AutoRefreshMosaicDatasetLayer 
        { 
            get { return _autoRefreshMosaicDatasetLayer; }
            set { _autoRefreshMosaicDatasetLayer = value; }
        }
        
        public bool IsMosaickingEnabled
        {
            get { return _isMosaickingEnabled; }
            set { _isMosaickingEnabled = value;  NotifyPropertyChanged("IsMosaickingEnabled"); }
        }

        public int SaveFrameInterval
        {
            // Integer division back to seconds. The setter always multiplies by 1000, so no
            // fraction is lost.
            get { return _saveFrameInterval/1000; }
            set { _saveFrameInterval = value * 1000; NotifyPropertyChanged("SaveFrameInterval"); }
        }

        public string OutputDirectory
        {
            get { return _outputDirectory; }
            set 
            {
                _outputDirectory = value;

                // Any held workspace is dropped on every assignment, so the next creation reopens
                // or creates the geodatabase.
                _gdbWorkspace = null;
                try
                {
                    // Only a real change of path, once a video item is attached, flags recreation
                    // and stops mosaicking. Pointing at the current geodatabase path itself keeps
                    // the dataset.
                    if (this._mosaicControllerVideoItem != null && _outputDirectory != _savedDirPath)
                    {
                        var fullGdbName = Path.Combine(OutputDirectory, GdbName) + _gdbFileExtension;
                        if (OutputDirectory == fullGdbName)
                        {
                            _savedDirPath = OutputDirectory; 
                        }
                        else
                        {
                            _savedDirPath = OutputDirectory;
                            _recreateMD = true;
                            DisableMosaicking();
                        }
                    }
                }
                catch (Exception exc)
                {
                    log.Error(exc.Message, exc);
                }


                NotifyPropertyChanged("OutputDirectory"); 
            }
        }

        public DirectoryInfo ImageOutputDirectory
        {
            get { return _imageOutputDirectory; }
            set { _imageOutputDirectory = value; NotifyPropertyChanged("ImageOutputDirectory"); }
        }

        public MosaicDatasetImageFormat MosaicDatasetImageFormat
        {
            get { return _mosaicDatasetImageFormat; }
            set { _mosaicDatasetImageFormat = value; NotifyPropertyChanged("MosaicDatasetImageFormat"); }
        }
        #endregion

        /// <summary>
        /// Re-crawls the whole image folder on each call. Items already in the dataset are
        /// excluded, so only new frames are added.
        /// </summary>
        public void AddDataToMosaicDataset()
        {
            // Nothing is loaded until StartMosaicking has set the image folder.
            if (DataSourceDirectory == "" || DataSourceDirectory == null)
            {
                return;
            }

            //add data to the mosaic dataset
            IMosaicDataset mosaicDataset = _mosaicDataset;
            IRasterTypeName rasterTypeName = null;
            IAddRastersParameters addRastersParameters = null;
            ICalculateCellSizeRangesParameters calculateCellSizeRangeParameters = null;

            IBuildBoundaryParameters buildBoundariesParams = null;

            try
            {
                IMosaicDatasetOperation mosaicDatasetOperation = (IMosaicDatasetOperation)mosaicDataset;

                //To determine the right raster type name use the esriRasterDataset dialog and then go to the raster type combo-box - expand it to see all types.
                rasterTypeName = new RasterTypeNameClass();
                var rasterTypeDefName = String.Empty;
                // NITF frames use the NITF raster type. JPEG 2000 and TIFF frames use the generic
                // raster dataset type.
                if (MosaicDatasetImageFormat == MosaicDatasetImageFormat.ntf)
                {
                    rasterTypeDefName = "NITF";
                }
                else if (MosaicDatasetImageFormat == MosaicDatasetImageFormat.jp2 || MosaicDatasetImageFormat == MosaicDatasetImageFormat.tif)
                {
                    rasterTypeDefName = "Raster Dataset";
                }
                rasterTypeName.Name = rasterTypeDefName;
                IRasterType rasterType = ((IName)rasterTypeName).Open() as IRasterType;

                if (rasterType == null)
                {
                    // Appends to the field directly, so no ErrorString change notification is
                    // raised.
                    _errorString = _errorString + "Raster Type not found: " + rasterTypeDefName;
                    rasterTypeName = null;
                    log.Error(_errorString);
                    return;
                }

                IPropertySet pSet = new PropertySetClass();
                // The crawler is not recursive, which keeps the intermediate NITF files in the
                // temp subfolder out of the dataset.
                pSet.SetProperty("Recurse", false);
                pSet.SetProperty("Source", _dataSourceDirectory);

                IDataSourceCrawler dataSourceCrawler = ((IRasterBuilder)rasterType).GetRecommendedCrawler(pSet);
                addRastersParameters = new AddRastersParametersClass();
                addRastersParameters.Crawler = dataSourceCrawler;
                addRastersParameters.RasterType = rasterType;
                // Duplicates are excluded because every run crawls the same folder again.
                addRastersParameters.DuplicateItemsAction = esriDuplicateItemsAction.esriDuplicateActionExclude;
                mosaicDatasetOperation.AddRasters(addRastersParameters, null);

                //Run calculate cell size ranges
                calculateCellSizeRangeParameters = new CalculateCellSizeRangesParametersClass();
                mosaicDatasetOperation.CalculateCellSizeRanges(calculateCellSizeRangeParameters, null);

                buildBoundariesParams = new BuildBoundaryParametersClass();
                // Extends the existing boundary instead of rebuilding it from all items.
                buildBoundariesParams.AppendToExistingBoundary = true;
                try
                {
                    mosaicDatasetOperation.BuildBoundary(buildBoundariesParams, null);
                }
                catch (System.Runtime.InteropServices.COMException comExc)
                {
                    log.Error(comExc.Message, comExc);
                    // If building the boundary fails, footprints are rebuilt from geometry and the
                    // boundary is tried once more. A second failure falls to the outer catch.
                    IBuildFootprintsParameters buildFootprintsParams = new BuildFootprintsParametersClass() as IBuildFootprintsParameters;
                    buildFootprintsParams.Method = esriBuildFootprintsMethods.esriBFMByGeometry;
                    mosaicDatasetOperation.BuildFootprints(buildFootprintsParams, null);
                    mosaicDatasetOperation.BuildBoundary(buildBoundariesParams, null);
                }

                rasterTypeName = null;
                pSet = null;
                addRastersParameters = null;
                calculateCellSizeRangeParameters = null;
                buildBoundariesParams = null;

                if (_autoRefreshMosaicDatasetLayer)
                {
                    RefreshMosaicDatasetLayers();
                }
            }
            catch (Exception exc)
            {
                rasterTypeName = null;
                addRastersParameters = null;
                calculateCellSizeRangeParameters = null;
                buildBoundariesParams = null;
                log.Error(exc.Message, exc);
            }
        }

        /// <summary>
        /// Opens the geodatabase when its folder exists, otherwise creates it. Then it opens the
        /// named mosaic dataset, or creates it when absent. Returns false on any failure.
        /// </summary>
        public bool CreateMosaicDataset()
        {
            string fullGdbName = Path.Combine(_outputDirectory, _gdbName + _gdbFileExtension);

            if (!Directory.Exists(fullGdbName))
            {
                //Create FileGDB Workspace
                _gdbWorkspace = GeneralArcObjectsFunctions.CreateFileGdbWorkspace(_outputDirectory, _gdbName);
                if (_gdbWorkspace == null)
                {
                    return false;
                }
            }
            else // File GDB folder already exists - Open it.
            {
                _gdbWorkspace = OpenFileGdbWorkspace(fullGdbName);
                if (_gdbWorkspace == null)
                {
                    return false;
                }
            }

            if (_gdbWorkspace == null)
            {
                FullMosaicDatasetName = _mosaicDatasetName;
            }
            else
            {
                // For example, a workspace at "D:\out\Flight1A.gdb" with "Flight1AMD" gives
                // "D:\out\Flight1A.gdb\Flight1AMD".
                FullMosaicDatasetName = _gdbWorkspace.PathName + @"\" + _mosaicDatasetName;
            }

            _mosaicDataset = null;
            _mosaicDataset = OpenMosaicDataset(_gdbWorkspace);
            if (_mosaicDataset == null)
            {
                // Clears the field directly before creating the dataset, without a change
                // notification.
                _errorString = "";
                _mosaicDataset = CreateMosaicDataset(_gdbWorkspace);
                if (_mosaicDataset == null)
                {
                    return false;
                }
            }
            return true;
        }

        #region StartStopMosaickingCommand
        private ICommand startStopMosaickingCommand;
        public ICommand StartStopMosaickingCommand
        {
            get
            {
                if (startStopMosaickingCommand == null)
                {
                    // Created once on first access and then reused. It can always execute.
                    startStopMosaickingCommand = new RelayCommand(() => StartStopMosaicking(), () => CanStartStopMosaicking());
                }
                return startStopMosaickingCommand;
            }
        }

        private bool CanStartStopMosaicking()
        {
            return true;
        }
        #endregion

        #region LoadMosaicLayerCommand
        private ICommand loadMosaicLayerCommand;
        public ICommand LoadMosaicLayerCommand
        {
            get
            {
                if (loadMosaicLayerCommand == null)
                {
                    loadMosaicLayerCommand = new RelayCommand(() => AddMosaicDatasetLayerToArcMap(), () => CanLoadMosaicLayer());
                }
                return loadMosaicLayerCommand;
            }
        }

        private bool CanLoadMosaicLayer()
        {
            // A layer can be loaded only while mosaicking is enabled.
            if (this.IsMosaickingEnabled == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
        #region Implement IDisposable
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When called from the finalizer, no other objects are touched, because they may already
        /// have been finalized. Repeat calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) { return; }
            if (disposing)
            {
                UnwireMetadataProducerEvents();

                if (_refreshMosaicTimer != null)
                {
                    _refreshMosaicTimer.Dispose();
                }

                if (_mosaicControllerVideoItem != null && _mosaicControllerVideoItem.VideoMasterController != null && _mosaicControllerVideoItem.VideoMasterController.MetadataProducer != null)
                {
                    // Each removal detaches one subscription. The handler can be attached both at
                    // construction and by EnableMosaicking, so a second removal is made here.
                    _mosaicControllerVideoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= VideoMetadataChanged;
                }
            }

            disposed = true;
        }

        ~VideoMosaicController()
        {
            Dispose(disposing: false);
        }
        #endregion
    }
}
