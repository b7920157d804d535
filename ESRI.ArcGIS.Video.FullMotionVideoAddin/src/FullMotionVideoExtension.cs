/*
 * Ties the video add-in's settings and open videos to the ArcMap map document's life cycle. The
 * constructor checks licensing, makes sure a WPF Application exists, hooks document open and
 * close, builds the one MasterVideoVM, resets default settings and registers video file types in
 * the Catalog filter with an icon copied to the app data folder. On save, SerializeData copies
 * global settings and each open video's settings into savedData, and PersistenceHelper writes that
 * object to the document stream. OnLoad fills savedData from the stream, and the OpenDocument
 * handler then calls DeserializeData to rebuild videos and settings from it, so restoring depends
 * on savedData holding loaded data at that point. Closing a document deletes all videos, resets
 * settings and swaps in an empty savedData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using ESRI.ArcGIS.ADF.Serialization;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.Model;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using ESRI.ArcGIS.esriSystem;
using log4net;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin {
    /// <summary>
    /// This extension is extremely important for saving and collecting data from your Full Motion Video Add-In.  We override some methods, such
    /// as the OnSave and OnLoad to save and load all of the data that the user has entered into the extension from their previous map session
    /// </summary>
    public partial class FullMotionVideoExtension : Extension {
        /// <summary>
        /// ArcObjects licensing object; the constructor passes it to InitializeLicensing to query
        /// the initialized product and the video extension's availability.
        /// </summary>
        IAoInitialize initialize = new AoInitializeClass();
        /// <summary>
        /// Used twice: as the last part of the embedded resource name and as the file name the icon
        /// is written under in the app data folder.
        /// </summary>
        const string iconFileName = "Icon-Archived_32x32.bmp";
        /// <summary>
        /// Replaced with a new empty object at document close, set to null at shutdown, and
        /// overwritten through a ref argument in OnLoad.
        /// </summary>
        SavedData savedData; // Privately store the data that the user enters between map sessions. We will serialize / de-serialize this data along with the map document.
        /// <summary>
        /// Assigned only once licensing passes, so Instance returns null when the license check
        /// fails.
        /// </summary>
        private static FullMotionVideoExtension instance; // Needs to be Static!
        /// <summary>
        /// Created in the constructor only after licensing passes; when licensing fails it stays
        /// null.
        /// </summary>
        MasterVideoVM masterVideoVM; // Needs to be NON-Static!  This holds all the mothership for the videos.
        /// <summary>
        /// Shared logger; every catch block in this class reports through it and does not rethrow.
        /// </summary>
        private static log4net.ILog log = ApplicationLog.GetLog(typeof (FullMotionVideoExtension));
        /// <summary>
        /// The Extension contains methods for handling events that are raised in the life cycle of ArcMap. 
        /// Checkout these powerful events! 
        /// Startup, OpenDocument, NewDocument, CloseDocument, BeforeCloseDocument, Shutdown, 
        /// Refresh, ModeChanged, Deactivate, EditorToggle
        /// </summary>
        public FullMotionVideoExtension() {
            // One try block covers the whole setup, so an exception at any step skips the
            // remaining steps and is only logged.
            try {
                // On a failed license check the user sees a message and the constructor returns
                // before instance, document events, the view model or savedData are set.
                if (!InitializeLicensing(initialize)) {
                    MessageBox.Show("Licensing for Full Motion Video is currently unavailable.  Check ArcGIS Administrator for more information.", "Licensing",MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // Assigned before the remaining steps, so Instance is available even if a later
                // step throws.
                instance = this; // set the instance 
                // Ensures a WPF Application object exists before any WPF window or control of the
                // add-in is built.
                CreateApplicationResources();

                // The handlers wired here read masterVideoVM, which is created on the following
                // lines.
                WireDocumentEvents(); // We want to capture when ArcMap's Document gets an event.  For whatever reason this document event cannot be wired at design time in the VideoAddin.Designer, so we do it here.   

                this.masterVideoVM = new MasterVideoVM(); // Initialize the MasterVideoVM to Add-In once only.
                // When the controller deletes a video, its ID reaches DeleteSerializedVideo
                // through the handler below.
                this.masterVideoVM.MasterVideoVMController.OnDeleteVideoEvent += // We need to subscribe to this video deleted event so that we can handle it in the Extension class and save the data that the user entered into the Add-In.
                        new EventHandler<OnDeleteVideoArgs>(MasterVideoVMController_OnDeleteVideoEvent); 
                
                // In order to be able to Start a DLL Thread (for example a Video Recording Thread), the Application must Configure that the application will be Multi-Threaded. 

                IDllThreadManager addin_VideoIntegrator_dll = this.masterVideoVM as IDllThreadManager;
                // The as-cast gives null when MasterVideoVM does not implement IDllThreadManager;
                // in that case no thread manager is registered.
                if (addin_VideoIntegrator_dll != null) {
                    (ArcMap.Application as IMultiThreadedApplication).RegisterThreadManager(addin_VideoIntegrator_dll);
                }

                // A fresh object with no loaded data; InitializeDefaultValues on the next line
                // checks its Videos to decide whether to apply defaults.
                this.savedData = new SavedData(); // We will actually deserialize this savedData from OnLoad method as well.

                // Must follow the creation of masterVideoVM and savedData, because it writes into
                // the controller and reads savedData.
                this.InitializeDefaultValues();
                // Loads the named toolkit assembly into the process now; a load failure lands in
                // the outer catch and skips the file type registration below.
                Assembly.Load("Xceed.Wpf.Toolkit");
                // Chain of three steps: find or create the app data folder, make sure the icon
                // bitmap exists in it, then register the video file types with that icon's path.
                AddFileExtensionsToCatalog(ExtractVideoFileIcon(GetVideoAppDataDirectory()));
            } catch ( Exception ex ) {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Set only by OnSetState; true only when ArcMap reports the Enabled state.
        /// </summary>
        internal bool IsEnabled {
            get; 
            private set;
        }

        /// <summary>
        /// Creates an Application Resource Dictionary no matter what.  Something weird with the GlassBordersLib Usercontrols in the MenuControlLibrary
        /// requires this in ArcMap (There is NO Application variable in ArcMap, but it is needed... I think there is a new Application created and destroyed every
        /// time a GlassBordersLib userControl is initialized and subsequently Disposed).
        /// </summary>
        public static void CreateApplicationResources() {
            // A process can host only one WPF Application, so one is created only when none exists
            // yet.
            if ( System.Windows.Application.Current == null ) {
                System.Windows.Application application = new System.Windows.Application();
                // With OnExplicitShutdown the Application does not end when its windows close;
                // nothing in this class calls Shutdown on it.
                application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }
        }

        /// <summary>
        /// Accesses the FullMotionVideoExtension's Instance
        /// </summary>
        internal static FullMotionVideoExtension Instance {
            // Returns null until the constructor has passed the license check.
            get {
                return instance;
            }
        }

        /// <summary>
        /// Collection of all the video's
        /// </summary>
        internal MasterVideoVM MasterVideoVM {
            // Null when licensing failed in the constructor.
            get { return masterVideoVM; }
        }

        /// <summary>
        /// Runs when the controller raises OnDeleteVideoEvent; exceptions are logged here rather
        /// than passed back to the code that raised the event.
        /// </summary>
        private void MasterVideoVMController_OnDeleteVideoEvent(object sender, OnDeleteVideoArgs e) {
            // Only the saved copy is touched here; the view model has already handled the video
            // itself.
            try {
                // We want to delete the VideoID that was, well, deleted...
                this.DeleteSerializedVideo(e.VideoID);
            } catch ( Exception ex ) {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Attaches the open and close handlers to the current document's events.
        /// </summary>
        void WireDocumentEvents() {
            // ArcMap raises these for every document open and close, so the handlers run once per
            // document for the life of the session.
            ArcMap.Events.OpenDocument += Events_OpenDocument;
            ArcMap.Events.CloseDocument += Events_CloseDocument;
        }

        /// <summary>
        /// Handles the CloseDocument event
        /// </summary>
        void Events_CloseDocument() {
            // Exceptions are logged, so a failure part way leaves later settings unreset and
            // savedData not replaced.
            try {


                // Videos are cleared first so none from the closed document survive into the next
                // one.
                this.MasterVideoVM.MasterVideoVMController.DeleteAllVideos(); // Close out all the Videos cleared by the previous ArcMap Document.
                // These resets match the values InitializeDefaultValues applies; a change to a
                // default has to be made in both places to keep close and open consistent.
                this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.AccuracyElevationType = AccuracyElevationType.None;
                this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.ElevationConstant = 0;
                this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.RasterFilePath = null;
                this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.RasterMapLayer = null;

                this.masterVideoVM.MasterVideoVMController.IsAddDefaultDataWhenDigitizingEnabled = true;
                this.masterVideoVM.MasterVideoVMController.IsManuallyResizeVideoPlayerWindowsEnabled = false;

                this.masterVideoVM.MasterVideoVMController.FollowExtentType = FollowExtentType.FullExtent;
                this.masterVideoVM.MasterVideoVMController.GraphicsRefreshRate = GraphicsRefreshRate.Medium;
                this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.ProcessRenderMode = RenderMode.Default;
                this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.BitmapScalingMode = BitmapScaling.LowQuality;
                
                // Cleared in place only when present; DeserializeData later replaces the whole
                // collection.
                if (this.masterVideoVM.MasterVideoVMController.AutoCompleteUdpAddressCollection != null) {
                    this.masterVideoVM.MasterVideoVMController.AutoCompleteUdpAddressCollection.Clear();    
                }

                // The default geodatabase's folder becomes the home of the default presentation
                // file. Example: a default database at C:\Data\ArcGIS\Default.gdb gives the folder
                // C:\Data\ArcGIS and the path C:\Data\ArcGIS\FullMotionVideo.ppt.
                IGxCatalogDefaultDatabase gxCatalogDefaultDatabase = GeneralArcObjectsFunctions.GetGxCatalogDefaultDatabase();
                string mxdArcGISDirectoryPath = Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);
                this.masterVideoVM.MasterVideoVMController.DefaultPowerPointDirectoryAndFileName = mxdArcGISDirectoryPath+"\\FullMotionVideo.ppt";

                // An empty object replaces the old one so the closed document's saved videos and
                // settings are not written into, or restored to, the next document.
                savedData = null;
                savedData = new SavedData();
            } catch ( Exception ex ) {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Handles the OpenDocument event
        /// </summary>
        void Events_OpenDocument() {
            // Exceptions from either step are logged and the document stays open with whatever
            // settings were applied before the failure.
            try {
                // Both calls test the same condition, savedData or its Videos being null:
                // InitializeDefaultValues acts only then and DeserializeData returns early only
                // then, so exactly one of them changes the settings.
                this.InitializeDefaultValues(); // For good measure....
                DeserializeData(); // Deserialize the data
            } catch(Exception ex) {
                log.Error(ex.Message, ex);
            }
        }

        #region Overridden Class Methods
        /// <summary>
        /// OnStartup: Provide code to be executed when your Add-in is first loaded
        /// (or on ArcMap startup if the Add-in is already loaded).
        /// </summary>
        protected override void OnStartup() {
        }

        /// <summary>
        /// OnShutdown: Provide code to be executed just before your Add-in is unloaded
        /// (or on ArcMap Shutdown if your add-in is loaded).
        /// </summary>
        protected override void OnShutdown() {
            // Drops the reference so nothing from the session is held after shutdown.
            if ( savedData != null ) {
                savedData = null; // Remove any reference to the savedData
            }
        }

        /// <summary>
         /// OnSave: Provide code to save data needed by your Add-in to the ArcMap
         /// project (map document) file. For example, persist settings that you
         /// modify based on user input.
        /// </summary>
        /// <param name="outStrm">An IStream which represents a serialized copy of the document and properties</param>
        protected override void OnSave(System.IO.Stream outStrm) {
            // A failure in either step is logged, and what reaches the stream depends on how far
            // the steps got.
            try {
                // Must run before Save so the stream receives the current state of every video and
                // setting, not the state from the last load.
                SerializeData(); // serialize the savedData right before we spit out the outStream.  This will persist the data!
                PersistenceHelper.Save<SavedData>(outStrm, this.savedData);
            } catch(Exception ex) {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
         /// OnLoad: Provide code to load data persisted by your Add-in from the
         /// ArcMap project (map document) file. For example, load settings stored
         /// in OnSave.
        /// </summary>
        /// <param name="inStrm">An IStream which represents a serialized copy of the document and properties</param>
        protected override void OnLoad(System.IO.Stream inStrm) {
            try {
                // The ref argument lets PersistenceHelper replace savedData with the object read
                // from the document; exceptions are logged and not rethrown.
                PersistenceHelper.Load(inStrm, ref this.savedData);
            } catch(Exception ex) {
                log.Error(ex.Message, ex);
            }
        }
        
        /// <summary>
        /// ArcMap calls this when the extension is turned on or off.
        /// </summary>
        protected override bool OnSetState(ExtensionState state) {
            try {

                // Any state other than Enabled counts as disabled.
                IsEnabled = (state == ExtensionState.Enabled);
                if ( !IsEnabled ) {
                    // Hides the video manager window when the extension is turned off; enabling
                    // does not show it again.
                    VideoManagerDockableWindow.Show(false);
                }
                // The base class decides the returned result once the local state is updated.
                return base.OnSetState(state);
            } catch ( Exception ex ) {
                log.Error(ex.Message, ex);
                // Reports failure to ArcMap when the state change threw.
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Shows the dockable window looked up by the property below.
        /// </summary>
        internal void ShowVideoManagerDockableWindow() {
            VideoManagerDockableWindow.Show(true);
        }

        /// <summary>
        /// Looks the window up by the add-in's UID on every access instead of caching it.
        /// </summary>
        private static IDockableWindow VideoManagerDockableWindow {
            get {
                // The UID value comes from the add-in's generated ID table for the video manager
                // window.
                UID MapViewUID = new UID { Value = ThisAddIn.IDs.VideoManagerDockableWindow };
                IDockableWindow ret = ArcMap.DockableWindowManager.GetDockableWindow(MapViewUID);
                return ret;
            }
        }

        // Sorry...turn down the verbosity a notch...
#pragma warning disable 1591
        #region Serialize/Deserialize Data
        // The following methods are used to serialize / deserialize all of the custom / unique data from the application and are used in the OnLoad, OnSave, Events_CloseDocument, and Events_OpenDocument methods of this Extension.
        // All of the next methods in this region aid in the full serializing of: the ArcMap document, the video managers inside the document, the video with it's headers intact, and each video's sensor platform.
        private static DirectoryInfo GetVideoAppDataDirectory()
        {
            // The roaming application data folder of the current user, used as the base path and
            // as the fallback.
            var parentDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            // Any failure building or creating the subfolder falls back to the base folder instead
            // of throwing.
            try
            {
                // Create the ESRI subdirectory for holding common application data
                var appDataDir = System.IO.Path.Combine(parentDir, "ESRI", "Video");
                var appDataDirInfo = new DirectoryInfo(appDataDir);
                // Created only when missing; an existing folder is reused as is.
                if (!appDataDirInfo.Exists)
                {
                    appDataDirInfo.Create();
                }
                return appDataDirInfo;
            }
            catch (Exception)
            {
                // The icon is then written directly into the base folder.
                return new DirectoryInfo(parentDir);
            }
            
        }
        /// <summary>
        /// Registers each default video file type with the Catalog's file filter, using the
        /// extracted icon.
        /// </summary>
        private static void AddFileExtensionsToCatalog(FileInfo iconFile)
        {
            // A null icon file gives a null path; string concatenation treats null as empty, so
            // the icon string becomes ", 0".
            string iconPath = (iconFile != null) ? iconFile.FullName : null;

            // The Catalog file filter of the running ArcMap application; changes made here are
            // visible in the Catalog window after its refresh.
            IGxFileFilter fileFilter = ((IGxApplication)ArcMap.Application).Catalog.FileFilter;
            // Tracks whether any type was added so the Catalog is refreshed at most once, after
            // the loop.
            var somethingAdded = false;

            // Check and see if any of the video file formats are new and need to be added to the Catalog window
            foreach (GxFilterVideos.VideoFileTypes videoFormat in GxFilterVideos.DefaultVideoFileDescriptions)
            {
                // Reset for every format; true only when the type is missing or its existing entry
                // has no icon.
                var addTheVideoFormat = false;

                // A negative index means the extension is not registered yet.
                var index = fileFilter.FindFileType(videoFormat.Extension);
                if (index > -1)
                {
                    var fileTypeItem = fileFilter.GetFileTypeItem(index);
                    // Entries that already have an icon are left untouched; only icon-less entries
                    // are deleted and added again with this icon.
                    if (string.IsNullOrEmpty(fileTypeItem.BitmapPath))
                    {
                        // Only update an existing item if the icon had not been specified
                        fileFilter.DeleteFileType(index);
                        addTheVideoFormat = true;
                    }
                }
                else
                {
                    // A video filter is not initialized yet - add it
                    addTheVideoFormat = true;
                }

                // The icon string names the bitmap path followed by ", 0", the index of the image
                // in that file.
                if (addTheVideoFormat)
                {
                    // Add the video format
                    fileFilter.AddFileType(videoFormat.Extension, videoFormat.Description, iconPath + ", 0");
                    // Set when at least one format was added, which triggers the refresh below.
                    somethingAdded = true;
                }
            }

            // Refreshing only when something changed avoids a Catalog refresh on every start once
            // all types are registered.
            if (somethingAdded)
            {
                // refresh the Catalog window so new video file formats will be recognized.
                ((IGxObject)((IGxApplication)ArcMap.Application).Catalog).Refresh();
            }
        }

        /// <summary>
        /// Returns the icon's file location in the app data folder, writing the bitmap there from
        /// the embedded resources when it is missing.
        /// </summary>
        private static FileInfo ExtractVideoFileIcon(DirectoryInfo appDataDirectory)
        {
            // Extract and store the video file's icon image
            var iconFile = appDataDirectory.GetFile(iconFileName);
            // An existing file is reused and never overwritten, so replacing the embedded bitmap
            // does not update an icon already on disk.
            if (!iconFile.Exists)
            {
                var assembly = Assembly.GetExecutingAssembly();
                // The namespace of this class serves as the resource prefix.
                var assemblyName = typeof (FullMotionVideoExtension).Namespace;
                // Example: the resource name becomes
                // ESRI.ArcGIS.Video.FullMotionVideoAddin.Images.Icon-Archived_32x32.bmp.
                var assemblyFullyQualifiedFileName = assemblyName + ".Images." + iconFileName;
                using (var stream = assembly.GetManifestResourceStream(assemblyFullyQualifiedFileName))
                {
                    // GetManifestResourceStream returns null when no resource has that name; then
                    // nothing is written and the returned FileInfo points to a file that does not
                    // exist.
                    if (stream != null)
                    {
                        stream.WriteToFile(iconFile);
                    }
                }
            }
            // Returned whether or not the file exists, so callers receive a path in either case.
            return iconFile;
        }

        /// <summary>
        /// Resets the settings of the Add-In to their default values when there is no saved data to restore.
        /// </summary>
        void InitializeDefaultValues() {

            // Defaults apply only when there is no saved video list; otherwise DeserializeData
            // supplies the values.
            if ( savedData == null || savedData.Videos == null ) {
                this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.AccuracyElevationType = AccuracyElevationType.None;
                this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.ElevationConstant = 0;
                this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.RasterFilePath = null;
                this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.RasterMapLayer = null;

                this.masterVideoVM.MasterVideoVMController.IsAddDefaultDataWhenDigitizingEnabled = true;
                this.masterVideoVM.MasterVideoVMController.IsManuallyResizeVideoPlayerWindowsEnabled = false;

                this.masterVideoVM.MasterVideoVMController.FollowExtentType = FollowExtentType.FullExtent;
                this.masterVideoVM.MasterVideoVMController.GraphicsRefreshRate = GraphicsRefreshRate.Medium;
                this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.ProcessRenderMode = RenderMode.Default;
                this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.BitmapScalingMode = BitmapScaling.LowQuality;
            }
        }

        /// <summary>
        /// This method is called from the extensions constructor.  It initializes the extension for the allocation and usage of the libraries required for this extension
        /// </summary>
        /// <param name="init"></param>
        static bool InitializeLicensing(IAoInitialize init) {
            // Obtains the initialized product for this Add-in.
            esriLicenseProductCode initializedLicenseProduct = default(esriLicenseProductCode);
            // InitializedProduct can throw a COMException; it is logged and the product stays at
            // its default value, which sends the code to the availability checks below.
            try {
                initializedLicenseProduct = init.InitializedProduct();
            } catch (COMException ex) {
                log.Error("Product initialization failed. Error code: " + ex.ErrorCode.ToString(CultureInfo.CurrentCulture), ex);
            }
            esriLicenseProductCode productToLicense = default(esriLicenseProductCode);
            // An already initialized product wins; otherwise Basic, Standard and Advanced are
            // probed in that order and the first available one is used.
            if ( initializedLicenseProduct != default(esriLicenseProductCode) ) {
                productToLicense = initializedLicenseProduct;
            }
            else if ( init.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeBasic) == esriLicenseStatus.esriLicenseAvailable ) {
                productToLicense = esriLicenseProductCode.esriLicenseProductCodeBasic;
            }
            else if ( init.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeStandard) == esriLicenseStatus.esriLicenseAvailable ) {
                productToLicense = esriLicenseProductCode.esriLicenseProductCodeStandard;
            }
            else if ( init.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeAdvanced) == esriLicenseStatus.esriLicenseAvailable ) {
                productToLicense = esriLicenseProductCode.esriLicenseProductCodeAdvanced;
            }

            // The default value here means no product was found by any of the checks above.
            if ( productToLicense == default(esriLicenseProductCode) ) {
                log.Error("No Core license available");
                return false;
            }
            esriLicenseStatus extensionStatus = esriLicenseStatus.esriLicenseUnavailable;
            // The video extension has to be available for the product chosen above; any other
            // status fails the license check.
            extensionStatus = init.IsExtensionCodeAvailable(productToLicense, esriLicenseExtensionCode.esriLicenseExtensionCodeVideo);
			if(extensionStatus != esriLicenseStatus.esriLicenseAvailable) {
				log.Error("Extension license not available - esriLicenseExtensionCodeVideo");
				return false;
			}

            // Both the core product and the video extension are available.
            return true;
        }
     
        /// <summary>
        /// Looks up saved entries that match the deleted video's ID.
        /// </summary>
        private void DeleteSerializedVideo(int videoID) {
            // Returns at once when there is no saved list, for example after a close or before any
            // load.
            if ( savedData == null || savedData.Videos == null ) {
                return;
            }

            // Walks the saved collection with its non-generic enumerator, casting each item to
            // PersistedVideo.
            var enumerator = savedData.Videos.GetEnumerator();
            enumerator.Reset();
            while ( enumerator.MoveNext() ) {
                var persistedVideo = (PersistedVideo) enumerator.Current;
                if ( persistedVideo.VideoID == videoID ) {
                    persistedVideo = null;
                }
            }
        }

        /// <summary>
        /// This method is called only from OnSave and manages the savedData
        /// </summary>
        void SerializeData() {
            // The saved list is rebuilt from scratch on every save, sized to the current video
            // count, so entries from earlier loads or saves are discarded.
            this.savedData.Videos = new PersistedVideoCollection(this.masterVideoVM.Videos.Count);
            
            // Global settings are copied first; DeserializeData reads them back before it
            // recreates any video.
            this.savedData.GlobalAccuracyElevationType = this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.AccuracyElevationType;
            this.savedData.GlobalElevationConstant = this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.ElevationConstant;
            this.savedData.GlobalRasterFilePath = this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.RasterFilePath;
            // Only the raster layer's file path is stored; DeserializeData turns it back into a
            // layer through GetRasterlayer.
            if ( this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.RasterMapLayer != null ) {
                this.savedData.GlobalRasterMapLayer = this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.RasterMapLayer.FilePath;
            }
            else {
                this.savedData.GlobalRasterMapLayer = null;
            }

            this.savedData.GlobalIsAddDefaultDataWhenDigitizingEnabled = this.masterVideoVM.MasterVideoVMController.IsAddDefaultDataWhenDigitizingEnabled;
            // Snapshots the address list into an array for storage.
            this.savedData.GlobalAutoCompleteUdpAddressCollection = this.masterVideoVM.MasterVideoVMController.AutoCompleteUdpAddressCollection.ToArray();
            this.savedData.GlobalDefaultPowerPointDirectoryAndFileName = this.masterVideoVM.MasterVideoVMController.DefaultPowerPointDirectoryAndFileName;
            this.savedData.GlobalIsManuallyResizeVideoPlayerWindowsEnabled = this.masterVideoVM.MasterVideoVMController.IsManuallyResizeVideoPlayerWindowsEnabled;
            this.savedData.GlobalIsCreateFrameOutlinePowerPointSlideEnabled = this.masterVideoVM.MasterVideoVMController.IsCreateFrameOutlinePowerPointSlideEnabled;
            this.savedData.GlobalIsCreateFullExtentPowerPointSlideEnabled = this.masterVideoVM.MasterVideoVMController.IsCreateFullExtentPowerPointSlideEnabled;
            this.savedData.GlobalIsCreateVideoFrameControlPowerPointSlideEnabled = this.masterVideoVM.MasterVideoVMController.IsCreateVideoFrameControlPowerPointSlideEnabled;
            this.savedData.GlobalFollowExtentType = this.masterVideoVM.MasterVideoVMController.FollowExtentType;
            this.savedData.GlobalGraphicsRefreshRate = this.masterVideoVM.MasterVideoVMController.GraphicsRefreshRate;
            this.savedData.GlobalHardwareAccelerationRenderMode = this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.ProcessRenderMode;
            this.savedData.GlobalHardwareAccelerationBitmapScalingMode = this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.BitmapScalingMode;
            this.savedData.GlobalUnitsOfMeasure = this.masterVideoVM.MasterVideoVMController.UnitsOfMeasure;

            // Iterate through all the Video's and serialize.
            foreach ( var videoLoopItem in this.masterVideoVM.Videos ) {
                var persistedVideo = new PersistedVideo();
                persistedVideo.VideoID = videoLoopItem.VideoItem.VideoItemInfo.VideoID;
                if ( videoLoopItem.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Stream ) {
                    persistedVideo.Uri = videoLoopItem.VideoItem.VideoItemInfo.SourceUri.OriginalString;
                }
                else if ( videoLoopItem.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive ) {
                    persistedVideo.Uri = videoLoopItem.VideoItem.VideoItemInfo.SourceUri.LocalPath;
                }
                persistedVideo.ShortName = videoLoopItem.VideoItem.VideoItemInfo.ShortName;
                persistedVideo.VideoFileType = videoLoopItem.VideoItem.VideoItemInfo.VideoFileType;
                persistedVideo.IsFrameOutlineCorrectionEnabled = videoLoopItem.VideoItem.VideoItemInfo.IsFrameOutlineCorrectionEnabled;

                // Each bookmark becomes one string of five fields in fixed order (ID, timestamp,
                // elapsed time, name, description) joined by the marker <property>. Example:
                // 7<property>1400000000<property>00:01:05<property>Bridge<property>Span.
                // DeserializeData splits on the same marker and keeps a bookmark only when it
                // yields exactly five parts, so a name or description containing the marker is
                // dropped on load.
                var bookmarkStrings = new List<String>();
                foreach ( var video in videoLoopItem.VideoItem.VideoBookmarkController.Bookmarks ) {
                    bookmarkStrings.Add(video.ID+"<property>"
                        +video.UNIXTimeStamp+"<property>"
                        +video.ElapsedTime+"<property>"
                        +video.Name+"<property>"
                        +video.Description
                        );
                }
                persistedVideo.Bookmarks = bookmarkStrings.ToArray();
                persistedVideo.IsDescriptionVisibleInMenuItems = videoLoopItem.VideoItem.VideoBookmarkController.IsDescriptionVisibleInMenuItems;
                persistedVideo.DefaultPowerPointDirectoryAndFileName = videoLoopItem.VideoItem.VideoBookmarkController.DefaultPowerPointDirectoryAndFileName;
                // The player position is saved so the video can resume from it on load.
                persistedVideo.ElapsedTime = videoLoopItem.VideoItem.VideoMasterController.VideoPlayerController.ElapsedTime;
                persistedVideo.StepBackwardTimeIncrement = videoLoopItem.VideoItem.VideoMasterController.VideoPlayerController.StepBackwardTimeIncrement;
                persistedVideo.StepForwardTimeIncrement = videoLoopItem.VideoItem.VideoMasterController.VideoPlayerController.StepForwardTimeIncrement;
                persistedVideo.GenerateImagesOutputDirectory = videoLoopItem.VideoItem.VideoGenerateImagesController.ImageOutputDirectory;
                // The capture interval is stored as text in TimeSpan format, such as 00:00:05;
                // DeserializeData parses it back with TimeSpan.TryParse.
                persistedVideo.ImageCaptureInterval = videoLoopItem.VideoItem.VideoGenerateImagesController.ImageCaptureInterval.ToString();
                persistedVideo.AddImageToMapAfterSnap = videoLoopItem.VideoItem.VideoMasterController.VideoImageryController.AddImageToMapAfterSnap;
                persistedVideo.ImageOutputDirectory = videoLoopItem.VideoItem.VideoMasterController.VideoImageryController.ImageOutputDirectory;
                persistedVideo.SelectedImageExtension = videoLoopItem.VideoItem.VideoMasterController.VideoImageryController.SelectedImageExtension;
                persistedVideo.TimeBackwardBuffer = videoLoopItem.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.TimeBackwardBuffer;
                persistedVideo.TimeBackwardBufferUnits = videoLoopItem.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.TimeBackwardBufferUnits;
                persistedVideo.TimeForwardBuffer = videoLoopItem.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.TimeForwardBuffer;
                persistedVideo.TimeForwardBufferUnits = videoLoopItem.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.TimeForwardBufferUnits;
                persistedVideo.RefreshRate = videoLoopItem.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.RefreshRate;
                persistedVideo.LiveStreamOutputDirectory = videoLoopItem.VideoItem.VideoRecordingController.VideoRecordingInfo.LiveStreamOutputDirectory;
                persistedVideo.SelectedVideoFileExtension = videoLoopItem.VideoItem.VideoRecordingController.VideoRecordingInfo.SelectedVideoFileExtension;

                // Null names are skipped, leaving the new PersistedVideo's default value in place.
                string frameCenterFCName = videoLoopItem.VideoItem.VideoRecordingController.VideoRecordingInfo.FrameCenterFCNameString;
                if(frameCenterFCName != null) {
                    persistedVideo.FrameCenterFCNameString = frameCenterFCName;   
                }

                string frameOulineFCName = videoLoopItem.VideoItem.VideoRecordingController.VideoRecordingInfo.FrameOutlineFCNameString;
                if ( frameOulineFCName != null ) {
                    persistedVideo.FrameOutlineFCNameString = frameOulineFCName;
                }

                string platformFCName = videoLoopItem.VideoItem.VideoRecordingController.VideoRecordingInfo.PlatformFCNameString;
                if ( platformFCName != null ) {
                    persistedVideo.PlatformFCNameString = platformFCName;
                }
                persistedVideo.AlwaysUsePrimaryColor = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.AlwaysUsePrimaryColor;
                persistedVideo.IsFollowEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFollowEnabled;
                persistedVideo.IsFrameCenterEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameCenterEnabled;
                persistedVideo.IsFrameCenterFollowEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameCenterFollowEnabled;
                persistedVideo.IsFrameOutlineEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameOutlineEnabled;
                persistedVideo.IsFrameOutlineFollowEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameOutlineFollowEnabled;
                persistedVideo.IsGraphicsEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsGraphicsEnabled;
                persistedVideo.IsPlatformHeadingEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformHeadingEnabled;
                persistedVideo.IsPlatformPositionEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformPositionEnabled;
                persistedVideo.IsPlatformPositionFollowEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformPositionFollowEnabled;
                persistedVideo.IsSensorOrientationEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsSensorOrientationEnabled;
                persistedVideo.IsShowTrailEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsShowTrailEnabled;
                persistedVideo.MaxTrailPoints = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.MaxTrailPoints;
                // PersistedVideo converts the color to a storable form here; DeserializeColor
                // reverses it on load.
                persistedVideo.PrimaryColor = persistedVideo.SerializeColor(videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.PrimaryColor);
                persistedVideo.IsFieldOfViewEnabled = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFieldOfViewEnabled;
                persistedVideo.FieldOfViewLength = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.FieldOfViewLength;
                persistedVideo.FieldOfViewStyle = videoLoopItem.VideoItem.VideoGraphicsController.VideoGraphicsInfo.FieldOfViewStyle;
                persistedVideo.IsFeatureScanAutoClearEnabled = videoLoopItem.VideoItem.VideoDigitizingController.IsFeatureScanAutoClearEnabled;

                // Window size, visibility and state are saved so each player window reopens as it
                // was left.
                persistedVideo.VideoWindowHeight = videoLoopItem.VideoPlayerWindow.Height;
                persistedVideo.VideoWindowWidth = videoLoopItem.VideoPlayerWindow.Width;
                persistedVideo.Visibility = videoLoopItem.VideoPlayerWindow.Visibility;
                persistedVideo.WindowState = videoLoopItem.VideoPlayerWindow.WindowState;

                persistedVideo.MetadataRecordingFilePath = videoLoopItem.VideoItem.VideoRecordingController.VideoRecordingInfo.MetadataRecordingFilePath;

                persistedVideo.AccuracyElevationType = videoLoopItem.VideoItem.VideoXFormController.VideoXFormInfo.AccuracyElevationType;
                persistedVideo.ElevationConstant = videoLoopItem.VideoItem.VideoXFormController.VideoXFormInfo.ElevationConstant;
                persistedVideo.RasterFilePath = videoLoopItem.VideoItem.VideoXFormController.VideoXFormInfo.RasterFilePath;
                // As for the global layer, only the file path of the per-video raster is kept.
                if ( videoLoopItem.VideoItem.VideoXFormController.VideoXFormInfo.RasterMapLayer != null ) {
                    persistedVideo.RasterMapLayer = videoLoopItem.VideoItem.VideoXFormController.VideoXFormInfo.RasterMapLayer.FilePath;
                }
                else {
                    persistedVideo.RasterMapLayer = null;
                }
                // Added in the same order as masterVideoVM.Videos, which is the order videos are
                // recreated on load.
                savedData.Videos.Add(persistedVideo);
            }
        }

        /// <summary>
        /// This method is called from the Events_OpenDocument method
        /// </summary>
        void DeserializeData() {
            // Nothing to restore without a saved list; Events_OpenDocument has already applied
            // defaults in that case.
            if ( savedData == null || savedData.Videos == null ) {
                return;
            }
            // Global settings are applied before any video is created, and CreateVideoItemVM runs
            // afterwards.
            this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.ElevationConstant = this.savedData.GlobalElevationConstant;
            this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.RasterFilePath = this.savedData.GlobalRasterFilePath;

            // The layer is looked up from the saved path and accepted only when found with a
            // single band; otherwise RasterMapLayer keeps its current value.
            IRasterLayer raster = GeneralArcObjectsFunctions.GetRasterlayer(this.savedData.GlobalRasterMapLayer);
            if ( raster != null && raster.BandCount == 1 ) {
                this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.RasterMapLayer = new UIRasterLayer {RasterLayer = raster};
            }
            this.masterVideoVM.MasterVideoVMController.VideoXFormController.VideoXFormInfo.AccuracyElevationType = this.savedData.GlobalAccuracyElevationType;

            // Without saved addresses the collection holds one empty string entry; otherwise it is
            // a copy of the saved array.
            if ( this.savedData.GlobalAutoCompleteUdpAddressCollection == null ) {
                this.masterVideoVM.MasterVideoVMController.AutoCompleteUdpAddressCollection = new ObservableCollection<string>();
                this.masterVideoVM.MasterVideoVMController.AutoCompleteUdpAddressCollection.Add("");    
            }
            else {
                this.masterVideoVM.MasterVideoVMController.AutoCompleteUdpAddressCollection = new ObservableCollection<string>(this.savedData.GlobalAutoCompleteUdpAddressCollection);                
            }

            this.masterVideoVM.MasterVideoVMController.IsAddDefaultDataWhenDigitizingEnabled = this.savedData.GlobalIsAddDefaultDataWhenDigitizingEnabled;
            this.masterVideoVM.MasterVideoVMController.IsManuallyResizeVideoPlayerWindowsEnabled = this.savedData.GlobalIsManuallyResizeVideoPlayerWindowsEnabled;
            
            this.masterVideoVM.MasterVideoVMController.FollowExtentType = this.savedData.GlobalFollowExtentType;
            this.masterVideoVM.MasterVideoVMController.GraphicsRefreshRate = this.savedData.GlobalGraphicsRefreshRate;
            this.masterVideoVM.MasterVideoVMController.UnitsOfMeasure = this.savedData.GlobalUnitsOfMeasure;
            this.masterVideoVM.MasterVideoVMController.IsCreateFrameOutlinePowerPointSlideEnabled = this.savedData.GlobalIsCreateFrameOutlinePowerPointSlideEnabled;
            this.masterVideoVM.MasterVideoVMController.IsCreateFullExtentPowerPointSlideEnabled = this.savedData.GlobalIsCreateFullExtentPowerPointSlideEnabled;
            this.masterVideoVM.MasterVideoVMController.IsCreateVideoFrameControlPowerPointSlideEnabled = this.savedData.GlobalIsCreateVideoFrameControlPowerPointSlideEnabled;

            // Resolves the default presentation path. An empty saved value falls back to the
            // ArcGIS home folder plus FullMotionVideo.ppt; otherwise the saved folder is used when
            // it exists and the file name is checked.
            if ( string.IsNullOrEmpty(this.savedData.GlobalDefaultPowerPointDirectoryAndFileName) ) {
                string defaultArcGISRootDirectoryPath = GeneralArcObjectsFunctions.GetDefaultArcGISHomeDirectory();
                this.masterVideoVM.MasterVideoVMController.DefaultPowerPointDirectoryAndFileName = defaultArcGISRootDirectoryPath + "\\FullMotionVideo.ppt";
            }
            else {
                string globalPowerPointDirectoryName = Path.GetDirectoryName(this.savedData.GlobalDefaultPowerPointDirectoryAndFileName);
                // The saved folder passes through VerifyArgGISDefaultDirectory before the
                // existence test, and its result is what gets used.
                globalPowerPointDirectoryName = GeneralArcObjectsFunctions.VerifyArgGISDefaultDirectory(globalPowerPointDirectoryName);
                if ( Directory.Exists(globalPowerPointDirectoryName) ) {
                    string fileName = Path.GetFileName(this.savedData.GlobalDefaultPowerPointDirectoryAndFileName);
                    // The file name is replaced by FullMotionVideo.ppt when empty, invalid, or not
                    // ending in .ppt or .pptx; the comparison is case-sensitive, so .PPT is
                    // replaced too. Example: D:\Slides\review.pdf gives
                    // D:\Slides\FullMotionVideo.ppt when that folder exists.
                    if ( string.IsNullOrEmpty(fileName) || !fileName.IsValidFileName() || ( Path.GetExtension(fileName) != ".ppt" && Path.GetExtension(fileName) != ".pptx" ) ) {
                        fileName = "FullMotionVideo.ppt";
                    }
                    // Any characters invalid in a path are removed by replacing them with an empty
                    // string.
                    fileName = GeneralFunctions.RemoveInvalidFilePathCharacters(fileName, ""); // Just some badass kung fu...
                    this.masterVideoVM.MasterVideoVMController.DefaultPowerPointDirectoryAndFileName = globalPowerPointDirectoryName + "\\" + fileName;
                }
                else {
                    // A saved folder that no longer exists falls back to the ArcGIS home folder
                    // with the default file name.
                    string defaultArcGISRootDirectoryPath = GeneralArcObjectsFunctions.GetDefaultArcGISHomeDirectory();
                    this.masterVideoVM.MasterVideoVMController.DefaultPowerPointDirectoryAndFileName = defaultArcGISRootDirectoryPath + "\\FullMotionVideo.ppt";
                }
            }

            // Failed videos are collected here and removed after the loop, because removing items
            // from the collection while it is being enumerated would break the enumerator.
            var persistedVideosForRemoval = new List<PersistedVideo>();

            var enumerator = savedData.Videos.GetEnumerator();
            enumerator.Reset();
            while ( enumerator.MoveNext() ) {
                var persistedVideo = (PersistedVideo) enumerator.Current;
                // Creates the video from its saved URI, ID and elapsed time; a null result means
                // the source could not be loaded.
                VideoItemVM videoItemVM = MasterVideoVM.MasterVideoVMController.CreateVideoItemVM(persistedVideo.Uri, persistedVideo.VideoID, persistedVideo.ElapsedTime);
                if ( videoItemVM == null ) {
                    // This Video is no longer valid because it wasn't able to be loaded -- delete it from the persisted videos
                    persistedVideosForRemoval.Add(persistedVideo);
                    continue;
                }
                
                // only if the video is a file will the seek be effective
                if ( persistedVideo.VideoFileType == VideoFileType.Archive ) {
                    // Only archived files can seek, so streams skip this and start live.
                    videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.SeekTo(persistedVideo.ElapsedTime, false, true);
                }
                // The per-video digitizing flag takes the global saved value, not a per-video one.
                videoItemVM.VideoItem.VideoItemInfo.IsAddDefaultDataWhenDigitizingEnabled = this.savedData.GlobalIsAddDefaultDataWhenDigitizingEnabled;
                videoItemVM.VideoItem.VideoItemInfo.IsFrameOutlineCorrectionEnabled = persistedVideo.IsFrameOutlineCorrectionEnabled;
                videoItemVM.VideoItem.VideoItemInfo.ShortName = persistedVideo.ShortName;
                videoItemVM.VideoItem.VideoItemInfo.VideoFileType = persistedVideo.VideoFileType;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.AlwaysUsePrimaryColor = persistedVideo.AlwaysUsePrimaryColor;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFollowEnabled = persistedVideo.IsFollowEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameCenterEnabled = persistedVideo.IsFrameCenterEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameCenterFollowEnabled = persistedVideo.IsFrameCenterFollowEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameOutlineEnabled = persistedVideo.IsFrameOutlineEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameOutlineFollowEnabled = persistedVideo.IsFrameOutlineFollowEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsGraphicsEnabled = persistedVideo.IsGraphicsEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformHeadingEnabled = persistedVideo.IsPlatformHeadingEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformPositionEnabled = persistedVideo.IsPlatformPositionEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformPositionFollowEnabled = persistedVideo.IsPlatformPositionFollowEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsSensorOrientationEnabled = persistedVideo.IsSensorOrientationEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.MaxTrailPoints = persistedVideo.MaxTrailPoints;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.PrimaryColor = persistedVideo.DeserializeColor(persistedVideo.PrimaryColor);
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFieldOfViewEnabled = persistedVideo.IsFieldOfViewEnabled;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.FieldOfViewLength = persistedVideo.FieldOfViewLength;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.FieldOfViewStyle = persistedVideo.FieldOfViewStyle;
                videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsShowTrailEnabled = persistedVideo.IsShowTrailEnabled;
                videoItemVM.VideoItem.VideoDigitizingController.IsFeatureScanAutoClearEnabled = persistedVideo.IsFeatureScanAutoClearEnabled;

                videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.SelectedVideoFileExtension = persistedVideo.SelectedVideoFileExtension;
                // Each feature class name is rebuilt as the value VerifyArgGISDefaultDirectory
                // returns for the saved string, a backslash, and the saved string's last path
                // segment. Example: a saved D:\Out\Centers keeps Centers as the final part.
                string frameCenterFCNameString = GeneralArcObjectsFunctions.VerifyArgGISDefaultDirectory(persistedVideo.FrameCenterFCNameString);
                string frameCenterFCName = Path.GetFileName(persistedVideo.FrameCenterFCNameString);
                videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.FrameCenterFCNameString = frameCenterFCNameString + "\\" + frameCenterFCName;
                string frameOutlineFCNameString = GeneralArcObjectsFunctions.VerifyArgGISDefaultDirectory(persistedVideo.FrameOutlineFCNameString);
                string frameOutlineFCName = Path.GetFileName(persistedVideo.FrameOutlineFCNameString);

                videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.FrameOutlineFCNameString = frameOutlineFCNameString + "\\" + frameOutlineFCName;
                string platformFCNameString = GeneralArcObjectsFunctions.VerifyArgGISDefaultDirectory(persistedVideo.PlatformFCNameString);
                string platformFCName = Path.GetFileName(persistedVideo.PlatformFCNameString);

                videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.PlatformFCNameString = platformFCNameString + "\\" + platformFCName;
                // Live streams get an output folder: the saved one when it still exists, otherwise
                // the value VerifyArgGISDefaultDirectory returns for null.
                if ( videoItemVM.VideoItem.VideoItemInfo.IsLiveStream ) { // if it is a stream and the next line isn't configured, we will get an exception!
                    string directoryPath = null;
                    if ( persistedVideo.LiveStreamOutputDirectory != null && persistedVideo.LiveStreamOutputDirectory.Exists ) {
                        directoryPath = persistedVideo.LiveStreamOutputDirectory.FullName;
                    }
                    var outputDirectory = GeneralArcObjectsFunctions.VerifyArgGISDefaultDirectory(directoryPath);
                    // The recording settings above have to be in place before
                    // ConfigureVideoRecording runs for this video.
                    videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.LiveStreamOutputDirectory = new DirectoryInfo(outputDirectory);
                }

                // Configuring the video recording is like starting it....you must first setup the recording settings and then configure the manager...
                masterVideoVM.MasterVideoVMController.ConfigureVideoRecording(videoItemVM.VideoItem);

                // Player step sizes and imagery options are applied after recording is configured.
                videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.StepBackwardTimeIncrement = persistedVideo.StepBackwardTimeIncrement;
                videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.StepForwardTimeIncrement = persistedVideo.StepForwardTimeIncrement;
                videoItemVM.VideoItem.VideoMasterController.VideoImageryController.AddImageToMapAfterSnap = persistedVideo.AddImageToMapAfterSnap;
                videoItemVM.VideoItem.VideoMasterController.VideoImageryController.SelectedImageExtension = persistedVideo.SelectedImageExtension;
                // A missing or deleted saved folder falls back to the folder
                // VerifyArgGISDefaultDirectory returns for null.
                if ( persistedVideo.ImageOutputDirectory != null && persistedVideo.ImageOutputDirectory.Exists ) {
                    videoItemVM.VideoItem.VideoMasterController.VideoImageryController.ImageOutputDirectory = persistedVideo.ImageOutputDirectory;    
                } else {
                    string outputDirectory = GeneralArcObjectsFunctions.VerifyArgGISDefaultDirectory(null);
                    videoItemVM.VideoItem.VideoMasterController.VideoImageryController.ImageOutputDirectory = new DirectoryInfo(outputDirectory);
                }
                videoItemVM.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.TimeBackwardBuffer = persistedVideo.TimeBackwardBuffer;
                videoItemVM.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.TimeBackwardBufferUnits = persistedVideo.TimeBackwardBufferUnits;
                videoItemVM.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.TimeForwardBuffer = persistedVideo.TimeForwardBuffer;
                videoItemVM.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.TimeForwardBufferUnits = persistedVideo.TimeForwardBufferUnits;
                videoItemVM.VideoItem.VideoTimeSyncController.VideoTimeSyncInfo.RefreshRate = persistedVideo.RefreshRate;
                // Same fallback for the generated images folder when the saved one no longer
                // exists.
                if ( persistedVideo.GenerateImagesOutputDirectory.Exists ) {
                    videoItemVM.VideoItem.VideoGenerateImagesController.ImageOutputDirectory = persistedVideo.GenerateImagesOutputDirectory;
                }
                else {
                    string outputDirectory = GeneralArcObjectsFunctions.VerifyArgGISDefaultDirectory(null);
                    videoItemVM.VideoItem.VideoGenerateImagesController.ImageOutputDirectory = new DirectoryInfo(outputDirectory);
                }
                TimeSpan imageCaptureSpan;
                // If the saved text does not parse, the controller keeps its current interval.
                if ( TimeSpan.TryParse(persistedVideo.ImageCaptureInterval, out imageCaptureSpan) ) {
                    videoItemVM.VideoItem.VideoGenerateImagesController.ImageCaptureInterval = imageCaptureSpan;
                }
                videoItemVM.VideoItem.VideoXFormController.VideoXFormInfo.ElevationConstant = persistedVideo.ElevationConstant;
                videoItemVM.VideoItem.VideoXFormController.VideoXFormInfo.RasterFilePath = persistedVideo.RasterFilePath;
                // The raster variable is reused for this video's own layer, again accepting only a
                // single-band layer.
                raster = GeneralArcObjectsFunctions.GetRasterlayer(persistedVideo.RasterMapLayer);
                if ( raster != null && raster.BandCount == 1 ) {
                    videoItemVM.VideoItem.VideoXFormController.VideoXFormInfo.RasterMapLayer = new UIRasterLayer {RasterLayer = raster};
                }
                videoItemVM.VideoItem.VideoXFormController.VideoXFormInfo.AccuracyElevationType = persistedVideo.AccuracyElevationType;
                // Bookmarks are rebuilt from the strings written by SerializeData.
                if ( persistedVideo.Bookmarks != null && persistedVideo.Bookmarks.Count() > 0 ) {
                    List<string> bookmarksList = persistedVideo.Bookmarks.ToList();
                    foreach ( string bookmarkString in bookmarksList ) {
                        IVideoBookmarkInfo bookmark = new VideoBookmarkInfo();
                        var counter = 0;
                        var bookmarkProperties = Regex.Split(bookmarkString, "<property>");
                        // Strings that do not split into exactly five parts are skipped without
                        // adding a bookmark.
                        if ( bookmarkProperties.Count() == 5 ) {
                            foreach ( var subString in bookmarkProperties ) {
                                // Empty parts leave that property at its default, but the counter
                                // still advances so later parts land in the right fields. Example:
                                // an empty description leaves Description unset.
                                if ( !String.IsNullOrEmpty(subString) ) {
                                    switch ( counter ) {
                                        case 0:
                                            bookmark.ID = subString;
                                            break;
                                        case 1:
                                            bookmark.UNIXTimeStamp = subString;
                                            break;
                                        case 2:
                                            bookmark.ElapsedTime = subString;
                                            break;
                                        case 3:
                                            bookmark.Name = subString;
                                            break;
                                        case 4:
                                            bookmark.Description = subString;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                counter++;
                            }
                            videoItemVM.VideoItem.VideoBookmarkController.Bookmarks.Add(bookmark);
                        }
                    }
                    // The sorted result replaces the Bookmarks collection with a new one, ordered
                    // by ElapsedTime.
                    if ( videoItemVM.VideoItem.VideoBookmarkController.Bookmarks != null && videoItemVM.VideoItem.VideoBookmarkController.Bookmarks.Count > 0 ) {
                        // If the bookmarks are not sorted in order by seconds, then the slider will jump around and the index will be messed up.
                        videoItemVM.VideoItem.VideoBookmarkController.Bookmarks = new ObservableCollection<IVideoBookmarkInfo>(videoItemVM.VideoItem.VideoBookmarkController.Bookmarks.OrderBy(x => x.ElapsedTime));
                    }
                }
                // Runs for every restored video, including those with no bookmarks.
                videoItemVM.VideoItem.VideoBookmarkController.SyncBookmarksDoubleCollection();
                videoItemVM.VideoItem.VideoBookmarkController.IsDescriptionVisibleInMenuItems = persistedVideo.IsDescriptionVisibleInMenuItems;
                // Uses the path resolved above for the whole add-in rather than the saved
                // per-video value.
                videoItemVM.VideoItem.VideoBookmarkController.DefaultPowerPointDirectoryAndFileName = this.masterVideoVM.MasterVideoVMController.DefaultPowerPointDirectoryAndFileName;
                // The saved path is applied only when it has content other than whitespace;
                // otherwise the recording info keeps its own value.
                if ( !string.IsNullOrEmpty(persistedVideo.MetadataRecordingFilePath) && !string.IsNullOrWhiteSpace(persistedVideo.MetadataRecordingFilePath) &&
                     persistedVideo.MetadataRecordingFilePath.Length > 0 ) {
                    videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.MetadataRecordingFilePath = persistedVideo.MetadataRecordingFilePath;
                }

                // These lines of code must be comtemporaneous!
                videoItemVM.VideoPlayerWindow.Height = persistedVideo.VideoWindowHeight;
                // Size, state and visibility are set here, but windows are shown only in the loop
                // after all videos are loaded.
                videoItemVM.VideoPlayerWindow.Width = persistedVideo.VideoWindowWidth;
                videoItemVM.VideoPlayerWindow.WindowState = persistedVideo.WindowState;
                videoItemVM.VideoPlayerWindow.Visibility = persistedVideo.Visibility;
                // Center placement relative to the owner window applies when the window is first
                // shown.
                videoItemVM.VideoPlayerWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // Remove the invalid videos from the persisted collection
            foreach ( var persistedVideo in persistedVideosForRemoval ) {
                // Drops entries whose videos failed to load, so the next save does not carry them.
                savedData.Videos.Remove(persistedVideo);                                                   
            }
            // Finish loading videos and anything else that needs to be done after all videos have been loaded, no matter how many videos
            MasterVideoVM.FillMenuItems();
            // Runs once after all videos exist, together with the menu refill on the previous
            // line.
            this.masterVideoVM.MasterVideoVMController.UpdateCreatePointSlideProperties();
            // doing lots of this is laggy, so restore it here...after all videos are opened
            foreach (VideoItemVM videoItemVM in this.MasterVideoVM.Videos) {
                // Only windows restored as Visible are shown, and their time sliders updated, once
                // all videos have been created.
                if ( videoItemVM.VideoPlayerWindow.Visibility == Visibility.Visible ) {
                    videoItemVM.VideoPlayerWindow.Show();
                    videoItemVM.UpdateTimeSliderControls();
                }
                // Global resize and units settings are pushed to every video, visible or not.
                videoItemVM.VideoPlayerWindow.IsManuallyResizeVideoPlayerWindowEnabled = this.masterVideoVM.MasterVideoVMController.IsManuallyResizeVideoPlayerWindowsEnabled;
                videoItemVM.UnitsOfMeasure = this.masterVideoVM.MasterVideoVMController.UnitsOfMeasure;
            }
            // The saved render mode is set first and then applied to every window target by the
            // next call.
            this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.ProcessRenderMode = this.savedData.GlobalHardwareAccelerationRenderMode;
            this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.SetProcessRenderModeForAllHwndTargets();
            // Only LowQuality and NearestNeighbor are accepted from the saved data; any other
            // saved value falls back to LowQuality.
            if ( this.savedData.GlobalHardwareAccelerationBitmapScalingMode == BitmapScaling.LowQuality ||
                 this.savedData.GlobalHardwareAccelerationBitmapScalingMode == BitmapScaling.NearestNeighbor ) {
                this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.BitmapScalingMode = this.savedData.GlobalHardwareAccelerationBitmapScalingMode;
            }
            else {
                this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.BitmapScalingMode = BitmapScaling.LowQuality;
            }
            // Applies the chosen scaling mode once it is set on the controller.
            this.masterVideoVM.MasterVideoVMController.HardwareAccelerationController.SetBitmapScalingMode();
        }
        #endregion
#pragma warning restore 1591
    }
}
