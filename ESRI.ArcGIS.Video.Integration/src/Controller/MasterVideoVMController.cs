/*
 * Coordinates every video loaded into the master view model. CreateVideoItemVM builds each video
 * item with its player, recording, bookmark, graphics, digitizing, time-sync, transform and
 * pan-zoom controllers, and DeleteVideo tears them down in a fixed order. Global settings (units,
 * PowerPoint slide options, window resizing, digitizing defaults, follow and key-frame modes) are
 * pushed to every loaded video, and property-change events from each video are routed back into
 * reconfiguration handlers here. Two TimerHelper timers refresh map graphics and move the ArcMap
 * active view to follow playing videos; both are enabled only while videos are loaded. A metadata
 * archiver worker is started when archiving is configured and stopped when the last video goes,
 * and WPF windows bind to the lazily built relay commands.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.EngineCore;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.EventHandlers;
using ESRI.ArcGIS.Video.Common.Extensions;
using SpatialReferenceExtensions = ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions.SpatialReferenceExtensions;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Common.Threading;
using ESRI.ArcGIS.Video.Common.Xml;
using ESRI.ArcGIS.Video.Integration.Commands;
using ESRI.ArcGIS.Video.Integration.Model;
using ESRI.ArcGIS.Video.Integration.View;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml.Linq;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    /// <summary>
    /// Shared controller behind the video manager windows; it is the DataContext of the transform,
    /// add-live-stream and export windows, and it implements IDataErrorInfo to validate the
    /// PowerPoint path typed into them.
    /// </summary>
    public class MasterVideoVMController : AbstractNotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        #region IDisposable
        /// <summary>
        /// Releases the video search controller and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases the managed members, and SuppressFinalize stops the finalizer
            // from running Dispose(false) later for an object that is already cleaned up.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: disposing is true only when called from Dispose(), and false
        /// from the finalizer, where managed members must not be touched, so only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Makes every call after the first a no-op, so Dispose can be called repeatedly
            // without disposing the search controller twice.
            if (disposed)
            {
                return;
            }

            if (disposing == true)
            {
                // The video search controller is the only member released here; it stays null
                // until a search window or search import is first requested, and TryDispose
                // tolerates that null.
                TryDispose(VideoSearchController);
            }
            // Indicate that dispose has been called at least once.
            disposed = true;
        }

        /// <summary>
        /// Finalize which will be called when we forget to call Dispose manually.
        /// </summary>
        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method does not get called.
        ~MasterVideoVMController()
        {
            // Passing false skips the managed cleanup, because other managed objects may already
            // have been finalized when this runs on the finalizer thread.
            Dispose(false);
        }

        /// <summary>
        /// Tries to call Dispose() to the object. If the object is no disposable it escapes the error and nothing happens.
        /// </summary>
        /// <param name="obj"></param>
        private static void TryDispose(Object obj)
        {
            // The as cast yields null both for a null argument and for an object that does not
            // implement IDisposable, so either case returns without doing anything.
            var disposable = obj as System.IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
        #endregion IDisposable

        /// <summary>
        /// One logger shared by all instances; failures in handlers and commands are logged here
        /// rather than rethrown.
        /// </summary>
        private static readonly log4net.ILog log = ApplicationLog.GetLog(typeof(MasterVideoVMController));
        /// <summary>
        ///  Default recording rate is 20 frames per second
        /// </summary>
        private int defaultRecordingRate = 20;

        /// <summary>
        /// Re-entrancy guard for VideoTimeSyncInfo_PropertyChanged: it is false while that handler
        /// is changing other videos' sync flags, so the change events those writes raise are
        /// ignored.
        /// </summary>
        private bool isVideoTimeSyncInfoPropertyChangedEnabled = true;
        /// <summary>
        /// Backing field for UdpAddress; ShowAddLiveStreamWindow writes it directly, bypassing the
        /// change notification.
        /// </summary>
        private string udpAddress = string.Empty;
        /// <summary>
        /// Set by Dispose(bool) after the first call so later calls return immediately.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Used both as the name raised by the property setter and as the IDataErrorInfo column
        /// key, so it must stay equal to the property name for validation and propagation to fire.
        /// </summary>
        private const string DefaultPowerPointDirectoryAndFileNamePropertyName = "DefaultPowerPointDirectoryAndFileName";
        private ESRI.ArcGIS.Video.Integration.ViewModel.MasterVideoVM masterVideoVM;
        /// <summary>
        /// VideoID of the video whose window was activated last; it starts at 0, which
        /// Win_Activated also treats as having no previous window.
        /// </summary>
        private int currentlyActivatedWindowID;
        /// <summary>
        /// At most one add-live-stream window exists; ShowAddLiveStreamWindow closes the previous
        /// one before creating a new one, and AddLiveStream closes it once a stream is opened.
        /// </summary>
        private ESRI.ArcGIS.Video.Integration.View.VideoAddLiveStreamWindow videoAddLiveStreamWindow;
        /// <summary>
        /// At most one export window exists; ShowVideoExportDataWindow closes the previous one
        /// before opening another.
        /// </summary>
        private ESRI.ArcGIS.Video.Integration.View.VideoExportDataWindow videoExportDataWindow;

        /// <summary>
        /// Addresses offered by the add-live-stream combo box; it is kept sorted and starts with
        /// one empty entry.
        /// </summary>
        private ObservableCollection<string> autoCompleteUdpAddressCollection;
        private string defaultPowerPointDirectoryAndFileName;
        private HardwareAccelerationController hardwareAccelerationController;
        private bool isAddDefaultDataWhenDigitizingEnabled;
        private bool isManuallyResizeVideoPlayerWindowsEnabled;
        private bool isCreateFrameOutlinePowerPointSlideEnabled;
        private bool isCreateFullExtentPowerPointSlideEnabled;
        private bool isCreateVideoFrameControlPowerPointSlideEnabled;
        /// <summary>
        /// Backing delegate for the OnDeleteVideoEvent accessors, which update it with a
        /// compare-and-swap loop.
        /// </summary>
        private EventHandler<OnDeleteVideoArgs> onDeleteVideoEvent;

        /// <summary>
        /// Order matters here: the view model is stored before its Videos are subscribed, the
        /// hardware acceleration controller exists before any VideoItemVM is built with it, and the
        /// PropertyChanged handler is attached last, so property writes during construction do not
        /// run the propagation methods it dispatches to.
        /// </summary>
        public MasterVideoVMController(ESRI.ArcGIS.Video.Integration.ViewModel.MasterVideoVM viewModel)
        {
            // Main ArcMap window handle; every window created by this controller is owned by it so
            // it stays above ArcMap.
            this.OwnerWindowHandle = new IntPtr(ArcMap.Application.hWnd);
            this.masterVideoVM = viewModel;
            // Each add to Videos gives the new video its graphic trackers and rewires the window
            // activation handlers; see Videos_CollectionChanged.
            this.masterVideoVM.Videos.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Videos_CollectionChanged);

            // Context menu command operating on the same master view model.
            this.ContextMenuCommand = new ContextMenuCommand(this.masterVideoVM);

            // One hardware acceleration controller is shared by every VideoItemVM created later,
            // starting with software-only rendering and high-quality bitmap scaling.
            HardwareAccelerationController = new HardwareAccelerationController(this.masterVideoVM);
            HardwareAccelerationController.ProcessRenderMode = RenderMode.SoftwareOnly;
            HardwareAccelerationController.BitmapScalingMode = BitmapScaling.HighQuality;

            // The setter also walks Videos to update each player window; during construction it
            // only raises the notification unless the view model already holds videos.
            IsManuallyResizeVideoPlayerWindowsEnabled = false;

            // FullExtentExpanded makes FollowVertices grow the followed envelope by a factor of
            // 2.2 before setting it as the view extent.
            FollowExtentType = FollowExtentType.FullExtentExpanded;
            UnitsOfMeasure = UnitsOfMeasure.Default;
            this.IsAddDefaultDataWhenDigitizingEnabled = false;

            // Global transform settings with no elevation source yet; CreateVideoItemVM hands the
            // controller built from this info to every new video, so all videos reference the same
            // instance.
            IVideoXFormInfo videoXFormInfo = new VideoXFormInfo()
            {
                RasterMapLayer = null,
                RasterFilePath = null,
                ElevationConstant = 0,
                AccuracyElevationType = AccuracyElevationType.None,
                RasterLayerCollection = new ObservableCollection<UIRasterLayer>()
            };
            // Assigned through the property so the change notification is raised with the old and
            // new values.
            this.VideoXFormController = new VideoXFormController(videoXFormInfo);

            // The transform window is created once and reused; its Closing handler cancels the
            // close and hides it instead.
            this.videoXFormWindow = new ESRI.ArcGIS.Video.Integration.View.VideoXFormWindow();
            this.videoXFormWindow.DataContext = this;

            // The handle was set two steps earlier, so the owner is always assigned here.
            if (OwnerWindowHandle != null)
            {
                this.videoXFormWindow.SetOwnerFromHandle(OwnerWindowHandle.Value);
            }
            // When the window becomes visible its elevation layer list selection is synchronised
            // with the stored raster map layer.
            this.videoXFormWindow.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(videoXFormWindow_IsVisibleChanged);
            this.videoXFormWindow.Closing += new System.ComponentModel.CancelEventHandler(videoXFormWindow_Closing);

            // The default slide file goes beside the default geodatabase; for example a default
            // database under C:\data gives C:\data\FullMotionVideo.ppt. If the catalog lookup
            // throws, the temporary folder is used instead.
            try
            {
                IGxCatalogDefaultDatabase gxCatalogDefaultDatabase = GeneralArcObjectsFunctions.GetGxCatalogDefaultDatabase();
                string gxCatalogDefaultDatabaseDirectory = System.IO.Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);
                // Set the default power point directory and filename
                this.DefaultPowerPointDirectoryAndFileName = gxCatalogDefaultDatabaseDirectory + "\\FullMotionVideo.ppt";
            }
            catch (Exception)
            {
                this.DefaultPowerPointDirectoryAndFileName = System.IO.Path.GetTempPath() + "\\FullMotionVideo.ppt";
            }
            finally
            {
                // Set the default power point directory and filename for each video item
                UpdateDefaultPowerPointDirectoryAndFileNameProperties();
            }

            // All three slide kinds start enabled; because the handler is not attached yet, the
            // per-video copies are made later when videos are created.
            IsCreateFrameOutlinePowerPointSlideEnabled = true;
            IsCreateFullExtentPowerPointSlideEnabled = true;
            IsCreateVideoFrameControlPowerPointSlideEnabled = true;

            // The field has no initializer, so at construction this branch creates the list seeded
            // with one empty entry; AddLiveStream re-adds that empty entry whenever the list has
            // been emptied.
            if (autoCompleteUdpAddressCollection == null)
            {
                this.autoCompleteUdpAddressCollection = new ObservableCollection<string>();
                this.autoCompleteUdpAddressCollection.Add("");
            }
            else
            {
                autoCompleteUdpAddressCollection.Sort(p => p);
            }

            // Both timers are created disabled and the archiver worker is created but not started;
            // they are switched on only as videos are added or archiving is configured.
            AutoGraphicsRefreshInitialize();
            AutoFollowRefreshInitialize();
            ArchiveWorkerInitialize();

            // WGS 1984 reference assigned to every envelope computed from video vertices before it
            // is compared or projected to the map.
            if (wgs1984SpatialReference == null)
            {
                wgs1984SpatialReference = SpatialReferenceExtensions.CreateSpatialReferenceWgs1984();
            }

            // Dispatches the controller's own property changes to the graphics rate, PowerPoint
            // path and slide flag propagation methods.
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(MasterVideoVMController_PropertyChanged);
        }

        /// <summary>
        /// Replacing the collection through the setter raises no change notification; in-place
        /// edits are observed through the ObservableCollection events.
        /// </summary>
        public ObservableCollection<string> AutoCompleteUdpAddressCollection
        {
            get
            {
                return this.autoCompleteUdpAddressCollection;
            }

            set
            {
                this.autoCompleteUdpAddressCollection = value;
            }
        }

        /// <summary>
        /// Gets or sets the full directory and full file name for PowerPoint
        /// </summary>
        public string DefaultPowerPointDirectoryAndFileName
        {
            // Path used for new videos' bookmark controllers; it is validated through
            // IDataErrorInfo and copied to loaded videos only when valid.
            get
            {
                return this.defaultPowerPointDirectoryAndFileName;
            }

            // The raised notification reaches MasterVideoVMController_PropertyChanged, which
            // revalidates the path and copies it to every loaded video.
            set
            {
                this.defaultPowerPointDirectoryAndFileName = value;
                OnPropertyChanged(DefaultPowerPointDirectoryAndFileNamePropertyName);
            }
        }
        /// <summary>
        /// Gets or sets the hardware acceleration controller shared with the video items
        /// </summary>
        public HardwareAccelerationController HardwareAccelerationController
        {
            // Passed to every VideoItemVM at creation, and set to null on a video's view model
            // when it is deleted.
            get
            {
                return this.hardwareAccelerationController;
            }

            set
            {
                HardwareAccelerationController oldValue = this.hardwareAccelerationController;
                this.hardwareAccelerationController = value;
                base.OnPropertyChanged("HardwareAccelerationController", oldValue, value);
            }
        }

        /// <summary>
        /// The setter pushes the value to every loaded video, even when it did not change; videos
        /// created later start with true regardless of this value.
        /// </summary>
        public bool IsAddDefaultDataWhenDigitizingEnabled
        {
            get
            {
                return this.isAddDefaultDataWhenDigitizingEnabled;
            }

            set
            {
                bool oldValue = this.isAddDefaultDataWhenDigitizingEnabled;
                this.isAddDefaultDataWhenDigitizingEnabled = value;
                base.OnPropertyChanged("IsAddDefaultDataWhenDigitizingEnabled", oldValue, value);
                AddDefaultDataWhenDigitizingAllVideos(this.isAddDefaultDataWhenDigitizingEnabled);
            }
        }

        /// <summary>
        /// Gets or sets view manager button value
        /// </summary>
        /// <remarks>
        /// Determine if the Resize button should be enabled or disabled.  The Video Manager is the only window that
        /// will RaisePropertyChange events to notify the video player windows of a change to this property.
        /// </remarks>
        public bool IsManuallyResizeVideoPlayerWindowsEnabled
        {
            // The backing value is also copied to each new video's player window in
            // CreateVideoItemVM.
            get
            {
                return this.isManuallyResizeVideoPlayerWindowsEnabled;
            }
            set
            {
                // The snapshot in the next loop assumes every loaded video has a player window; a
                // null window would throw out of the setter.
                this.isManuallyResizeVideoPlayerWindowsEnabled = value;
                // Report to the Video Manager Window the necessary attribute to enable or disable the Resize button
                OnPropertyChanged("IsManuallyResizeVideoPlayerWindowsEnabled");

                // Report to all open Video Players the property changed event
                masterVideoVM.Videos.ToList().ForEach(c =>
                {
                    c.VideoPlayerWindow.IsManuallyResizeVideoPlayerWindowEnabled = this.isManuallyResizeVideoPlayerWindowsEnabled;
                });
            }
        }

        /// <summary>
        /// Change notifications for the three slide flags are turned into
        /// UpdateCreatePointSlideProperties, which copies all three to every loaded video.
        /// </summary>
        public bool IsCreateFrameOutlinePowerPointSlideEnabled
        {
            get
            {
                return this.isCreateFrameOutlinePowerPointSlideEnabled;
            }

            set
            {
                this.isCreateFrameOutlinePowerPointSlideEnabled = value;
                OnPropertyChanged("IsCreateFrameOutlinePowerPointSlideEnabled");
            }
        }

        /// <summary>
        /// Same propagation path as the frame outline flag.
        /// </summary>
        public bool IsCreateFullExtentPowerPointSlideEnabled
        {
            get
            {
                return this.isCreateFullExtentPowerPointSlideEnabled;
            }

            set
            {
                this.isCreateFullExtentPowerPointSlideEnabled = value;
                OnPropertyChanged("IsCreateFullExtentPowerPointSlideEnabled");
            }
        }

        /// <summary>
        /// Same propagation path as the frame outline flag.
        /// </summary>
        public bool IsCreateVideoFrameControlPowerPointSlideEnabled
        {
            get
            {
                return this.isCreateVideoFrameControlPowerPointSlideEnabled;
            }

            set
            {
                this.isCreateVideoFrameControlPowerPointSlideEnabled = value;
                OnPropertyChanged("IsCreateVideoFrameControlPowerPointSlideEnabled");
            }
        }


        /// <summary>
        /// Set once in the constructor; ShowVideoSearchWindow and ImportVideoSearchResults read its
        /// Value, so it must not be cleared.
        /// </summary>
        public IntPtr? OwnerWindowHandle { get; set; }


        /// <summary>
        /// Gets or sets the UDP address string typed in user interface in the Add Live Video Stream Window
        /// </summary>
        public string UdpAddress
        {
            // Address text last used for a live stream; AddLiveStream sets it from the command
            // parameter before creating the video.
            get
            {
                return this.udpAddress;
            }

            set
            {
                this.udpAddress = value;
                OnPropertyChanged("UdpAddress");
            }
        }

        /// <summary>
        /// Writes the flag into every loaded video's item info; it is called by the
        /// IsAddDefaultDataWhenDigitizingEnabled setter.
        /// </summary>
        public void AddDefaultDataWhenDigitizingAllVideos(bool isEnabled)
        {
            foreach (var vi in this.masterVideoVM.Videos)
            {
                vi.VideoItem.VideoItemInfo.IsAddDefaultDataWhenDigitizingEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Lets the user pick one or more video files, collects their full names, then loads each:
        /// XML files are read as video lists and each listed path is opened, other files are opened
        /// directly and selected in the manager grid.
        /// </summary>
        public void AddVideo()
        {
            // Only the video filter is offered in the open dialog.
            List<IGxObjectFilter> types = new List<IGxObjectFilter>();
            types.Add(new GxFilterVideos());
            IEnumGxObject enumGxObject = null;

            // The dialog returns true only when the user confirmed a selection; otherwise nothing
            // is loaded.
            if (GeneralArcObjectsFunctions.ShowGxOpenDialog(ArcMap.Application.hWnd, "Add Video", true, true, types, out enumGxObject) == true)
            {
                List<string> filenames = new List<string>();
                // The enumeration is drained into a list first, so the selection is complete
                // before any video is created.
                IGxObject gxObject = enumGxObject.Next();
                while (gxObject != null)
                {
                    filenames.Add(gxObject.FullName);
                    gxObject = enumGxObject.Next();
                }

                ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM newVideo = null;

                foreach (var filename in filenames)
                {
                    newVideo = null;
                    // GetExtension returns the extension with its dot, and Substring(1) drops the
                    // dot; the comparison that follows is case-sensitive, so only a lowercase xml
                    // extension takes the XML branch.
                    string extension = System.IO.Path.GetExtension(filename).Substring(1);
                    if (extension == "xml")
                    {
                        // Each entry read from the XML document is opened by its path; the
                        // document may list several videos.
                        XDocument xmlDoc = XDocument.Load(filename);
                        List<XMLVideo> xmlVideos = XMLVideo.ReadVideoXML(xmlDoc);
                        foreach (var xmlVideo in xmlVideos)
                        {
                            newVideo = this.masterVideoVM.MasterVideoVMController.CreateVideoItemVM(xmlVideo.Path);
                            if (newVideo == null)
                            {
                                MessageBox.Show("The video could not be loaded.  Please check the file or stream and try again.", "Add Video", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                // A video that fails to open shows a message and the loop moves on
                                // to the next listed entry.
                                continue;
                            }
                            // Videos loaded from an XML list are shown and sized but, unlike
                            // single files, are not selected in the grid.
                            newVideo.VideoPlayerWindow.Show();
                            newVideo.SetVideoPlayerWindowToDefaultSize();
                        }
                    }
                    else
                    {
                        switch (filename)
                        {
                            // An empty name returns from the whole method, so any remaining
                            // selected files are not processed.
                            case "":
                                return;
                            default:
                                newVideo = this.masterVideoVM.MasterVideoVMController.CreateVideoItemVM(filename);
                                if (newVideo == null)
                                {
                                    MessageBox.Show("The video could not be loaded.  Please check the file or stream and try again.", "Add Video", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                else
                                {
                                    // Scroll to its row in the datagrid
                                    if (this.masterVideoVM.VideoManagerControl != null && this.masterVideoVM.VideoManagerControl.VideoItemsDataGrid != null)
                                    {
                                        // Forces the grid to generate the row for the item just
                                        // added to Videos, so its index and row container can be
                                        // found before selecting and scrolling to it.
                                        this.masterVideoVM.VideoManagerControl.VideoItemsDataGrid.UpdateLayout();
                                        int newVideoRowIndex = this.masterVideoVM.VideoManagerControl.VideoItemsDataGrid.Items.IndexOf(newVideo);
                                        this.masterVideoVM.VideoManagerControl.VideoItemsDataGrid.SelectedIndex = newVideoRowIndex;
                                        this.masterVideoVM.VideoManagerControl.VideoItemsDataGrid.ScrollIntoView(newVideoRowIndex, 0);

                                        DataGridRow selectedRow = this.masterVideoVM.VideoManagerControl.VideoItemsDataGrid.GetRow(newVideoRowIndex);
                                        if (selectedRow != null)
                                        {
                                            // Moves keyboard focus into the newly selected row.
                                            selectedRow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                                        }
                                    }
                                    // A video whose view model has no player window stays loaded
                                    // but is not shown.
                                    if (newVideo.VideoPlayerWindow != null)
                                    {
                                        newVideo.VideoPlayerWindow.Show();
                                        newVideo.SetVideoPlayerWindowToDefaultSize();
                                    }
                                }
                                break;
                        }
                    }
                } // void foreach() to enumerate each selected filename
            }
        }

        /// <summary>
        /// Reads the address typed in the add-live-stream window from the command parameter,
        /// remembers it in the auto-complete list, opens it as a video and closes the add window
        /// once a player window exists; exceptions close the window and are logged.
        /// </summary>
        public void AddLiveStream()
        {
            try
            {
                // The parameter is read from the command instance built by AddLiveStreamCommand,
                // so the view must bind the address text to that command's parameter.
                RelayCommand o = (RelayCommand)this.addLiveStreamCommand;
                if (o.CommandParameter == null)
                {
                    // CanExecute of the ICommand should prevent this from ever being hit
                    return;
                }
                // The parameter is stored as the UdpAddress property, raising its change
                // notification.
                string comboTextUdp = o.CommandParameter.ToString();
                this.UdpAddress = comboTextUdp;
                // Duplicates and blank or whitespace-only text are never added to the
                // auto-complete list.
                if (!this.autoCompleteUdpAddressCollection.Contains(comboTextUdp))
                {
                    if (!string.IsNullOrWhiteSpace(comboTextUdp))
                    {
                        // After the list has been cleared it is empty, so the leading empty entry
                        // is restored first; for example an empty list becomes an empty entry plus
                        // the new address before sorting.
                        if (this.autoCompleteUdpAddressCollection.Count == 0)
                        {
                            this.autoCompleteUdpAddressCollection.Add("");
                        }
                        this.autoCompleteUdpAddressCollection.Add(comboTextUdp);
                        // Keeps the list sorted by the address string each time an entry is added.
                        this.autoCompleteUdpAddressCollection.Sort(p => p);
                    }
                }

                // Uses the address just stored in UdpAddress.
                ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM newVideo = this.masterVideoVM.MasterVideoVMController.CreateVideoItemVM(UdpAddress);
                if (newVideo == null)
                {
                    // On failure the add window stays open so the address can be corrected.
                    MessageBox.Show("The video could not be loaded.  Please check the file or stream and try again.", "Add Video", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // The add window is closed only when the new video has a player window to show.
                if (newVideo.VideoPlayerWindow != null)
                {
                    if (videoAddLiveStreamWindow != null)
                    {
                        videoAddLiveStreamWindow.Close();
                        videoAddLiveStreamWindow = null;
                    }
                    newVideo.VideoPlayerWindow.Show();
                    newVideo.SetVideoPlayerWindowToDefaultSize();
                }
            }
            catch (Exception ex)
            {
                // Closing here keeps a failed attempt from leaving the add window open behind the
                // error.
                if (videoAddLiveStreamWindow != null)
                {
                    videoAddLiveStreamWindow.Close();
                    videoAddLiveStreamWindow = null;
                }
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Asks for confirmation and then empties the list completely, including its leading empty
        /// entry.
        /// </summary>
        private void ClearAutoCompleteUdpAddressCollection()
        {
            if (System.Windows.MessageBox.Show("Are you sure you want to clear the auto-complete list?", "Clear Auto-Complete?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                autoCompleteUdpAddressCollection.Clear();
            }
        }

        /// <summary>
        /// Removes marks and digitized graphics from every loaded video; an exception stops the
        /// loop at that video and is logged only at Info level.
        /// </summary>
        private void ClearAllVideoMarks()
        {
            try
            {
                foreach (var vi in this.masterVideoVM.Videos)
                {
                    vi.VideoItem.VideoGraphicsController.RemoveAllMarks();
                    vi.VideoItem.VideoDigitizingController.ClearAllGraphics();
                }
            }
            catch (Exception ex)
            {
                log.Info(ex.Message, ex);
            }
        }

        /// <summary>
        /// Configures video recording point archiving to geodatabase
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="videoItem"></param>
        public void ConfigureVideoRecording(MetadataArchivingProperties propertyName, ESRI.ArcGIS.Video.Base.Model.IVideoItem videoItem)
        {
            // A null item is ignored, so handlers can call this before any video is selected.
            if (videoItem == null)
            {
                return;
            }

            // Only archiving-related property names reconfigure archiving; any other name leaves
            // it unchanged.
            if (propertyName == MetadataArchivingProperties.IsVideoArchivingEnabled || MetadataArchivingProperties.PlatformFCName == propertyName || MetadataArchivingProperties.FrameCenterFCName == propertyName || MetadataArchivingProperties.FrameOutlineFCName == propertyName ||
                MetadataArchivingProperties.MetadataRecordingFilePath == propertyName)
            {
                // Stops this item's archiving and restarts it with the current settings if it is
                // still enabled.
                ConfigureMetadataArchiving(videoItem);
            }
            else if (MetadataArchivingProperties.StorageType == propertyName)
            {
                // A storage type change reconfigures archiving in the same way as the names above.
                ConfigureMetadataArchiving(videoItem);
            }
        }

        /// <summary>
        /// Unconditional overload for callers that want archiving reconfigured regardless of which
        /// property changed.
        /// </summary>
        public void ConfigureVideoRecording(ESRI.ArcGIS.Video.Base.Model.IVideoItem videoItem)
        {
            ConfigureMetadataArchiving(videoItem);
        }

        /// <summary>
        /// Validates the address, builds the item info and master controller, and returns null if
        /// either step fails; otherwise attaches every sub-controller, wraps the item in a
        /// VideoItemVM, subscribes the change handlers and adds it to Videos. inputId forces a
        /// VideoID and elapsedTime sets the initial slider position.
        /// </summary>
        public ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM CreateVideoItemVM(string uriString, int inputId = -1, TimeSpan? elapsedTime = null)
        {
            string fileOrStreamName = string.Empty;
            bool isHttp = false;
            Uri uri = null;
            // ValidateUri fills the name, the HTTP flag and the Uri; a false result returns null
            // before anything is created.
            if (!GeneralFunctions.ValidateUri(uriString, ref fileOrStreamName, ref isHttp, ref uri))
            {
                return null;
            }

            // HTTP sources become streams named by their original string; everything else is an
            // archive named by its file or stream name. Digitizing defaults start enabled here
            // whatever the controller-wide flag says.
            IVideoItemInfo newVideoItemInfo = new VideoItemInfo()
            {
                ShortName = isHttp ? uri.OriginalString : fileOrStreamName,
                IsAddDefaultDataWhenDigitizingEnabled = true,
                VideoFileType = isHttp ? VideoFileType.Stream : VideoFileType.Archive,
                VideoID = GenerateVideoID(inputId),
                SourceUri = uri,
                IsFrameOutlineCorrectionEnabled = true
            };
            // The item is not yet in Videos, so nothing reacts to it until the add near the end.
            IVideoItem newVideoItem = new VideoItem(newVideoItemInfo);

            bool isEnabled = false;
            // The master controller reports through isEnabled whether it could open the source; on
            // false the partly built item is dropped and null is returned.
            newVideoItem.VideoMasterController = new ESRI.ArcGIS.Video.GvPar.Controller.GvParVideoMasterController(newVideoItem, ref isEnabled);
            if (isEnabled == false)
            {
                return null;
            }

            // Step increments are 1 second for live streams and 4 seconds for archived files.
            int defaultTime = 0;
            if (newVideoItem.VideoItemInfo.IsLiveStream)
            {
                defaultTime = 1;
            }
            else
            {
                defaultTime = 4;
            }
            newVideoItem.VideoMasterController.VideoPlayerController.StepBackwardTimeIncrement = new TimeSpan(0, 0, defaultTime);
            newVideoItem.VideoMasterController.VideoPlayerController.StepForwardTimeIncrement = new TimeSpan(0, 0, defaultTime);

            newVideoItem.VideoGenerateImagesController = new VideoGenerateImagesController(newVideoItem);

            // Archiving starts off; the rate defaults to 20 and recordings use the wmv extension.
            IVideoRecordingInfo newVideoRecordingInfo = new VideoRecordingInfo()
            {
                IsVideoArchivingEnabled = false,
                RecordingRate = this.defaultRecordingRate,
                SelectedVideoFileExtension = VideoFileExtensions.wmv
            };

            string gxCatalogDefaultDatabaseDirectory = string.Empty;
            // The cleaned short name becomes the CSV file name for metadata recording.
            string cleanVideoItemInfoShortName = GeneralFunctions.RemoveSpecialCharacters(newVideoItem.VideoItemInfo.ShortName);
            try
            {
                // The CSV goes beside the default geodatabase; if the catalog lookup throws, the
                // temporary folder is used and the error is logged.
                IGxCatalogDefaultDatabase gxCatalogDefaultDatabase = GeneralArcObjectsFunctions.GetGxCatalogDefaultDatabase();
                gxCatalogDefaultDatabaseDirectory = System.IO.Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);
                gxCatalogDefaultDatabaseDirectory = gxCatalogDefaultDatabaseDirectory + "\\" + cleanVideoItemInfoShortName + ".csv";
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                gxCatalogDefaultDatabaseDirectory = System.IO.Path.GetTempPath() + "\\" + cleanVideoItemInfoShortName + ".csv";
            }
            newVideoRecordingInfo.MetadataRecordingFilePath = gxCatalogDefaultDatabaseDirectory;

            // The recording info's change events route to VideoRecordingInfo_PropertyChanged, and
            // DeleteVideo removes that subscription.
            newVideoItem.VideoRecordingController = new VideoRecordingController(newVideoItem, newVideoRecordingInfo);
            newVideoItem.VideoRecordingController.VideoRecordingInfo.PropertyChanged += new PropertyChangedEventHandler(VideoRecordingInfo_PropertyChanged);

            newVideoItem.VideoBookmarkController = new VideoBookmarkController(newVideoItem);
            // The bookmark controller receives the current PowerPoint path and slide flags at
            // creation; later changes are pushed by the update methods.
            newVideoItem.VideoBookmarkController.DefaultPowerPointDirectoryAndFileName = DefaultPowerPointDirectoryAndFileName;

            newVideoItem.VideoBookmarkController.IsCreateFrameOutlinePowerPointSlideEnabled = IsCreateFrameOutlinePowerPointSlideEnabled;
            newVideoItem.VideoBookmarkController.IsCreateFullExtentPowerPointSlideEnabled = IsCreateFullExtentPowerPointSlideEnabled;
            newVideoItem.VideoBookmarkController.IsCreateVideoFrameControlPowerPointSlideEnabled = IsCreateVideoFrameControlPowerPointSlideEnabled;

            // The view model shares the owner handle and hardware acceleration controller with the
            // other videos.
            ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM newVideo = new ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM(newVideoItem, OwnerWindowHandle, HardwareAccelerationController);
            // This video player is important because it contains the video control.
            newVideo.VideoPlayerWindow.IsManuallyResizeVideoPlayerWindowEnabled = this.IsManuallyResizeVideoPlayerWindowsEnabled;

            // The start position is written in milliseconds; for example 90 seconds sets the
            // primary slider to 90000.
            if (elapsedTime != null && elapsedTime.HasValue)
            {
                newVideo.VideoPlayerWindow.VideoPlaybackControl.VideoRangeSlider.PrimarySliderValue = elapsedTime.Value.TotalMilliseconds;
            }

            // These three subscriptions are removed again in DeleteVideo.
            newVideo.BookmarksEditedEvent += new EventHandler(videoItemVM_BookmarksEditedEvent);
            newVideo.VideoItem.VideoBookmarkController.Bookmarks.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Bookmarks_CollectionChanged);
            newVideo.VideoItem.VideoBookmarkController.PropertyChanged += new PropertyChangedEventHandler(VideoBookmarkController_PropertyChanged);

            // The graphics controller must exist before the add to Videos, because
            // Videos_CollectionChanged assigns its graphic tracker.
            newVideoItem.VideoGraphicsController = new VideoGraphicsController(newVideo);
            // Graphics are drawn using the focus map's spatial reference at the time the video is
            // created.
            newVideoItem.VideoGraphicsController.MapSpatialReference = GeneralArcObjectsFunctions.GetFocusMapSpatialReference(true);

            // Also required before the add to Videos, which assigns the digitizing controller its
            // own graphic tracker.
            newVideoItem.VideoDigitizingController = new ESRI.ArcGIS.Video.Integration.Controller.VideoDigitizingController(newVideo);

            // Time sync starts disabled with a 5 minute backward buffer and no forward buffer; the
            // handler subscribed next keeps at most one video with sync enabled.
            IVideoTimeSyncInfo newVideoTimeSyncInfo = new VideoTimeSyncInfo(newVideoItem.VideoItemInfo.VideoID)
            {
                RefreshRate = 5d,
                TimeForwardBuffer = 0,
                TimeForwardBufferUnits = "seconds",
                TimeBackwardBuffer = 5,
                TimeBackwardBufferUnits = "minutes",
                IsSyncTimeExtentToVideoEnabled = false
            };
            newVideoItem.VideoTimeSyncController = new VideoTimeSyncController(newVideoItem, newVideoTimeSyncInfo);
            newVideoItem.VideoTimeSyncController.VideoTimeSyncInfo.PropertyChanged += new PropertyChangedEventHandler(VideoTimeSyncInfo_PropertyChanged);

            // Every video shares the controller-wide transform controller instead of getting its
            // own.
            newVideoItem.VideoXFormController = this.VideoXFormController;

            newVideoItem.VideoPanZoomController = new VideoPanZoomController(newVideo);
            

            // Archived files start showing the Play button rather than Pause.
            if (!newVideoItemInfo.IsLiveStream)
            {
                newVideo.PauseButtonVisibility = false;
                newVideo.PlayButtonVisibility = true;
            }

            // New videos take the controller's current units.
            newVideo.UnitsOfMeasure = UnitsOfMeasure;
            // The add raises Videos_CollectionChanged, which creates the graphic trackers and
            // re-evaluates the refresh and follow timers.
            this.masterVideoVM.Videos.Add(newVideo);

            // Menus are rebuilt so they include the new video.
            this.masterVideoVM.FillMenuItems();
            if (newVideoItemInfo.IsLiveStream == false)
            {
                // Archived files loop when they reach the end; live streams do not.
                newVideoItem.VideoMasterController.IsVideoLoopingEnabled = true;
            }

            return newVideo;
        }

        /// <summary>
        /// Use the custom refresh to refresh the input active view, only in the specified ranges of the active view
        /// </summary>
        private void CustomRefresh(IActiveView activeView, IEnvelope followEnvelope)
        {
            // Redraws the geography, background and graphics phases limited to the given envelope
            // instead of the whole view.
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, followEnvelope);
            activeView.PartialRefresh(esriViewDrawPhase.esriViewBackground, null, followEnvelope);
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, followEnvelope);
        }

        public void DeleteSelectedVideo()
        {
            // Requires a selected video, which the delete command's CanExecute guarantees; only an
            // explicit No cancels.
            if (MessageBox.Show("Are you sure you want to remove '" + this.masterVideoVM.SelectedVideo.VideoItem.VideoItemInfo.ShortName + "' from the Video Manager?",
                                "ArcMap Video", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            // Passes true so subscribers of OnDeleteVideoEvent are told which video was removed.
            DeleteVideo(this.masterVideoVM.SelectedVideo, this.masterVideoVM, true);
        }

        public void DeleteAllVideos()
        {
            // Nothing happens when there are no videos, so the archiver is not touched either.
            if (this.masterVideoVM.Videos != null && this.masterVideoVM.Videos.Count > 0)
            {
                // Iterates a reversed snapshot because DeleteVideo removes each item from Videos
                // during the loop; these deletes raise no delete event.
                foreach (var vi in this.masterVideoVM.Videos.Reverse().ToList())
                {
                    DeleteVideo(vi, this.masterVideoVM);
                }
                // Update the MetadataArchiverWorker
                ArchiveWorkerUpdate();
            }
        }

        /// <summary>
        /// Tears a video down in order: pause, stop image generation and recording, stop frame
        /// delivery, destroy players, remove graphics, unsubscribe handlers, dispose and clear
        /// references, then remove it from Videos and update timers and menus. Any exception is
        /// logged and leaves the remaining steps undone.
        /// </summary>
        private void DeleteVideo(ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM videoItemVM, ESRI.ArcGIS.Video.Integration.ViewModel.MasterVideoVM master, bool fireOnDeleteVideoEvent = false)
        {
            try
            {
                // Must be done before anything is cleared
                videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.Pause();

                // The ID is captured before VideoItemInfo is cleared below, because it is needed
                // to find the graphics controllers and for the delete event arguments.
                int videoID = videoItemVM.VideoItem.VideoItemInfo.VideoID;

                // Stop generating images
                if (videoItemVM.VideoItem.VideoGenerateImagesController.IsGenerateImagesEnabled)
                {
                    // Image generation is stopped only when it is running.
                    videoItemVM.VideoItem.VideoGenerateImagesController.StopGeneratingImages();
                }

                // Stop recording live-stream metadata to CSV
                if (videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.IsRecordingLiveStream)
                {
                    // Live-stream CSV recording is stopped only when it is active.
                    videoItemVM.VideoItem.VideoRecordingController.StopRecordingLiveStream();
                }

                // Stop recording metadata to geodatabase
                if (videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.IsVideoArchivingEnabled)
                {
                    // Called only while geodatabase archiving is enabled, so it ends that
                    // recording before the video is destroyed.
                    videoItemVM.VideoItem.VideoRecordingController.StartStopRecording();
                }

                // Stop sending video frame images
                videoItemVM.VideoItem.VideoMasterController.IsReceiveBitmapImagesEnabled = false;

                // Destroy video
                videoItemVM.VideoItem.VideoMasterController.DestroyVideoPlayers();

                // Find the graphics controllers belonging to this video
                IVideoGraphicsController[] vgcArray = this.masterVideoVM.Videos
                                                        .Where(v => v.VideoItem.VideoItemInfo.VideoID == videoID)
                                                        .Select(vi => vi.VideoItem.VideoGraphicsController)
                                                        .ToArray();

                // Remove the graphics of this video
                if (vgcArray.Length > 0)
                {
                    // CurrentGraphicTracker is the tracker created last by CreateGraphicTracker,
                    // which may belong to another video; its updates are suspended during the
                    // removal and resumed afterwards.
                    CurrentGraphicTracker.SuspendUpdate = true;
                    foreach (var item in vgcArray)
                    {
                        // Graphic infos are removed only when the tracker holds any, and the
                        // tracker reference is dropped either way.
                        if (item.GraphicTracker.Count > 0)
                        {
                            item.RemoveAllGraphicInfos();
                        }
                        item.GraphicTracker = null;
                    }
                    CurrentGraphicTracker.SuspendUpdate = false;
                }

                // Remove events
                videoItemVM.BookmarksEditedEvent -= new EventHandler(videoItemVM_BookmarksEditedEvent);
                // A new delegate for the same method on the same target compares equal, so these
                // removals detach the handlers added in CreateVideoItemVM.
                videoItemVM.VideoItem.VideoBookmarkController.Bookmarks.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Bookmarks_CollectionChanged);
                videoItemVM.VideoItem.VideoBookmarkController.PropertyChanged -= new PropertyChangedEventHandler(VideoBookmarkController_PropertyChanged);
                videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.PropertyChanged -= new PropertyChangedEventHandler(VideoRecordingInfo_PropertyChanged);
                videoItemVM.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.PropertyChanged -= new PropertyChangedEventHandler(VideoTimeSyncInfo_PropertyChanged);


                // Dispose the view model to clean up its resources
                videoItemVM.Dispose();

                // After Dispose the references are cleared, so any later access to these members
                // of the deleted view model sees null.
                videoItemVM.HardwareAccelerationController = null;
                videoItemVM.VideoItem.VideoBookmarkController = null;
                videoItemVM.VideoItem.VideoDigitizingController = null;
                videoItemVM.VideoItem.VideoGraphicsController = null;
                videoItemVM.VideoItem.VideoGenerateImagesController = null;
                videoItemVM.VideoItem.VideoRecordingController = null;
                videoItemVM.VideoItem.VideoTimeSyncController = null;
                videoItemVM.VideoItem.VideoXFormController = null;
                videoItemVM.VideoItem.VideoPanZoomController = null;
                videoItemVM.VideoItem.VideoMasterController = null;
                videoItemVM.VideoItem.VideoItemInfo = null;
                videoItemVM.VideoBookmarkContextMenuCommand = null;
                videoItemVM.VideoBookmarkSearchCommand = null;
                videoItemVM.VideoBookmarkCommandManager = null;
                videoItemVM.VideoPlayerCommandManager = null;

                // The removal raises Videos_CollectionChanged, which rewires the activation
                // handlers of the remaining videos.
                master.Videos.Remove(videoItemVM);

                // Only removing the last video stops the archiver worker.
                if (master.Videos.Count == 0)
                {
                    // Update the MetadataArchiverWorker
                    ArchiveWorkerUpdate();
                }

                // Both timers are re-evaluated, so they switch off once no videos remain.
                AutoGraphicsRefreshEnabledUpdate();
                AutoFollowRefreshEnabledUpdate();
                // Menus are rebuilt without the removed video.
                masterVideoVM.FillMenuItems();

                // Only DeleteSelectedVideo asks for the event; DeleteAllVideos removes silently.
                if (fireOnDeleteVideoEvent == true)
                {
                    OnDeleteVideo(new OnDeleteVideoArgs(){
                        VideoID = videoID
                    });
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Fits the active view around the given WGS 1984 points; a degenerate envelope (one point
        /// or points on a line) keeps the current scale and centers the view on the first point
        /// instead.
        /// </summary>
        private void ExpandActiveViewAroundPoints(double xRatio, double yRatio, IEnumerable<WKSPoint> points)
        {
            // Null or empty input leaves the view unchanged.
            if (points == null || points.Count() == 0)
            {
                return;
            }

            // The helper returns the bounding extent of the points; an empty result also leaves
            // the view unchanged.
            IEnvelope visibleEnvelope = GeneralArcObjectsFunctions.CalculateVisibleExtent(points);
            if (visibleEnvelope.IsEmpty)
            {
                return;
            }

            if (visibleEnvelope != null)
            {
                // The envelope is tagged as WGS 1984, then scaled by the ratios around its center;
                // for example a width of 10 with xRatio 1.2 becomes 12.
                visibleEnvelope.SpatialReference = wgs1984SpatialReference;
                visibleEnvelope.Expand(xRatio, yRatio, true);

                // A zero width or height cannot be used as an extent, so the current view is
                // recentered on the first point instead.
                if (visibleEnvelope.Width == 0 || visibleEnvelope.Height == 0)
                {
                    IPoint oPoint = new PointClass()
                    {
                        X = points.First().X,
                        Y = points.First().Y,
                        SpatialReference = wgs1984SpatialReference
                    };

                    // The point is projected only when the view uses a different spatial
                    // reference.
                    if (ArcMap.Document.ActiveView.Extent.SpatialReference != wgs1984SpatialReference)
                    {
                        oPoint.Project(ArcMap.Document.ActiveView.Extent.SpatialReference);
                    }

                    // The current extent is recentered and assigned back, so the view keeps its
                    // scale.
                    IEnvelope newEnvelope = ArcMap.Document.ActiveView.Extent;
                    newEnvelope.CenterAt(oPoint);

                    ArcMap.Document.ActiveView.Extent = newEnvelope;
                }
                else
                {
                    ArcMap.Document.ActiveView.Extent = visibleEnvelope;
                }

                // A full refresh follows either kind of extent change.
                ArcMap.Document.ActiveView.Refresh();
            }
            return;
        }

        /// <summary>
        /// The flag comes from the bool parameter of FollowAllVideosCommand and turns following on
        /// or off for every loaded video.
        /// </summary>
        private void FollowAllVideos(bool isFollowAllVideosEnabled)
        {
            foreach (var arr in this.masterVideoVM.Videos)
            {
                if (isFollowAllVideosEnabled)
                {
                    arr.VideoItem.VideoGraphicsController.EnableFollow();
                }
                else
                {
                    arr.VideoItem.VideoGraphicsController.DisableFollow();
                }
            }
        }

        /// <summary>
        /// Generates a unique ID for new Videos.
        /// </summary>
        private int GenerateVideoID(int inputID)
        {
            // An explicit inputID is returned unchanged whether or not a loaded video already has
            // it. Otherwise the lowest unused ID below the current highest is reused, or highest
            // plus one when there is no gap. For IDs {0,1,3} the candidates are {0,1,2} minus the
            // used IDs, giving 2; for {0,1,2} there is no gap, giving 3; with no videos the result
            // is 0.
            int videoID = -1;
            if (inputID != -1)
            {
                videoID = inputID;
            }
            else if (inputID == -1 && this.masterVideoVM.Videos.Count == 0)
            {
                videoID = 0;
            }
            else if (inputID == -1 && this.masterVideoVM.Videos.Count > 0)
            {
                // Ordering by VideoID and taking the last entry gives the highest ID in use.
                IVideoItemInfo highest = this.masterVideoVM.Videos
                                        .Select(vi => vi.VideoItem.VideoItemInfo)
                                        .OrderBy(vi => vi.VideoID)
                                        .Last();

                // Range(0, highest) covers 0 up to highest minus one, so the highest ID itself is
                // never a candidate.
                IEnumerable<int> rangeOfIDs = Enumerable.Range(0, highest.VideoID).Except(this.masterVideoVM.Videos
                                                                                                            .Select(vi => vi.VideoItem.VideoItemInfo.VideoID)
                                                                                                            .ToArray());

                if (rangeOfIDs.Count() > 0)
                {
                    videoID = rangeOfIDs.Min();
                }
                else
                {
                    videoID = highest.VideoID + 1;
                }
            }
            return videoID;
        }

        private void HideAllVideoMapGraphics()
        {
            // Turns every graphics flag off and removes the drawn graphics and digitized graphics
            // of every video; ShowAllVideoMapGraphics only turns the flags back on.
            this.masterVideoVM.Videos.ToList().ForEach(x =>
            {
                x.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFieldOfViewEnabled = false;
                x.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameCenterEnabled = false;
                x.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameOutlineEnabled = false;
                x.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsGraphicsEnabled = false;
                x.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformPositionEnabled = false;

                x.VideoItem.VideoGraphicsController.RemoveAllGraphicInfos();
                x.VideoItem.VideoDigitizingController.ClearAllGraphics();
            });
        }

        private void KeyFramesOnlyAllVideos(bool isKeyFramesOnlyEnabled)
        {
            foreach (var arr in this.masterVideoVM.Videos)
            {
                // Applies the key-frames-only mode to every loaded video; the command allows it
                // only when videos exist.
                arr.VideoItem.VideoMasterController.KeyFramesOnly = isKeyFramesOnlyEnabled;
            }
        }

        private void RefreshAllVideoMapGraphics()
        {
            // Clears the graphic infos and digitized graphics of every loaded video; nothing is
            // drawn in this method itself.
            foreach (var vi in this.masterVideoVM.Videos)
            {
                vi.VideoItem.VideoGraphicsController.RemoveAllGraphicInfos();
                vi.VideoItem.VideoDigitizingController.ClearAllGraphics();
            }
        }

        public void SeekToTimeSpan(TimeSpan timeSpan, ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM videoItemVM)
        {
            // A hidden player is shown and activated before seeking so the frame is visible.
            if (videoItemVM.VideoPlayerWindow != null &&
                    videoItemVM.VideoPlayerWindow.Visibility != Visibility.Visible)
            {
                videoItemVM.VideoPlayerWindow.Show();
                videoItemVM.VideoPlayerWindow.Activate();
            }

            // The first seek positions the video so the graphics refresh, zoom and trail clear
            // that follow use the new time.
            videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.SeekTo(timeSpan, false, true);
            videoItemVM.VideoItem.VideoGraphicsController.RefreshGraphics();
            // Zooms to the video's visible extent expanded by 2.2, the same factor as
            // FullExtentExpanded follow.
            videoItemVM.VideoItem.VideoGraphicsController.ZoomToVisibleExtent(2.2, 2.2);
            videoItemVM.VideoItem.VideoGraphicsController.ClearGraphicInfoPlatformTrail();

            // Map geometry and marks are overlaid on the video only for the features that are
            // enabled on this video.
            if (videoItemVM.VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
            {
                videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
            }
            if (videoItemVM.VideoItem.VideoDigitizingController.IsMarkingEnabled)
            {
                videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
            }

            //Play before seek allows VLC to be more accurate.
            ESRI.ArcGIS.Video.Common.Enums.VideoState state = videoItemVM.VideoItem.VideoMasterController.VideoState;
            videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.Play();
            
            videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.SeekTo(timeSpan, false, true);

            // The state captured before Play decides whether to pause again, so a paused video
            // stays paused; any other state is left playing after the second seek.
            if (state == VideoState.Paused)
            {
                videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.Pause();
            }

            // The time slider controls are updated after the final seek.
            videoItemVM.UpdateTimeSliderControls();
        }

        private void SetDefaultPowerPointDirectoryAndFileName()
        {
            // Lets the user choose a new PowerPoint file; the choice is accepted only if its
            // directory exists and its extension is .ppt or .pptx, and any exception is logged
            // with the path left unchanged.
            try
            {
                string oldDefaultPowerPointFileNameOnly = System.IO.Path.GetFileName(this.DefaultPowerPointDirectoryAndFileName);
                // A blank current file name falls back to FullMotionVideo.ppt as the suggested
                // name.
                if (string.IsNullOrEmpty(oldDefaultPowerPointFileNameOnly) || string.IsNullOrWhiteSpace(oldDefaultPowerPointFileNameOnly))
                {
                    oldDefaultPowerPointFileNameOnly = "FullMotionVideo.ppt";
                }

                SaveFileDialog savefiledialog = new SaveFileDialog();
                savefiledialog.FileName = oldDefaultPowerPointFileNameOnly;
                savefiledialog.Filter = "PowerPoint (.ppt)|*.ppt|PowerPoint (.pptx)|*.pptx";
                savefiledialog.DefaultExt = ".ppt";
                savefiledialog.AddExtension = true;
                savefiledialog.CheckPathExists = true;

                string oldDefaultPowerPointDirectoryOnly = string.Empty;
                // With no current path, the default geodatabase directory is the starting point.
                if (string.IsNullOrEmpty(this.DefaultPowerPointDirectoryAndFileName) || string.IsNullOrWhiteSpace(this.DefaultPowerPointDirectoryAndFileName))
                {
                    IGxCatalogDefaultDatabase gxCatalogDefaultDatabase = GeneralArcObjectsFunctions.GetGxCatalogDefaultDatabase();
                    oldDefaultPowerPointDirectoryOnly = System.IO.Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);
                }
                else
                {
                    oldDefaultPowerPointDirectoryOnly = System.IO.Path.GetDirectoryName(this.DefaultPowerPointDirectoryAndFileName);
                }

                // If the old directory exists, save in the old directory
                if (System.IO.Directory.Exists(oldDefaultPowerPointDirectoryOnly))
                {
                    savefiledialog.InitialDirectory = oldDefaultPowerPointDirectoryOnly;
                }
                // Else save in the gx catalog geodatabase directory
                else
                {
                    IGxCatalogDefaultDatabase gxCatalogDefaultDatabase = GeneralArcObjectsFunctions.GetGxCatalogDefaultDatabase();
                    savefiledialog.InitialDirectory = System.IO.Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);
                }

                // Only a true result counts; a cancelled dialog leaves the path unchanged.
                Nullable<bool> dialogResult = savefiledialog.ShowDialog();
                string newDefaultPowerPointDirectoryAndFileName = null;
                if (dialogResult == true)
                {
                    newDefaultPowerPointDirectoryAndFileName = savefiledialog.FileName;
                }

                if (!string.IsNullOrEmpty(newDefaultPowerPointDirectoryAndFileName) && !string.IsNullOrWhiteSpace(newDefaultPowerPointDirectoryAndFileName))
                {
                    string extension = System.IO.Path.GetExtension(newDefaultPowerPointDirectoryAndFileName);
                    if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(newDefaultPowerPointDirectoryAndFileName)))
                    {
                        // The extension check is case-sensitive, so only lowercase .ppt or .pptx
                        // names are stored; anything else is ignored without a message.
                        if (extension == ".ppt" || extension == ".pptx")
                        {
                            // One, overall directory
                            this.DefaultPowerPointDirectoryAndFileName = newDefaultPowerPointDirectoryAndFileName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void ShowAllVideoMapGraphics()
        {
            // Turns every graphics flag back on for every video; unlike HideAllVideoMapGraphics it
            // removes nothing.
            this.masterVideoVM.Videos.ToList().ForEach(x =>
            {
                x.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFieldOfViewEnabled = true;
                x.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameCenterEnabled = true;
                x.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameOutlineEnabled = true;
                x.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsGraphicsEnabled = true;
                x.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformPositionEnabled = true;
            });
        }

        public void ShowAddLiveStreamWindow()
        {
            // Only one add-live-stream window exists at a time; any earlier one is closed first.
            if (this.videoAddLiveStreamWindow != null)
            {
                this.videoAddLiveStreamWindow.Close();
                this.videoAddLiveStreamWindow = null;
            }
            // Reset before the new window binds, so it opens with an empty address; the field is
            // written directly, so no change notification is raised.
            udpAddress = string.Empty;
            this.videoAddLiveStreamWindow = new VideoAddLiveStreamWindow();
            this.videoAddLiveStreamWindow.DataContext = this;

            if (OwnerWindowHandle != null)
            {
                this.videoAddLiveStreamWindow.SetOwnerFromHandle(OwnerWindowHandle.Value);
            }

            this.videoAddLiveStreamWindow.Show();
        }

        public void ShowVideoSearchWindow()
        {
            // The search controller is created on first use with the owner handle set in the
            // constructor, then reused.
            if (this.VideoSearchController == null)
            {
                this.VideoSearchController = new VideoSearchController(this.masterVideoVM, OwnerWindowHandle.Value);
            }
            if (this.VideoSearchController != null)
            {
                this.VideoSearchController.ShowVideoSearchWindow();
            }
        }

        public void ShowVideoExportDataWindow()
        {
            // Any earlier export window is closed, so only one is open at a time.
            if (this.videoExportDataWindow != null)
            {
                this.videoExportDataWindow.Close();
                this.videoExportDataWindow = null;
            }

            this.videoExportDataWindow = new VideoExportDataWindow();
            this.videoExportDataWindow.DataContext = this;

            if (OwnerWindowHandle != null)
            {
                this.videoExportDataWindow.SetOwnerFromHandle(OwnerWindowHandle.Value);
            }
            this.videoExportDataWindow.Show();
        }

        private void UpdateDefaultPowerPointDirectoryAndFileNameProperties()
        {
            // Copies the PowerPoint path to every loaded video only when its directory exists, its
            // file name passes IsValidFileName and its extension is .ppt or .pptx; for example a
            // .pptx in an existing folder is copied, while a path in a missing folder leaves every
            // video's value unchanged.
            bool isValidFileAndDirectory = false;
            string directoryOnly = System.IO.Path.GetDirectoryName(this.DefaultPowerPointDirectoryAndFileName);
            string fileNameOnly = System.IO.Path.GetFileName(this.DefaultPowerPointDirectoryAndFileName);

            if (Directory.Exists(directoryOnly) && GeneralFunctions.IsValidFileName(fileNameOnly, false))
            {
                string fileNameExtOnly = System.IO.Path.GetExtension(fileNameOnly);
                if (fileNameExtOnly == ".ppt" || fileNameExtOnly == ".pptx")
                {
                    isValidFileAndDirectory = true;
                }
                else
                {
                    isValidFileAndDirectory = false;
                }
            }
            else
            {
                isValidFileAndDirectory = false;
            }

            if (isValidFileAndDirectory == true)
            {
                foreach (var vi in this.masterVideoVM.Videos)
                {
                    // One, overall directory
                    vi.VideoItem.VideoBookmarkController.DefaultPowerPointDirectoryAndFileName = this.DefaultPowerPointDirectoryAndFileName;
                }
            }
        }

        public void UpdateCreatePointSlideProperties()
        {
            // All three flags are copied to every video, whichever one changed.
            foreach (var vi in this.masterVideoVM.Videos)
            {
                vi.VideoItem.VideoBookmarkController.IsCreateFrameOutlinePowerPointSlideEnabled = IsCreateFrameOutlinePowerPointSlideEnabled;
                vi.VideoItem.VideoBookmarkController.IsCreateFullExtentPowerPointSlideEnabled = IsCreateFullExtentPowerPointSlideEnabled;
                vi.VideoItem.VideoBookmarkController.IsCreateVideoFrameControlPowerPointSlideEnabled = IsCreateVideoFrameControlPowerPointSlideEnabled;
            }
        }

        private void ZoomToAllOpenVideos()
        {
            // Collects the vertices of every video whose player window is visible and has graphics
            // info, then fits the map view around all of them with a 1.2 expansion; exceptions are
            // logged.
            try
            {
                List<WKSPoint> vertexesList = new List<WKSPoint>();

                foreach (var vi in this.masterVideoVM.Videos)
                {
                    if (vi.VideoPlayerWindow.IsVisible && vi.VideoItem.VideoGraphicsController.VideoGraphicsInfo != null)
                    {
                        vertexesList.AddRange(vi.VideoItem.VideoGraphicsController.GetGraphicVertexes(false, false).ToList());
                    }
                }

                // With no vertices the view is left unchanged.
                if (vertexesList.Count() > 0)
                {
                    ExpandActiveViewAroundPoints(1.2, 1.2, vertexesList);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        #region Event Handlers

        public event EventHandler<ESRI.ArcGIS.Video.Base.Events.OnDeleteVideoArgs> OnDeleteVideoEvent
        {
            // Lock-free subscribe: it combines the new handler with a snapshot and swaps it in
            // with CompareExchange; if another thread changed the delegate meanwhile, the returned
            // value differs from the snapshot and the loop retries with it.
            add
            {
                EventHandler<ESRI.ArcGIS.Video.Base.Events.OnDeleteVideoArgs> onDeleteVideoHandler = onDeleteVideoEvent;
                EventHandler<ESRI.ArcGIS.Video.Base.Events.OnDeleteVideoArgs> currentOnDeleteVideoHandler;
                do
                {
                    currentOnDeleteVideoHandler = onDeleteVideoHandler;
                    EventHandler<ESRI.ArcGIS.Video.Base.Events.OnDeleteVideoArgs> newValue = (EventHandler<ESRI.ArcGIS.Video.Base.Events.OnDeleteVideoArgs>)
                        Delegate.Combine(currentOnDeleteVideoHandler, value);

                    onDeleteVideoHandler = Interlocked.CompareExchange(ref this.onDeleteVideoEvent, newValue, currentOnDeleteVideoHandler);
                }
                while (onDeleteVideoHandler != currentOnDeleteVideoHandler);
            }
            // Same compare-and-swap loop as add, using Delegate.Remove.
            remove
            {
                EventHandler<ESRI.ArcGIS.Video.Base.Events.OnDeleteVideoArgs> onDeleteVideoHandler = onDeleteVideoEvent;
                EventHandler<ESRI.ArcGIS.Video.Base.Events.OnDeleteVideoArgs> currentOnDeleteVideoHandler;
                do
                {
                    currentOnDeleteVideoHandler = onDeleteVideoHandler;
                    EventHandler<ESRI.ArcGIS.Video.Base.Events.OnDeleteVideoArgs> newValue = (EventHandler<ESRI.ArcGIS.Video.Base.Events.OnDeleteVideoArgs>)
                        Delegate.Remove(currentOnDeleteVideoHandler, value);

                    onDeleteVideoHandler = Interlocked.CompareExchange(ref this.onDeleteVideoEvent, newValue, currentOnDeleteVideoHandler);
                }
                while (onDeleteVideoHandler != currentOnDeleteVideoHandler);
            }
        }

        protected virtual void OnDeleteVideo(OnDeleteVideoArgs onDeleteVideoArgs)
        {
            // Raised with this controller as sender; with no subscribers nothing happens.
            if (onDeleteVideoEvent != null)
                onDeleteVideoEvent(this, onDeleteVideoArgs);
        }
        #endregion Event Handlers

        #region Event Handlers

        private void Bookmarks_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Any video's bookmark change rebuilds the menus, but only the selected video's
                // bookmarks are synchronised, whichever video raised the event.
                masterVideoVM.FillMenuItems();
                if (masterVideoVM.IsSelectedVideoValid == true)
                {
                    masterVideoVM.SelectedVideo.VideoItem.VideoBookmarkController.SyncBookmarksDoubleCollection();
                }
            }
            catch (System.Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void MasterVideoVMController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Dispatches the controller's own changes: the refresh rate sets the timer
                // interval, the PowerPoint path is revalidated and copied, and any slide flag
                // copies all three flags to the videos.
                if (e.PropertyName == "GraphicsRefreshRate")
                {
                    UpdateGraphicsRefreshRate(this.GraphicsRefreshRate);
                }
                else if (e.PropertyName == MasterVideoVMController.DefaultPowerPointDirectoryAndFileNamePropertyName)
                {
                    UpdateDefaultPowerPointDirectoryAndFileNameProperties();
                }
                else if (e.PropertyName == "IsCreateFrameOutlinePowerPointSlideEnabled" ||
                    e.PropertyName == "IsCreateFullExtentPowerPointSlideEnabled" ||
                    e.PropertyName == "IsCreateVideoFrameControlPowerPointSlideEnabled")
                {
                    UpdateCreatePointSlideProperties();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void videoItem_AddBookmarkRequested(object sender, EventArgs e)
        {
            try
            {
                // The control doesn't know what the app is supposed to do with the request, so it is handled here
                if (this.masterVideoVM == null)
                {
                    return;
                }
                if (this.masterVideoVM.VideoManagerControl == null)
                {
                    return;
                }
                if (this.masterVideoVM.SelectedVideo == null)
                {
                    return;
                }

                // Add bookmark with configured bookmark text
                this.masterVideoVM.SelectedVideo.VideoItem.VideoBookmarkController.AddBookmark();
            }
            catch (System.Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void videoItemVM_BookmarksEditedEvent(object sender, EventArgs e)
        {
            try
            {
                // The sender must be a VideoItemVM; its own bookmarks are synchronised after the
                // menus are rebuilt.
                masterVideoVM.FillMenuItems();
                //Update api bookmarks
                ((ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM)sender).VideoItem.VideoBookmarkController.SyncBookmarksDoubleCollection();
            }
            catch (System.Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void VideoBookmarkController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only the description visibility setting affects the menu contents, so other
                // properties are ignored.
                if (e.PropertyName == "IsDescriptionVisibleInMenuItems")
                {
                    masterVideoVM.FillMenuItems();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void Videos_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // All activation handlers are removed and then re-added for the current videos, so
                // no window ends up with a duplicate subscription.
                UnwireWindowActivatedEvents();
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    // Note video has already been added to the Videos collection
                    ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM addedItem = e.NewItems[0] as ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM;

                    // Create new graphic trackers, the last one created becomes the current one.
                    addedItem.VideoItem.VideoGraphicsController.GraphicTracker = CreateGraphicTracker();
                    // Each video gets two trackers; the digitizing one is created second, so it
                    // becomes CurrentGraphicTracker.
                    addedItem.VideoItem.VideoDigitizingController.GraphicTracker = CreateGraphicTracker(); //Allows the digitizing to work on an independent copy of the spatial data.

                    // The first tracker makes the graphics timer eligible to run, and any video
                    // makes the follow timer eligible.
                    AutoGraphicsRefreshEnabledUpdate();
                    AutoFollowRefreshEnabledUpdate();
                }
                WireWindowActivatedEvents();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void VideoRecordingInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Archiving is reconfigured for the selected video, whichever video's recording
                // info raised the change; with no selection nothing happens.
                IVideoItem selectedItem = null;
                if (masterVideoVM.SelectedVideo != null && masterVideoVM.SelectedVideo.VideoItem != null)
                {
                    selectedItem = masterVideoVM.SelectedVideo.VideoItem;
                }
                else
                {
                    return;
                }


                MetadataArchivingProperties propertyName;
                // Property names that do not parse into MetadataArchivingProperties are ignored.
                if (Enum.TryParse(e.PropertyName.ToString(), out propertyName))
                {
                    ConfigureVideoRecording(propertyName, selectedItem);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void VideoTimeSyncInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Keeps at most one video syncing the map time extent: any change to a video's
                // sync flag sets the flag to false on all other videos. With videos 0, 1 and 2,
                // enabling it on 1 turns it off on 0 and 2, and the change events those writes
                // raise arrive while the guard is false, so they are ignored.
                if (isVideoTimeSyncInfoPropertyChangedEnabled == true)
                {
                    // Prevent any recursive indefinite loops from happening, so disable any properties changing in this method
                    isVideoTimeSyncInfoPropertyChangedEnabled = false;
                    switch (e.PropertyName)
                    {
                        case "IsSyncTimeExtentToVideoEnabled":
                            // The sender's VideoID identifies the one video left untouched.
                            ESRI.ArcGIS.Video.Integration.Model.VideoTimeSyncInfo vtsiSender = sender as ESRI.ArcGIS.Video.Integration.Model.VideoTimeSyncInfo;
                            int senderVideoID = vtsiSender.VideoID;
                            foreach (var vi in masterVideoVM.Videos)
                            {
                                if (vi.VideoItem.VideoItemInfo.VideoID != senderVideoID)
                                {
                                    vi.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.IsSyncTimeExtentToVideoEnabled = false;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    // Reenable any proeprties changing after this method is called
                    isVideoTimeSyncInfoPropertyChangedEnabled = true;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                // Reenable any proeprties changing after this method is called, even if there was an exception
                isVideoTimeSyncInfoPropertyChangedEnabled = true;
            }
        }

        private void Win_Activated(object sender, EventArgs e)
        {
            try
            {
                // Runs for player, property and metadata windows; when the activated video
                // changes, trick play is enabled only on that video and its grid row is selected
                // and focused.
                ESRI.ArcGIS.Video.Integration.View.VideoWindowBase window = sender as ESRI.ArcGIS.Video.Integration.View.VideoWindowBase;
                if (window != null)
                {
                    if (this.masterVideoVM == null)
                    {
                        return;
                    }
                    if (this.masterVideoVM.VideoManagerControl == null)
                    {
                        return;
                    }
                    if (this.masterVideoVM.VideoManagerControl.VideoItemsDataGrid == null)
                    {
                        return;
                    }
                    DataGrid dataGrid = this.masterVideoVM.VideoManagerControl.VideoItemsDataGrid;

                    int previousWindowID = currentlyActivatedWindowID;
                    // The window's DataContext must be a VideoItemVM; its VideoID becomes the
                    // current one.
                    currentlyActivatedWindowID = (window.DataContext as ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM).VideoItem.VideoItemInfo.VideoID;
                    // Trick play is reconfigured on a change of video, and also whenever the
                    // previous ID is 0, so with a video whose ID is 0 it runs on every activation
                    // of that video.
                    if (previousWindowID == 0 || previousWindowID != currentlyActivatedWindowID)
                    {
                        foreach (var video in this.masterVideoVM.Videos)
                        {
                            if (video.VideoItem.VideoItemInfo.VideoID == currentlyActivatedWindowID)
                            {
                                video.VideoItem.VideoMasterController.ConfigureTrickPlay(true);
                            }
                            else
                            {
                                video.VideoItem.VideoMasterController.ConfigureTrickPlay(false);
                            }
                        }
                    }

                    // The grid selection moves only when a different video was activated.
                    if (previousWindowID != currentlyActivatedWindowID)
                    {
                        // Update the datagrid selected index
                        for (int i = 0; i < dataGrid.Items.Count; i++)
                        {
                            // Rows are matched by VideoID rather than by position in Videos.
                            ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM item = dataGrid.Items.GetItemAt(i) as ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM;
                            if (item.VideoItem.VideoItemInfo.VideoID == currentlyActivatedWindowID)
                            {
                                dataGrid.UpdateLayout();
                                dataGrid.SelectedIndex = i;
                                dataGrid.ScrollIntoView(i, 0);

                                DataGridRow selectedRow = dataGrid.GetRow(i);
                                if (selectedRow != null)
                                {
                                    selectedRow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                                }

                                // Do NOT remove this focus call, or else the video manager window will become the active, focused window every time.  Once a video player window is activated, it must then be given focus.
                                window.Focus();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void WireWindowActivatedEvents()
        {
            // Each handler is removed before being added, so repeated wiring never attaches
            // Win_Activated twice to the same window.
            foreach (ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM item in this.masterVideoVM.Videos)
            {
                ESRI.ArcGIS.Video.Integration.View.VideoPlayerWindow player = item.VideoPlayerWindow;
                if (player != null)
                {
                    player.Activated -= new EventHandler(Win_Activated);
                    player.Activated += new EventHandler(Win_Activated);
                }

                ESRI.ArcGIS.Video.Integration.View.VideoPropertyWindow property = item.VideoPropertyWindow;
                if (property != null)
                {
                    property.Activated -= new EventHandler(Win_Activated);
                    property.Activated += new EventHandler(Win_Activated);
                }

                ESRI.ArcGIS.Video.Integration.View.VideoMetadataWindow2 metadata = item.VideoMetadataWindow;
                if (metadata != null)
                {
                    metadata.Activated -= new EventHandler(Win_Activated);
                    metadata.Activated += new EventHandler(Win_Activated);
                }
            }
        }

        public void UnwireWindowActivatedEvents()
        {
            // Removes the activation handler from the player, property and metadata windows of
            // every loaded video; windows that are null are skipped.
            foreach (ESRI.ArcGIS.Video.Integration.ViewModel.VideoItemVM item in this.masterVideoVM.Videos)
            {
                ESRI.ArcGIS.Video.Integration.View.VideoPlayerWindow player = item.VideoPlayerWindow;
                if (player != null)
                {
                    player.Activated -= new EventHandler(Win_Activated);
                }

                ESRI.ArcGIS.Video.Integration.View.VideoPropertyWindow property = item.VideoPropertyWindow;
                if (property != null)
                {
                    property.Activated -= new EventHandler(Win_Activated);
                }

                ESRI.ArcGIS.Video.Integration.View.VideoMetadataWindow2 metadata = item.VideoMetadataWindow;
                if (metadata != null)
                {
                    metadata.Activated -= new EventHandler(Win_Activated);
                }
            }
        }
        #endregion Event Handlers


        /// <summary>
        /// Its name is one of the two property names given to the follow TimerHelper;
        /// AutoFollowRefreshEnabledUpdate sets it from the video count.
        /// </summary>
        public bool IsAutoFollowEnabled
        {
            get
            {
                return this.isAutoFollowEnabled;
            }
            set
            {
                bool oldValue = this.isAutoFollowEnabled;
                this.isAutoFollowEnabled = value;
                this.OnPropertyChanged("IsAutoFollowEnabled", oldValue, value);
            }
        }
        /// <summary>
        /// Created in AutoFollowRefreshInitialize with AutoFollowRefreshTimerElapsed as its action.
        /// </summary>
        private TimerHelper AutoFollowRefreshTimer { get; set; }

        /// <summary>
        /// The follow interval defaults to 5 seconds.
        /// </summary>
        private TimeSpan autoFollowRefreshInterval = new TimeSpan(0, 0, 0, 5);
        /// <summary>
        /// Its name is the interval property given to the follow TimerHelper.
        /// </summary>
        public TimeSpan AutoFollowRefreshInterval
        {
            get
            {
                return this.autoFollowRefreshInterval;
            }
            set
            {
                TimeSpan oldValue = this.autoFollowRefreshInterval;
                this.autoFollowRefreshInterval = value;
                this.OnPropertyChanged("AutoFollowRefreshInterval", oldValue, value);
            }
        }

        /// <summary>
        /// Gets or sets the follow prefetch extent to be used when refreshing the graphics
        /// </summary>
        public FollowExtentType FollowExtentType
        {
            // Chooses how FollowVertices sizes the view: FullExtent expands by 1.2,
            // FullExtentExpanded and any other value by 2.2, and Manual only recenters while the
            // followed extent still fits.
            get
            {
                return this.followExtentType;
            }
            set
            {
                FollowExtentType oldValue = this.followExtentType;
                this.followExtentType = value;
                this.OnPropertyChanged("FollowExtentType", oldValue, value);
            }
        }

        /// <summary>
        /// Initialize the refresh timer
        /// </summary>
        private void AutoFollowRefreshInitialize()
        {
            // Following starts disabled before the timer is created.
            IsAutoFollowEnabled = false;

            AutoFollowRefreshTimer = new TimerHelper(this,
                "AutoFollowRefreshInterval",
                "IsAutoFollowEnabled",
                1);

            // The timer is given the WPF application's dispatcher, the one that owns the windows
            // the action reads.
            AutoFollowRefreshTimer.Dispatcher = System.Windows.Application.Current.Dispatcher;
            AutoFollowRefreshTimer.TimerAction = AutoFollowRefreshTimerElapsed;

            // This re-evaluates the graphics timer flag; the follow flag stays false until a video
            // is added or removed.
            AutoGraphicsRefreshEnabledUpdate();
        }

        /// <summary>
        /// Update the follow timer's availability.
        /// </summary>
        /// <remarks>
        /// If there is at least one video then enable the follow.
        /// </remarks>
        private void AutoFollowRefreshEnabledUpdate()
        {
            // True with any loaded video, whether or not it is playing.
            IsAutoFollowEnabled = this.masterVideoVM.Videos.Count > 0;
        }

        /// <summary>
        /// Follows the playing videos on the map.
        /// </summary>
        private void AutoFollowRefreshTimerElapsed(System.DateTime timerTimestamp)
        {
            // Gathers the vertices of videos that are playing, visible and marked to follow,
            // counts every video marked to follow regardless of state, and moves the view once for
            // all gathered vertices; exceptions are logged.
            try
            {
                // Optimization: Intialize the video count following to 0
                int currentVideoFollowCount = 0;
                int videoCountStatePlaying = 0;

                List<WKSPoint> vertexesList = new List<WKSPoint>();

                foreach (var vi in this.masterVideoVM.Videos)
                {
                    // Optimization: Only grab the vertexes for the videos that are playing
                    if (
                        vi.VideoItem.VideoMasterController.VideoState == VideoState.Playing && vi.VideoPlayerWindow.IsVisible && vi.VideoItem.VideoGraphicsController.VideoGraphicsInfo != null && vi.VideoItem.VideoGraphicsController.VideoGraphicsInfo.ShouldFollow
                    )
                    {
                        vertexesList.AddRange(vi.VideoItem.VideoGraphicsController.GetGraphicVertexes(false, true).ToList());
                        videoCountStatePlaying += 1;
                    }

                    // Optimization: count the number of videos that are following
                    if (vi.VideoItem.VideoGraphicsController.VideoGraphicsInfo != null && vi.VideoItem.VideoGraphicsController.VideoGraphicsInfo.ShouldFollow)
                    {
                        currentVideoFollowCount += 1;
                    }
                }

                {
                    bool isVideoFollowCountChanged = false;

                    // A change in the number of following videos since the last tick makes Manual
                    // mode refit the extent instead of only recentering; for example going from
                    // one follower to two forces a refit.
                    if (videoFollowCount != currentVideoFollowCount)
                    {
                        isVideoFollowCountChanged = true;
                    }

                    // Optimization: remember the video following count from the last update
                    videoFollowCount = currentVideoFollowCount;

                    // Optimization: follow all vertices at once without (implicitly) updating each layer individually
                    if (vertexesList.Count() > 0)
                    {
                        // With no vertices the view is untouched, but the follow count is still
                        // remembered.
                        FollowVertices(vertexesList, isVideoFollowCountChanged, videoCountStatePlaying);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Follows the video extent according follow extent type setting and the given video screen locations.
        /// </summary>
        private void FollowVertices(IEnumerable<WKSPoint> points, bool isVideoFollowCountChanged, int videoCountStatePlaying)
        {
            // Fits or recenters the active view on the followed vertices; a null or empty extent
            // leaves it unchanged.
            IEnvelope visibleEnvelope = GeneralArcObjectsFunctions.CalculateVisibleExtent(points);
            if (visibleEnvelope == null || visibleEnvelope.IsEmpty)
            {
                return;
            }

            // The vertices are WGS 1984, so the envelope is tagged with it and projected only when
            // the focus map uses a different spatial reference.
            visibleEnvelope.SpatialReference = wgs1984SpatialReference;
            ISpatialReference focusMapSR = ArcMap.Document.FocusMap.SpatialReference;
            if (focusMapSR != null && !focusMapSR.Equals(visibleEnvelope.SpatialReference))
            {
                visibleEnvelope.Project(focusMapSR);
            }

            // The && operands bind first, so a zero width or height recenters in every mode, while
            // Manual mode recenters only when the follower count is unchanged and the envelope
            // fits inside the current view; for example a 5 by 5 envelope inside a 100 by 100 view
            // just recenters.
            if (FollowExtentType == FollowExtentType.Manual && !isVideoFollowCountChanged && visibleEnvelope.Width < ArcMap.Document.ActiveView.Extent.Width && visibleEnvelope.Height < ArcMap.Document.ActiveView.Extent.Height ||                 //zoom out case
                visibleEnvelope.Width == 0 || visibleEnvelope.Height == 0) //center on point
            {
                GeneralArcObjectsFunctions.CenterActiveViewOnEnvelopeCenter(visibleEnvelope, ArcMap.Document.ActiveView);
            }
            else
            {
                if (FollowExtentType == FollowExtentType.FullExtent)
                {
                    // For example a 10 by 4 envelope becomes 12 by 4.8 here, and 22 by 8.8 with
                    // the 2.2 factor below.
                    visibleEnvelope.Expand(1.2, 1.2, true);
                }
                else if (FollowExtentType == FollowExtentType.FullExtentExpanded)
                {
                    visibleEnvelope.Expand(2.2, 2.2, true);
                }
                else
                {
                    visibleEnvelope.Expand(2.2, 2.2, true);
                }

                ArcMap.Document.ActiveView.Extent = visibleEnvelope;
            }

            // The view is refreshed on every tick that has vertices to follow.
            ArcMap.Document.ActiveView.Refresh();
        }

        /// <summary>
        /// Gets or sets whether the refresh is enabled or not.
        /// </summary>
        public bool IsGraphicsRefreshEnabled
        {
            // Its name is the enable property given to the graphics TimerHelper;
            // AutoGraphicsRefreshEnabledUpdate sets it.
            get
            {
                return this.isIsGraphicsRefreshEnabled;
            }
            set
            {
                bool oldValue = this.isIsGraphicsRefreshEnabled;
                this.isIsGraphicsRefreshEnabled = value;
                this.OnPropertyChanged("IsGraphicsRefreshEnabled", oldValue, value);
            }
        }

        /// <summary>
        /// Gets or sets refresh interval.
        /// </summary>
        public TimeSpan GraphicsRefreshInterval
        {
            // Defaults to 2 seconds and is set by UpdateGraphicsRefreshRate when
            // GraphicsRefreshRate changes.
            get
            {
                return this.graphicsRefreshInterval;
            }
            set
            {
                TimeSpan oldValue = this.graphicsRefreshInterval;
                this.graphicsRefreshInterval = value;
                this.OnPropertyChanged("GraphicsRefreshInterval", oldValue, value);
            }
        }
        /// <summary>
        /// Gets or sets refresh rate for refreshing all video sensor viewfields
        /// </summary>
        public GraphicsRefreshRate GraphicsRefreshRate
        {
            // The change notification is turned into a new GraphicsRefreshInterval by
            // MasterVideoVMController_PropertyChanged.
            get
            {
                return this.graphicsRefreshRate;
            }
            set
            {
                GraphicsRefreshRate oldValue = this.graphicsRefreshRate;
                this.graphicsRefreshRate = value;
                this.OnPropertyChanged("GraphicsRefreshRate", oldValue, value);
            }
        }

        /// <summary>
        /// Generates a new Current Graphic Layer
        /// </summary>
        /// <returns></returns>
        private IGraphicTracker CreateGraphicTracker()
        {
            // Each call replaces CurrentGraphicTracker, so the last tracker created is the one
            // used for batch suspension.
            CurrentGraphicTracker = new GraphicTrackerClass();
            CurrentGraphicTracker.Initialize(ArcMap.Document.FocusMap);
            return CurrentGraphicTracker;
        }

        /// <summary>
        /// Null until the first video is added, which keeps the graphics timer disabled until then.
        /// </summary>
        private IGraphicTracker CurrentGraphicTracker { get; set; }

        private TimerHelper AutoGraphicsRefreshTimer { get; set; }

        /// <summary>
        /// Follower count from the previous follow tick, used to detect a change.
        /// </summary>
        private int videoFollowCount;
        private bool isAutoFollowEnabled;
        private FollowExtentType followExtentType;

        /// <summary>
        /// Created once in the constructor and assigned to every followed or fitted envelope.
        /// </summary>
        private ESRI.ArcGIS.Geometry.ISpatialReference wgs1984SpatialReference { get; set; }

        /// <summary>
        /// Initialize the refresh timer
        /// </summary>
        private void AutoGraphicsRefreshInitialize()
        {
            // Graphics refresh starts disabled before the timer is created.
            IsGraphicsRefreshEnabled = false;

            AutoGraphicsRefreshTimer = new TimerHelper(this,
                "GraphicsRefreshInterval",
                "IsGraphicsRefreshEnabled",
                1);

            AutoGraphicsRefreshTimer.Dispatcher = System.Windows.Application.Current.Dispatcher;
            AutoGraphicsRefreshTimer.TimerAction = AutoGraphicsRefreshTimerElapsed;

            AutoGraphicsRefreshEnabledUpdate();
        }

        /// <summary>
        /// Update the refresh timer's availability.
        /// </summary>
        /// <remarks>
        /// If there is a current graphic tracker and at least one video then enable the refresh.
        /// </remarks>
        private void AutoGraphicsRefreshEnabledUpdate()
        {
            // Requires at least one graphic tracker and at least one loaded video.
            IsGraphicsRefreshEnabled = CurrentGraphicTracker != null && masterVideoVM.Videos.Count > 0;
        }

        /// <summary>
        /// Refresh the graphics of the visible videos with a pending refresh.
        /// </summary>
        private void AutoGraphicsRefreshTimerElapsed(System.DateTime timerTimestamp)
        {
            try
            {
                // In page layout view the playing videos are paused and no graphics are refreshed
                // on this tick.
                if (ArcMap.Document.ActiveView is IPageLayout)
                {
                    foreach (var vi in this.masterVideoVM.Videos)
                    {
                        if (vi.VideoItem.VideoMasterController.VideoState == VideoState.Playing)
                        {
                            vi.VideoItem.VideoMasterController.VideoPlayerController.Pause();
                        }
                    }
                    return;
                }

                // Only videos whose player window is Visible and whose graphics controller reports
                // a pending refresh are refreshed.
                IVideoItem[] vgcArray = this.masterVideoVM.Videos.Where(vi => vi.VideoPlayerWindow.Visibility == System.Windows.Visibility.Visible)
                                .Select(vi => vi.VideoItem)
                                .Where(vi => vi.VideoGraphicsController != null && vi.VideoGraphicsController.IsRefreshPending)
                                .ToArray();
                if (vgcArray.Length > 0)
                {
                    // Updates on the current tracker are suspended around the batch so it is not
                    // redrawn after each video, then resumed.
                    CurrentGraphicTracker.SuspendUpdate = true;
                    foreach (var item in vgcArray)
                    {
                        item.VideoGraphicsController.RefreshGraphics();
                        if (vgcArray == null || vgcArray.Count() == 0)
                        {
                            break;
                        }
                    }
                    CurrentGraphicTracker.SuspendUpdate = false;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and the timer keeps running.
                log.Error("Exception while refreshing graphics", ex);
            }
        }

        /// <summary>
        /// Updates the refresh interval according the specified category
        /// </summary>
        /// <param name="Rate"></param>
        private void UpdateGraphicsRefreshRate(GraphicsRefreshRate Rate)
        {
            // Low sets 2 seconds, Medium 1 second and High 500 milliseconds; any other value
            // leaves the interval as it was.
            switch (Rate)
            {
                case GraphicsRefreshRate.Low:
                    GraphicsRefreshInterval = new System.TimeSpan(0, 0, 0, 2);
                    break;
                case GraphicsRefreshRate.Medium:
                    GraphicsRefreshInterval = new System.TimeSpan(0, 0, 0, 1);
                    break;
                case GraphicsRefreshRate.High:
                    GraphicsRefreshInterval = new System.TimeSpan(0, 0, 0, 0, 500);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Gets or sets if the metadata is displayed in Metric or English Units
        /// </summary>
        public UnitsOfMeasure UnitsOfMeasure
        {
            // Defaults are set in the constructor; later videos take the value in
            // CreateVideoItemVM.
            get
            {
                return this.unitsOfMeasure;
            }
            set
            {
                UnitsOfMeasure oldValue = this.unitsOfMeasure;
                this.unitsOfMeasure = value;
                this.OnPropertyChanged("UnitsOfMeasure", oldValue, value);
                // The setter pushes the units to every loaded video each time it is set.
                ApplyUnitsOfMeasureToAllVideos(this.unitsOfMeasure);
            }
        }
        private GraphicsRefreshRate graphicsRefreshRate;
        /// <summary>
        /// Matches the Low rate interval of 2 seconds.
        /// </summary>
        private TimeSpan graphicsRefreshInterval = new TimeSpan(0, 0, 0, 2);
        private UnitsOfMeasure unitsOfMeasure;
        private bool isIsGraphicsRefreshEnabled;

        private void ApplyUnitsOfMeasureToAllVideos(ESRI.ArcGIS.Video.Common.Enums.UnitsOfMeasure unitOfMeasure)
        {
            // Sets each video's units to the controller's current value.
            foreach (var vi in this.masterVideoVM.Videos)
            {
                vi.UnitsOfMeasure = this.unitsOfMeasure;
            }
        }

        /// <summary>
        /// Gets or sets the MetadataGeodatabaseArchiverWorkder worker thread process and lifetime parameters
        /// </summary>
        private MetadataGeodatabaseArchiverWorker2 ArchiveWorker { get; set; }
        /// <summary>
        /// Stops the metadata archive worker, if there is one.
        /// </summary>
        public void StopArchiveWorker()
        {
            // Stops the worker with a 2 second timeout; before ArchiveWorkerInitialize it does
            // nothing.
            if (ArchiveWorker != null)
            {
                ArchiveWorker.Stop(new System.TimeSpan(0, 0, 2));
            }
        }
        /// <summary>
        /// Initialize the archive thread
        /// </summary>
        private void ArchiveWorkerInitialize()
        {
            // Created in the constructor; it is started only by ArchiveWorkerUpdate.
            ArchiveWorker = new MetadataGeodatabaseArchiverWorker2();
        }

        /// <summary>
        /// Update the archive thread's availability.
        /// </summary>
        /// <remarks>
        /// The archive thread runs as long as at least one video is loaded. Otherwise it is stopped.
        /// </remarks>
        private void ArchiveWorkerUpdate()
        {
            // The worker runs while any video is loaded and is stopped with a 2 second timeout
            // once none remain.
            bool enabled = this.masterVideoVM.Videos.Count > 0;
            if (enabled == true)
            {
                ArchiveWorker.Start();
            }
            else
            {
                ArchiveWorker.Stop(new System.TimeSpan(0, 0, 2));
            }
        }


        /// <summary>
        /// Archiving for the item is always stopped first, so a call with new settings restarts it
        /// cleanly. It is restarted only when enabled and at least one of the platform, frame
        /// center or frame outline feature class names is set; for example only a platform name set
        /// still starts it, while all three null leaves it stopped.
        /// </summary>
        public void ConfigureMetadataArchiving(IVideoItem videoItem)
        {
            // Stop the metadata archiving (for this current video item)
            ArchiveWorker.StopMetadataArchiving(videoItem);

            // Check whether archiving is enabled
            if (videoItem.VideoRecordingController.VideoRecordingInfo.IsVideoArchivingEnabled == false)
            {
                return;
            }


            // Start the metadata archiving, only if at least one of the FC names are not null
            if (videoItem.VideoRecordingController.VideoRecordingInfo.PlatformFCName != null || videoItem.VideoRecordingController.VideoRecordingInfo.FrameCenterFCName != null
                || videoItem.VideoRecordingController.VideoRecordingInfo.FrameOutlineFCName != null)
            {
                // Archiving uses the item's metadata producer and configured recording rate, then
                // the worker itself is made sure to be running.
                ArchiveWorker.StartMetadataArchiving(videoItem, videoItem.VideoMasterController.MetadataProducer, videoItem.VideoRecordingController.VideoRecordingInfo.RecordingRate);

                // Make sure archiving is active
                ArchiveWorkerUpdate();
            }
        }
        private void ImportVideoSearchResults()
        {
            // Creates the search controller on first use, imports results from XML and shows the
            // results window.
            if (this.VideoSearchController == null)
            {
                this.VideoSearchController = new VideoSearchController(this.masterVideoVM, OwnerWindowHandle.Value);
            }
            this.VideoSearchController.ImportVideoSearchResultsFromXML();
            this.VideoSearchController.ShowVideoSearchResultsWindow();
        }


        /// <summary>
        /// Null until a search window or import is first requested; Dispose releases it.
        /// </summary>
        private VideoSearchController videoSearchController;
        #region VIDEO SEARCH

        /// <summary>
        /// Gets or sets the VideoSearchController
        /// </summary>
        public VideoSearchController VideoSearchController
        {
            get
            {
                return this.videoSearchController;
            }

            set
            {
                VideoSearchController oldValue = this.videoSearchController;
                this.videoSearchController = value;
                base.OnPropertyChanged("VideoSearchController", oldValue, value);
            }
        }
        #endregion VIDEO SEARCH

        /// <summary>
        /// Backing field for the shared transform controller that every video references.
        /// </summary>
        private VideoXFormController videoXFormController;
        #region VIDEO X FORM
        /// <summary>
        /// Gets or sets the VideoXFormController
        /// </summary>
        public VideoXFormController VideoXFormController
        {
            get
            {
                return this.videoXFormController;
            }

            set
            {
                VideoXFormController oldValue = this.videoXFormController;
                this.videoXFormController = value;
                base.OnPropertyChanged("VideoXFormController", oldValue, value);
            }
        }
        #endregion VIDEO X FORM

        /// <summary>
        /// Created once in the constructor and only hidden, never closed, by its Closing handler.
        /// </summary>
        private VideoXFormWindow videoXFormWindow;

        /// <summary>
        /// Hides the VideoXFormControl
        /// </summary>
        private void videoXFormWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close and hiding keeps the single window instance reusable by
            // ShowVideoXFormUI.
            try
            {
                e.Cancel = true;

                // Close the custom xform ui
                if (this.videoXFormWindow != null)
                {
                    this.videoXFormWindow.Hide();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void videoXFormWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // When the window becomes visible, the elevation list selection is resynchronised
                // with the stored raster layer.
                if (this.videoXFormWindow.Visibility != Visibility.Hidden && this.videoXFormWindow.Visibility != Visibility.Collapsed)
                {
                    ExplicitlySetVideoXFormVideoItemControlMapLayerIndex();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void ApplyGlobalVideoXFormValues()
        {
            try
            {
                // Applies the global elevation type and its matching value (constant, raster map
                // layer or raster file) only to videos whose player window is visible; other
                // fields are untouched, and an exception stops the loop and is logged at Info
                // level.
                foreach (var vi in this.masterVideoVM.Videos)
                {
                    if (vi.VideoPlayerWindow.IsVisible)
                    {
                        switch (this.VideoXFormController.VideoXFormInfo.AccuracyElevationType)
                        {
                            case AccuracyElevationType.None:
                                vi.VideoItem.VideoXFormController.VideoXFormInfo.AccuracyElevationType = AccuracyElevationType.None;
                                break;
                            case AccuracyElevationType.Constant:
                                vi.VideoItem.VideoXFormController.VideoXFormInfo.AccuracyElevationType = AccuracyElevationType.Constant;
                                vi.VideoItem.VideoXFormController.VideoXFormInfo.ElevationConstant = this.VideoXFormController.VideoXFormInfo.ElevationConstant;
                                break;
                            case AccuracyElevationType.MapLayer:
                                vi.VideoItem.VideoXFormController.VideoXFormInfo.AccuracyElevationType = AccuracyElevationType.MapLayer;
                                vi.VideoItem.VideoXFormController.VideoXFormInfo.RasterMapLayer = this.VideoXFormController.VideoXFormInfo.RasterMapLayer;
                                vi.ExplicitlySetVideoXFormVideoItemControlMapLayerIndex();
                                break;
                            case AccuracyElevationType.File:
                                vi.VideoItem.VideoXFormController.VideoXFormInfo.AccuracyElevationType = AccuracyElevationType.File;
                                vi.VideoItem.VideoXFormController.VideoXFormInfo.RasterFilePath = this.VideoXFormController.VideoXFormInfo.RasterFilePath;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Info(ex.Message, ex);
            }
        }

        private void AddVideoXFormInfoRasterFilePath()
        {
            // A cancelled dialog returns null and leaves the raster file path unchanged.
            ESRI.ArcGIS.Carto.IRasterLayer gxRasterLayer = ESRI.ArcGIS.Video.Common.ArcObjects.GeneralArcObjectsFunctions.OpenRasterLayerGxDialog("Open Raster Dataset");
            if (gxRasterLayer != null)
            {
                this.VideoXFormController.VideoXFormInfo.RasterFilePath = gxRasterLayer.FilePath;
            }
        }

        private void ExplicitlySetVideoXFormVideoItemControlMapLayerIndex()
        {
            // Only in map layer mode: selects the list entry whose FilePath equals the stored
            // layer's; no stored layer or no match gives index -1, meaning no selection. For
            // entries A, B, C with B matching, the index is 1.
            if (this.videoXFormController.VideoXFormInfo.AccuracyElevationType == AccuracyElevationType.MapLayer)
            {
                UIRasterLayer raster = this.videoXFormController.VideoXFormInfo.RasterMapLayer;
                if (raster == null)
                {
                    this.videoXFormWindow.VideoXFormControl.ElevationLayersListBox.SelectedIndex = -1;
                    return;
                }

                ObservableCollection<UIRasterLayer> coll = videoXFormController.VideoXFormInfo.RasterLayerCollection;
                int index = coll.IndexOf(coll.Where(X => X.FilePath == raster.FilePath).FirstOrDefault());
                this.videoXFormWindow.VideoXFormControl.ElevationLayersListBox.SelectedIndex = index;
            }
        }

        private void ShowVideoXFormUI()
        {
            try
            {
                // The chosen raster map layer is saved before the collection refresh and written
                // back afterwards, so the choice held before the refresh is what remains.
                UIRasterLayer uiRasterLayer = null;
                if (videoXFormController.VideoXFormInfo.AccuracyElevationType == AccuracyElevationType.MapLayer)
                {
                    if (videoXFormController.VideoXFormInfo.RasterMapLayer != null)
                    {
                        uiRasterLayer = videoXFormController.VideoXFormInfo.RasterMapLayer;
                    }
                }

                // Reassure all rasterlayers are updated before this window is opened
                videoXFormController.RefreshRasterLayerCollection();

                if (uiRasterLayer != null)
                {
                    videoXFormController.VideoXFormInfo.RasterMapLayer = uiRasterLayer;
                }

                // The window is shown if hidden, activated if inactive and restored if minimized.
                if (this.videoXFormWindow != null)
                {
                    if (this.videoXFormWindow.IsVisible == false)
                    {
                        this.videoXFormWindow.Show();
                    }
                    if (this.videoXFormWindow.IsActive == false)
                    {
                        this.videoXFormWindow.Activate();
                    }
                    if (this.videoXFormWindow.WindowState == System.Windows.WindowState.Minimized)
                    {
                        this.videoXFormWindow.WindowState = WindowState.Normal;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        #region PUBLIC COMMANDS
        /// <summary>
        /// Context menu command built in the constructor over the master view model.
        /// </summary>
        public ContextMenuCommand ContextMenuCommand { get; set; }

        private ICommand addVideoCommand;
        /// <summary>
        /// Each command is created on first access and cached; its CanExecute method decides
        /// whether the bound control is enabled.
        /// </summary>
        public System.Windows.Input.ICommand AddVideoCommand
        {
            get
            {
                if (addVideoCommand == null)
                {
                    addVideoCommand = new RelayCommand(() => AddVideo(), () => CanAddVideo());
                }
                return addVideoCommand;
            }
        }

        private bool CanAddVideo()
        {
            return true;
        }

        private System.Windows.Input.ICommand addLiveStreamCommand;
        /// <summary>
        /// AddLiveStream reads the CommandParameter of this cached instance, so the view must set
        /// the parameter on it.
        /// </summary>
        public System.Windows.Input.ICommand AddLiveStreamCommand
        {
            get
            {
                if (addLiveStreamCommand == null)
                {
                    addLiveStreamCommand = new RelayCommand(() => AddLiveStream(), () => CanAddLiveStreamCommand());
                }
                return addLiveStreamCommand;
            }
        }

        private bool CanAddLiveStreamCommand()
        {
            return true;
        }

        private ICommand addVideoXFormInfoRasterFilePathCommand;
        /// <summary>
        /// Enabled only when at least one video is loaded.
        /// </summary>
        public System.Windows.Input.ICommand AddVideoXFormInfoRasterFilePathCommand
        {
            get
            {
                if (this.addVideoXFormInfoRasterFilePathCommand == null)
                {
                    this.addVideoXFormInfoRasterFilePathCommand = new RelayCommand(() => AddVideoXFormInfoRasterFilePath(), () => CanAddVideoXFormInfoRasterFilePath());
                }
                return this.addVideoXFormInfoRasterFilePathCommand;
            }
        }
        private bool CanAddVideoXFormInfoRasterFilePath()
        {
            return this.masterVideoVM.Videos.Count > 0 ? true : false;
        }

        private ICommand applyGlobalVideoXFormValuesCommand;
        /// <summary>
        /// Enabled only when at least one video is loaded.
        /// </summary>
        public System.Windows.Input.ICommand ApplyGlobalVideoXFormValuesCommand
        {
            get
            {
                if (this.applyGlobalVideoXFormValuesCommand == null)
                {
                    this.applyGlobalVideoXFormValuesCommand = new RelayCommand(() => ApplyGlobalVideoXFormValues(), () => CanApplyGlobalVideoXFormValues());
                }
                return this.applyGlobalVideoXFormValuesCommand;
            }
        }
        private bool CanApplyGlobalVideoXFormValues()
        {
            return this.masterVideoVM.Videos.Count > 0 ? true : false;
        }

        private System.Windows.Input.ICommand clearAutoCompleteUdpAddressCollectionCommand;
        public System.Windows.Input.ICommand ClearAutoCompleteUdpAddressCollectionCommand
        {
            get
            {
                if (clearAutoCompleteUdpAddressCollectionCommand == null)
                {
                    clearAutoCompleteUdpAddressCollectionCommand = new ESRI.ArcGIS.Video.Common.Commands.RelayCommand(() => ClearAutoCompleteUdpAddressCollection(), () => CanClearAutoCompleteUdpAddressCollectionCommand());
                }
                return clearAutoCompleteUdpAddressCollectionCommand;
            }
        }

        private bool CanClearAutoCompleteUdpAddressCollectionCommand()
        {
            return true;
        }

        private System.Windows.Input.ICommand deleteSelectedVideoCommand;
        /// <summary>
        /// Enabled only while a video is selected, which DeleteSelectedVideo relies on.
        /// </summary>
        public System.Windows.Input.ICommand DeleteSelectedVideoCommand
        {
            get
            {
                if (deleteSelectedVideoCommand == null)
                {
                    deleteSelectedVideoCommand = new RelayCommand(() => DeleteSelectedVideo(), () => CanDeleteSelectedVideo());
                }
                return deleteSelectedVideoCommand;
            }
        }

        private bool CanDeleteSelectedVideo()
        {
            if (this.masterVideoVM.SelectedVideo == null)
            {
                return false;
            }
            return true;
        }

        private System.Windows.Input.ICommand deleteAllVideosCommand;
        public System.Windows.Input.ICommand DeleteAllVideosCommand
        {
            get
            {
                if (deleteAllVideosCommand == null)
                {
                    deleteAllVideosCommand = new RelayCommand(() => DeleteAllVideos(), () => CanDeleteAllVideos());
                }
                return deleteAllVideosCommand;
            }
        }

        private bool CanDeleteAllVideos()
        {
            return true;
        }

        private System.Windows.Input.ICommand followAllVideosCommand;
        /// <summary>
        /// Generic command whose bool parameter selects enabling or disabling follow for all
        /// videos.
        /// </summary>
        public System.Windows.Input.ICommand FollowAllVideosCommand
        {
            get
            {
                if (followAllVideosCommand == null)
                {
                    followAllVideosCommand = new RelayCommand<bool>(boo => FollowAllVideos(boo), boo => CanFollowAllVideos());
                }
                return followAllVideosCommand;
            }
        }

        private bool CanFollowAllVideos()
        {
            return true;
        }

        private System.Windows.Input.ICommand hideAllVideoMapGraphicsCommand;
        public System.Windows.Input.ICommand HideAllVideoMapGraphicsCommand
        {
            get
            {
                if (hideAllVideoMapGraphicsCommand == null)
                {
                    hideAllVideoMapGraphicsCommand = new RelayCommand(() => HideAllVideoMapGraphics(), () => CanHideAllVideoMapGraphics());
                }
                return hideAllVideoMapGraphicsCommand;
            }
        }

        private bool CanHideAllVideoMapGraphics()
        {
            return true;
        }

        private ICommand importVideoSearchResultsCommand;
        public System.Windows.Input.ICommand ImportVideoSearchResultsCommand
        {
            get
            {
                if (importVideoSearchResultsCommand == null)
                {
                    importVideoSearchResultsCommand = new RelayCommand(() => ImportVideoSearchResults(), () => CanImportVideoSearchResultsCommand());
                }
                return importVideoSearchResultsCommand;
            }
        }
        private bool CanImportVideoSearchResultsCommand()
        {
            return true;
        }

        private System.Windows.Input.ICommand keyFramesOnlyAllVideosCommand;
        /// <summary>
        /// Takes a bool parameter and is enabled only when videos are loaded.
        /// </summary>
        public System.Windows.Input.ICommand KeyFramesOnlyAllVideosCommand
        {
            get
            {
                if (keyFramesOnlyAllVideosCommand == null)
                {
                    keyFramesOnlyAllVideosCommand = new RelayCommand<bool>(boo => KeyFramesOnlyAllVideos(boo), boo => CanKeyFramesOnlyAllVideosCommand());
                }
                return keyFramesOnlyAllVideosCommand;
            }
        }

        private bool CanKeyFramesOnlyAllVideosCommand()
        {
            return this.masterVideoVM.Videos.Count > 0 ? true : false;
        }

        private System.Windows.Input.ICommand refreshAllVideoMapGraphicsCommand;
        public System.Windows.Input.ICommand RefreshAllVideoMapGraphicsCommand
        {
            get
            {
                if (refreshAllVideoMapGraphicsCommand == null)
                {
                    refreshAllVideoMapGraphicsCommand = new RelayCommand(() => RefreshAllVideoMapGraphics(), () => CanRefreshAllVideoMapGraphics());
                }
                return refreshAllVideoMapGraphicsCommand;
            }
        }

        private bool CanRefreshAllVideoMapGraphics()
        {
            return true;
        }

        private ICommand showAddLiveStreamWindowCommand;
        public System.Windows.Input.ICommand ShowAddLiveStreamWindowCommand
        {
            get
            {
                if (showAddLiveStreamWindowCommand == null)
                {
                    showAddLiveStreamWindowCommand = new RelayCommand(() => ShowAddLiveStreamWindow(), () => CanShowAddLiveStreamWindow());
                }
                return showAddLiveStreamWindowCommand;
            }

        }

        private bool CanShowAddLiveStreamWindow()
        {
            return true;
        }

        private System.Windows.Input.ICommand showAllVideoMapGraphicsCommand;
        public System.Windows.Input.ICommand ShowAllVideoMapGraphicsCommand
        {
            get
            {
                if (showAllVideoMapGraphicsCommand == null)
                {
                    showAllVideoMapGraphicsCommand = new RelayCommand(() => ShowAllVideoMapGraphics(), () => CanShowAllVideoMapGraphics());
                }
                return showAllVideoMapGraphicsCommand;
            }
        }

        private bool CanShowAllVideoMapGraphics()
        {
            return true;
        }

        private ICommand showVideoSearchWindowCommand;
        public System.Windows.Input.ICommand ShowVideoSearchWindowCommand
        {
            get
            {
                if (showVideoSearchWindowCommand == null)
                {
                    showVideoSearchWindowCommand = new RelayCommand(() => ShowVideoSearchWindow(), () => CanShowVideoSearchWindow());
                }
                return showVideoSearchWindowCommand;
            }
        }
        private bool CanShowVideoSearchWindow()
        {
            return true;
        }

        private ICommand showVideoExportDataWindowCommand;
        public System.Windows.Input.ICommand ShowVideoExportDataWindowCommand
        {
            get
            {
                if (showVideoExportDataWindowCommand == null)
                {
                    showVideoExportDataWindowCommand = new RelayCommand(() => ShowVideoExportDataWindow(), () => CanShowVideoExportDataWindow());
                }
                return showVideoExportDataWindowCommand;
            }

        }

        private bool CanShowVideoExportDataWindow()
        {
            return true;
        }

        private ICommand showVideoXFormUICommand;

        public System.Windows.Input.ICommand ShowVideoXFormUICommand
        {
            get
            {
                if (this.showVideoXFormUICommand == null)
                {
                    this.showVideoXFormUICommand = new RelayCommand(() => ShowVideoXFormUI(), () => CanShowVideoXFormUI());
                }
                return this.showVideoXFormUICommand;
            }
        }
        private bool CanShowVideoXFormUI()
        {
            return true;
        }


        private System.Windows.Input.ICommand setDefaultPowerPointDirectoryAndFileNameCommand;
        public System.Windows.Input.ICommand SetDefaultPowerPointDirectoryAndFileNameCommand
        {
            get
            {
                if (this.setDefaultPowerPointDirectoryAndFileNameCommand == null)
                {
                    this.setDefaultPowerPointDirectoryAndFileNameCommand = new RelayCommand(() => SetDefaultPowerPointDirectoryAndFileName(), () => CanSetDefaultPowerPointDirectoryAndFileName());
                }
                return this.setDefaultPowerPointDirectoryAndFileNameCommand;
            }
        }
        private bool CanSetDefaultPowerPointDirectoryAndFileName()
        {
            return true;
        }

        private System.Windows.Input.ICommand zoomToSelectedVideoCommand;
        /// <summary>
        /// Zoom to selected live video
        /// </summary>
        public System.Windows.Input.ICommand ZoomToSelectedVideoCommand
        {
            get
            {
                if (zoomToSelectedVideoCommand == null)
                {
                    // Zooms to the selected video expanded by 2; CanExecute keeps it disabled
                    // while nothing is selected.
                    zoomToSelectedVideoCommand = new RelayCommand(() => masterVideoVM.SelectedVideo.VideoItem.VideoGraphicsController.ZoomToVisibleExtent(2, 2),
                        () => CanZoomToSelectedVideo());
                }
                return zoomToSelectedVideoCommand;
            }
        }

        private bool CanZoomToSelectedVideo()
        {
            return this.masterVideoVM.SelectedVideo == null ? false : true;
        }

        private System.Windows.Input.ICommand zoomToAllOpenVideosCommand;
        /// <summary>
        /// Zoom to all open video windows
        /// </summary>
        public System.Windows.Input.ICommand ZoomToAllOpenVideosCommand
        {
            get
            {
                if (zoomToAllOpenVideosCommand == null)
                {
                    // Enabled only when at least one video is loaded.
                    zoomToAllOpenVideosCommand = new RelayCommand(() => ZoomToAllOpenVideos(), () => CanZoomToAllOpenVideosCommand());
                }
                return zoomToAllOpenVideosCommand;
            }
        }

        private bool CanZoomToAllOpenVideosCommand()
        {
            return this.masterVideoVM.Videos.Count > 0 ? true : false;
        }

        private System.Windows.Input.ICommand removeAllVideoMarksCommand;
        public System.Windows.Input.ICommand RemoveAllVideoMarksCommand
        {
            get
            {
                if (removeAllVideoMarksCommand == null)
                {
                    // Enabled only when at least one video is loaded.
                    removeAllVideoMarksCommand = new RelayCommand(() => ClearAllVideoMarks(), () => CanRemoveAllVideoMarks());
                }
                return removeAllVideoMarksCommand;
            }
        }

        private bool CanRemoveAllVideoMarks()
        {
            return this.masterVideoVM.Videos.Count > 0 ? true : false;
        }
        #endregion PUBLIC COMMANDS

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            // Null means the object as a whole has no error; only individual properties are
            // validated.
            get { return null; }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // Only the PowerPoint path is validated; every other column returns null, meaning
                // no error. A valid path is also copied to every loaded video each time this is
                // queried, so validation doubles as propagation.
                string result = null;
                switch (columnName)
                {
                    case DefaultPowerPointDirectoryAndFileNamePropertyName:
                        try
                        {
                            bool isValidFileAndDirectory = false;
                            string directoryOnly = System.IO.Path.GetDirectoryName(this.DefaultPowerPointDirectoryAndFileName);
                            string fileNameOnly = System.IO.Path.GetFileName(this.DefaultPowerPointDirectoryAndFileName);
                            // The path is valid only when its directory exists, the file name
                            // passes IsValidFileName and the extension is .ppt or .pptx.
                            if (Directory.Exists(directoryOnly) && GeneralFunctions.IsValidFileName(fileNameOnly, false))
                            {
                                string fileNameExtOnly = System.IO.Path.GetExtension(fileNameOnly);
                                if (fileNameExtOnly == ".ppt" || fileNameExtOnly == ".pptx")
                                {
                                    if (!string.IsNullOrEmpty(fileNameOnly))
                                    {
                                        isValidFileAndDirectory = true;
                                    }
                                }
                            }

                            if (isValidFileAndDirectory == false)
                            {
                                result = "This directory and filename are not valid.";
                                isValidFileAndDirectory = false;
                            }

                            if (isValidFileAndDirectory == true)
                            {
                                foreach (var vi in this.masterVideoVM.Videos)
                                {
                                    // One, overall directory
                                    vi.VideoItem.VideoBookmarkController.DefaultPowerPointDirectoryAndFileName = this.DefaultPowerPointDirectoryAndFileName;
                                }
                            }
                        }
                        catch (ArgumentException argEx)
                        {
                            result = "This directory and filename are not valid.";
                            log.Info(argEx.Message + " This PowerPoint directory and filename are not valid.", argEx);
                        }
                        catch (Exception ex)
                        {
                            result = "This directory and filename are not valid.";
                            log.Error(ex.Message, ex);
                        }
                        break;
                    default:
                        break;
                }
                return result;
            }
        }
        #endregion IDataErrorInfo Members
    }
}
