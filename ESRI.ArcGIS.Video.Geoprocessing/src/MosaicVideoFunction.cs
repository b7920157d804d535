/*
 * Samples still frames from a video file at a fixed interval and georeferences each frame from the
 * frame-corner metadata that arrives with the video. It then loads the images into a newly created
 * mosaic dataset in a geodatabase and writes per-image sensor and time attributes into its
 * catalog. ParameterInfo defines nine parameters that the index constants address, and Validate
 * runs UpdateParameters to derive values and then UpdateMessages to check time and interval text.
 * Execute subscribes MetadataProducer_VideoMetadataChanged, which keeps the most recent metadata
 * in _metadataInfo; after each seek, the capture loop reads that field for the timestamp, the
 * corners and the sensor position. After capture, Execute adds the image folder to the mosaic
 * dataset, builds footprints, boundaries and optional overviews, and fills the catalog rows from
 * the records it collected, matching them by image name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Controller;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Events;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Functions;
using ESRI.ArcGIS.Video.IntegrationGeoprocessing.Controller;
using ESRI.ArcGIS.ADF;

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    /// <summary>
    /// Automatically rectifies images off of video files with corresponding metadata files where the stats were recorded with synchronous time stamps.
    /// </summary>
    // ReSharper disable once RedundantNameQualifier
    public class MosaicVideoFunction : ESRI.ArcGIS.Geoprocessing.IGPFunction2
    {
        /// <summary>
        /// Positions in the array that ParameterInfo builds. UpdateParameters, UpdateMessages and
        /// Execute read values by these indexes, so the order of the Add calls in ParameterInfo
        /// must stay in step with these numbers.
        /// </summary>
        private const int videoFileParameterIndex = 0;
        private const int outputWorkspaceParameterIndex = 1;
        private const int outputImageDirectoryParameterIndex = 2;
        private const int outputImageTypeParameterIndex = 3;
        private const int startTimeSpanParameterIndex = 4;
        private const int endTimeSpanParameterIndex = 5;
        private const int imageCaptureIntervalParameterIndex = 6;
        private const int buildOverviewsIntervalParameterIndex = 7;
        private const int outputMosaicDatasetParameterIndex = 8;

        /// <summary>
        /// UpdateParameters cuts the video file name to this many characters before it strips
        /// punctuation to form the mosaic dataset name.
        /// </summary>
        private const int _maxFilenameLength = 145;
        /// <summary>
        /// Lower bound in seconds for the capture interval. UpdateParameters and Execute raise
        /// smaller values to it, and UpdateMessages flags them.
        /// </summary>
        private const double _minImageCaptureInterval = 0.1;
        /// <summary>
        /// Used in seconds by UpdateParameters and Execute when the interval text does not parse as
        /// a double, for example when it is blank.
        /// </summary>
        private const double _defaultImageCaptureInterval = 2.0;

        /// <summary>
        /// Catalog field names. Execute adds each one when it is missing, and it looks each one up
        /// again by the same name when writing rows, so a rename here applies to both steps.
        /// </summary>
        private const string _elapsedTimeFieldName = "Elapsed_Video_Time";
        private const string _imageName = "Image_Name";
        private const string _sensorLatitudeFieldName = "Sensor_Latitude";
        private const string _sensorLongitudeFieldName = "Sensor_Longitude";
        private const string _sensorAltitudeFieldName = "Sensor_Altitude";
        /// <summary>
        /// Unix_Time_Stamp is created as a string field holding formatted text. The _Esri variant
        /// is created as a date field.
        /// </summary>
        private const string _precisionTimeStampFieldName = "Unix_Time_Stamp";
        private const string _precisionTimeStampEsriFieldName = "Unix_Time_Stamp_Esri";
        private const string _sourceFieldName = "Video_Source";

        /// <summary>
        /// Every case of the output-type switch in Execute assigns this value, and
        /// AddDataToMosaicDataset receives it as the raster type name.
        /// </summary>
        private const string _defaultRasterType = "Raster Dataset"; // Use when the raster type is not preferred to add to a mosaic dataset.
        /// <summary>
        /// ProgID of the raster workspace factory that Execute uses to reopen each projected image
        /// so it can inspect the image's transform.
        /// </summary>
        private const string _progIdRasterWorkspaceFactory = "esriDataSourcesRaster.RasterWorkspaceFactory";

        /// <summary>
        /// The GP utilities object unpacks parameter values and runs the framework's internal
        /// validation.
        /// </summary>
        public MosaicVideoFunction() { _gpUtilities = new GPUtilitiesClass(); }

        #region Private Variables

        /// <summary>
        /// Latest parameter array. Validate fills it from ParameterInfo on first use, and
        /// UpdateParameters and UpdateMessages replace it with the live values; Execute reads the
        /// output workspace and mosaic dataset values from here rather than from its own
        /// paramvalues.
        /// </summary>
        private IArray _parameters;
        /// <summary>
        /// Assigned in Execute; the metadata event handler, UpdateParameters and ParameterInfo
        /// report errors through it.
        /// </summary>
        private IGPMessages _messages;
        private IGPUtilities _gpUtilities;
        private string _displayName = "Mosaic Video";
        private string _toolName = "MosaicVideo";
        /// <summary>
        /// Video loaded by the current Execute run. The finally block in Execute uses it to unhook
        /// the event and tear down the player.
        /// </summary>
        private IVideoItem _videoItem;
        private MasterVideoController _masterVideoController;
        /// <summary>
        /// Copy of the four corner points from the latest metadata event that carried corners.
        /// </summary>
        private WKSPointZ[] _frameCorners;
        /// <summary>
        /// Product code chosen in IsLicensed, then used to check the Image Analysis extension.
        /// </summary>
        private esriLicenseProductCode _esriProdCode;
        private string _metadatafile = "MosaicVideo.xml";
        /// <summary>
        /// Latest metadata that carried frame corners. The capture loop reads its timestamp,
        /// corners and camera point after each seek.
        /// </summary>
        private MetadataInfo2 _metadataInfo;
        /// <summary>
        /// One record per image that passed all checks in the capture loop, keyed by the image file
        /// name.
        /// </summary>
        private List<MosaicDatasetVideoAttributes> _mosaicDatasetVideoAttributes;
        private string _rasterTypeName;
        /// <summary>
        /// The capture loop keeps running while this is false.
        /// </summary>
        private bool _signaled;

        #endregion

        #region Security

        /// <summary>
        /// Custom security dialog for the tool.
        /// </summary>
        /// <returns></returns>
        public UID DialogCLSID { get { return null; } }

        /// <summary>
        /// Determines if the license is valid for use.
        /// </summary>
        /// <returns>True if valid, otherwise false.</returns>
        public bool IsLicensed()
        {
            // Determine if the license expiration date restricts use of the tool.
            if (VideoGeprocessingGlobal.IsLicenseDateRestricted)
            {
                // Compares local time with the global expiration date; once the date has passed,
                // the tool reports itself as unlicensed before any product check runs.
                DateTime currentDate = DateTime.Now;
                DateTime expirationDate = VideoGeprocessingGlobal.LicenseExpirationDate;
                if (currentDate > expirationDate)
                    return false;
            }

            // Asks the licensing object which product is initialised in this process.
            IAoInitialize aoInit = new AoInitializeClass();
            esriLicenseProductCode esriProdCode = 0;

            try
            {
                // A COM failure while reading the initialised product makes the tool unlicensed.
                esriProdCode = aoInit.InitializedProduct();
            }
            catch (COMException)
            {
                return false;
            }

            // Reset first so a product found by an earlier call does not carry over.
            _esriProdCode = 0;

            // Set the esri product code from the current product or check the available products 
            if (esriProdCode != 0)
                _esriProdCode = esriProdCode;
            else if (aoInit.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeBasic) == esriLicenseStatus.esriLicenseAvailable)
                _esriProdCode = esriLicenseProductCode.esriLicenseProductCodeBasic;
            else if (aoInit.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeStandard) == esriLicenseStatus.esriLicenseAvailable)
                _esriProdCode = esriLicenseProductCode.esriLicenseProductCodeStandard;
            else if (aoInit.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeAdvanced) == esriLicenseStatus.esriLicenseAvailable)
                _esriProdCode = esriLicenseProductCode.esriLicenseProductCodeAdvanced;

            // No initialised product and none of Basic, Standard or Advanced available means the
            // tool cannot run.
            if (_esriProdCode == 0)
                return false;

            var aoStatus = esriLicenseStatus.esriLicenseUnavailable;
            // The Image Analysis extension must be available for the chosen product. For example,
            // Standard initialised without that extension returns false.
            aoStatus = aoInit.IsExtensionCodeAvailable(_esriProdCode, esriLicenseExtensionCode.esriLicenseExtensionCodeImageAnalysis);
            if (aoStatus != esriLicenseStatus.esriLicenseAvailable)
                return false;

            return true;
        }

        #endregion

        #region IGPFunction Members

        /// <summary>
        /// Fully qualified GP Function name.
        /// </summary>
        public IName FullName
        {
            get
            {
                // The function factory resolves the name from _toolName, so that string must match
                // a tool name the factory knows.
                IGPFunctionFactory functionFactory = new VideoFunctionFactory();
                return (IName)functionFactory.GetFunctionName(_toolName);
            }
        }

        /// <summary>
        /// Name of the tool.
        /// </summary>
        public string Name { get { return _toolName; } }

        /// <summary>
        /// Diaplay name of the tool.
        /// </summary>
        public string DisplayName { get { return _displayName; } }

        /// <summary>
        /// Messages associated with the Validate method.
        /// </summary>
        public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            // On the first call, the parameter definitions come from ParameterInfo so that
            // InternalValidate has something to check against.
            if (_parameters == null)
                _parameters = ParameterInfo;

            // Derived values are filled in first so that internal validation and UpdateMessages
            // see them.
            if (updateValues)
                UpdateParameters(paramvalues, envMgr);

            // Internal validation runs before UpdateMessages, and UpdateMessages returns early
            // when the messages already hold an error.
            IGPMessages messages = _gpUtilities.InternalValidate(_parameters, paramvalues, updateValues, true, envMgr);
            UpdateMessages(paramvalues, envMgr, messages);

            return messages;
        }

        /// <summary>
        /// Parameters for the tool.
        /// </summary>
        public IArray ParameterInfo
        {
            get
            {
                try
                {
                    // Parameters must be added in index order: video 0, workspace 1, image folder
                    // 2, image type 3, start 4, end 5, interval 6, overviews 7, mosaic dataset 8.
                    IArray parameters = new ArrayClass();
                    IGPParameterEdit3 param = null;

                    //In - Video File
                    param = new GPParameterClass
                    {
                        DataType = new DEFileTypeClass(),
                        Value = new DEFileClass(),
                        Direction = esriGPParameterDirection.esriGPParameterDirectionInput,
                        ParameterType = esriGPParameterType.esriGPParameterTypeRequired,
                        DisplayName = "Input Video File",
                        Name = "input_video_file"
                    };
                    parameters.Add(param);

                    //In - Output Location
                    param = new GPParameterClass
                    {
                        DataType = new DEWorkspaceTypeClass(),
                        Value = new DEWorkspaceClass(),
                        Direction = esriGPParameterDirection.esriGPParameterDirectionInput,
                        ParameterType = esriGPParameterType.esriGPParameterTypeRequired,
                        DisplayName = "Output Location",
                        Name = "output_mosaic_dataset_workspace"
                    };
                    parameters.Add(param);

                    //In - Output Image Directory
                    param = new GPParameterClass
                    {
                        DataType = new DEFolderTypeClass(),
                        Value = new DEFolderClass(),
                        Direction = esriGPParameterDirection.esriGPParameterDirectionInput,
                        ParameterType = esriGPParameterType.esriGPParameterTypeRequired,
                        DisplayName = "Output Image Directory",
                        Name = "output_image_directory"
                    };
                    parameters.Add(param);

                    //In - Output Image Type
                    param = new GPParameterClass
                    {
                        DataType = new GPStringTypeClass(),
                        Value = new GPStringClass(),
                        Direction = esriGPParameterDirection.esriGPParameterDirectionInput,
                        ParameterType = esriGPParameterType.esriGPParameterTypeRequired,
                        DisplayName = "Output Image Type",
                        Name = "output_image_type",
                    };
                    // The coded value domain limits the image type to five codes, and the switch
                    // in Execute has a case for each of them.
                    IGPCodedValueDomain outputImageTypeDomain = new GPCodedValueDomainClass();
                    outputImageTypeDomain.AddStringCode("JPG", "JPG");
                    outputImageTypeDomain.AddStringCode("JP2", "JP2");
                    outputImageTypeDomain.AddStringCode("NITF", "NITF");
                    outputImageTypeDomain.AddStringCode("PNG", "PNG");
                    outputImageTypeDomain.AddStringCode("TIFF", "TIFF");
                    param.Domain = (IGPDomain)outputImageTypeDomain;
                    parameters.Add(param);

                    //In - Start Time
                    param = new GPParameterClass
                    {
                        DataType = new GPStringTypeClass(),
                        Value = new GPStringClass(),
                        Direction = esriGPParameterDirection.esriGPParameterDirectionInput,
                        DisplayName = "Start Time (d.hh:mm:ss)",
                        Name = "start_time",
                        ParameterType = esriGPParameterType.esriGPParameterTypeOptional
                    };
                    // Start and end times are free text. UpdateMessages checks them against the
                    // exact pattern d.hh:mm:ss, and Execute parses them with the general TimeSpan
                    // parser.
                    parameters.Add(param);

                    //In - End Time
                    param = new GPParameterClass
                    {
                        DataType = new GPStringTypeClass(),
                        Value = new GPStringClass(),
                        Direction = esriGPParameterDirection.esriGPParameterDirectionInput,
                        DisplayName = "End Time (d.hh:mm:ss)",
                        Name = "end_time",
                        ParameterType = esriGPParameterType.esriGPParameterTypeOptional
                    };
                    parameters.Add(param);

                    //In - Image Capture Interval
                    param = new GPParameterClass
                    {
                        DataType = new GPDoubleTypeClass(),
                        Value = new GPDoubleClass(),
                        Direction = esriGPParameterDirection.esriGPParameterDirectionInput,
                        DisplayName = "Image Capture Interval (seconds)",
                        Name = "image_capture_interval",
                        ParameterType = esriGPParameterType.esriGPParameterTypeOptional
                    };
                    // Optional; UpdateParameters replaces blank or non-numeric text with the
                    // default interval.
                    parameters.Add(param);

                    //In - Build Overviews
                    param = new GPParameterClass
                    {
                        DataType = new GPBooleanTypeClass(),
                        Value = new GPBooleanClass(),
                        Direction = esriGPParameterDirection.esriGPParameterDirectionInput,
                        DisplayName = "Build Overviews",
                        Name = "build_overviews",
                        ParameterType = esriGPParameterType.esriGPParameterTypeOptional
                    };
                    // Execute reads this flag to decide whether to build overviews after the
                    // boundary step.
                    parameters.Add(param);

                    //Out - Mosaic Dataset
                    param = new GPParameterClass
                    {
                        DataType = new GPMosaicLayerTypeClass(),
                        Value = new GPMosaicLayerClass(),
                        Direction = esriGPParameterDirection.esriGPParameterDirectionOutput,
                        DisplayName = "Mosaic Dataset",
                        Name = "mosaic_dataset",
                        ParameterType = esriGPParameterType.esriGPParameterTypeDerived
                    };
                    // Derived output whose path UpdateParameters sets to the workspace path
                    // followed by a name built from the video file name.
                    parameters.Add(param);

                    return parameters;
                }
                catch (Exception ex)
                {
                    // Errors can be reported only if an earlier Execute stored a message object; a
                    // failure returns null either way.
                    if (_messages != null)
                        _messages.AddError(1, "ParameterInfo(): " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Updates parameters based on user selected field value.
        /// </summary>
        /// <param name="paramvalues">The updated input and output and environment parameter values of the tool.</param>
        /// <param name="pEnvMgr">The geoprocessing environment manager.</param>
        public void UpdateParameters(IArray paramvalues, IGPEnvironmentManager pEnvMgr)
        {
            try
            {
                // Keeps the live values so that the later steps read what the user entered.
                _parameters = paramvalues;
                var inputVideoFilenameParameter = _gpUtilities.UnpackGPValue(paramvalues.Element[videoFileParameterIndex]);
                var outputWorkspaceParameter = _gpUtilities.UnpackGPValue(paramvalues.Element[outputWorkspaceParameterIndex]);
                var out_featureclassParameter = _gpUtilities.UnpackGPValue(paramvalues.Element[outputMosaicDatasetParameterIndex]);
                var outImageCaptureInterval = _gpUtilities.UnpackGPValue(paramvalues.Element[imageCaptureIntervalParameterIndex]);
                // The output name is derived only when a video path has been entered.
                if (!string.IsNullOrEmpty(inputVideoFilenameParameter.GetAsText()) && inputVideoFilenameParameter.GetAsText().Length > 0)
                {
                    var outputFilename = Path.GetFileNameWithoutExtension(inputVideoFilenameParameter.GetAsText());

                    if (outputFilename.Length > _maxFilenameLength)
                        outputFilename = outputFilename.Substring(0, _maxFilenameLength);

                    // Example: "C:\clips\Flight 01-a.b.mp4" gives "Flight 01-a.b", which is cut to
                    // 145 characters when longer and loses spaces, hyphens, slashes, dots and
                    // colons, giving "Flight01ab".
                    var validOutputFilename = outputFilename.Replace(" ", "").Replace("-", "").Replace("/", "").Replace(".", "").Replace(":", "");

                    // Example: workspace "C:\out.gdb" and the name above produce
                    // "C:\out.gdb\Flight01ab".
                    out_featureclassParameter.SetAsText($@"{outputWorkspaceParameter.GetAsText()}\{validOutputFilename}");
                }

                // Validate the image capture interval.
                var isValidDouble = double.TryParse(outImageCaptureInterval.GetAsText(), out double imageCaptureInterval);
                // Example: "0.05" parses but is below 0.1, so the text becomes "0.1"; "abc" or an
                // empty value becomes "2". Parsing and ToString both use the current culture.
                if (isValidDouble)
                {
                    if (imageCaptureInterval < _minImageCaptureInterval)
                        outImageCaptureInterval.SetAsText(_minImageCaptureInterval.ToString());
                }
                else
                    outImageCaptureInterval.SetAsText(_defaultImageCaptureInterval.ToString());

            }
            catch (Exception e)
            {
                _messages.AddError(1, "UpdateParameters() " + e.Message);
            }
        }

        /// <summary>
        /// Messages created dynamically beyond tool validation.
        /// </summary>
        public void UpdateMessages(IArray paramvalues, IGPEnvironmentManager pEnvMgr, IGPMessages Messages)
        {
            // If the parameterinfo already has errors, there is not a reason to add more.
            var msg = (IGPMessage)Messages;
            if (msg.IsError())
                return;

            // Stores the live values so the checks below read the current entries.
            _parameters = paramvalues;

            IGPValue gpVal;

            var validStartTime = false;
            var validEndTime = false;

            TimeSpan startTimeSpan = default(TimeSpan);
            TimeSpan endTimeSpan = default(TimeSpan);

            var inStartTimeValue = _gpUtilities.UnpackGPValue(_parameters.Element[startTimeSpanParameterIndex]);
            var inStartTime = inStartTimeValue.GetAsText();
            // The exact format requires the day part and its dot: "0.01:30:00" parses, but
            // "01:30:00" does not.
            string[] formats = { @"d\.hh\:mm\:ss" };
            if (!string.IsNullOrWhiteSpace(inStartTime))
            {
                if (
                    TimeSpan.TryParseExact(inStartTime, formats, CultureInfo.InvariantCulture,
                        TimeSpanStyles.None, out startTimeSpan))
                {
                    validStartTime = true;
                }
                else
                {
                    // The first argument of ReplaceError is the parameter position, so 4 and 5
                    // match the start and end index constants.
                    Messages.ReplaceError(4, 0, "Start Time is not in the correct format. (d.hh:mm:ss)");
                    validStartTime = false;
                }
            }

            var inEndTimeValue = _gpUtilities.UnpackGPValue(_parameters.Element[endTimeSpanParameterIndex]);
            var inEndTime = inEndTimeValue.GetAsText();
            if (!string.IsNullOrWhiteSpace(inEndTime))
            {
                if (
                    TimeSpan.TryParseExact(inEndTime, formats, CultureInfo.InvariantCulture,
                        TimeSpanStyles.None, out endTimeSpan))
                {
                    validEndTime = true;
                }
                else
                {
                    Messages.ReplaceError(5, 0, "End Time is not in the correct format. (d.hh:mm:ss)");
                    validEndTime = false;
                }
            }

            // Cross-reference the start and end times.
            if (validStartTime && validEndTime)
            {
                // Equal times are rejected as well, and the error is placed on both parameters.
                if (startTimeSpan >= endTimeSpan)
                {
                    Messages.ReplaceError(4, 0, "Start Time must be less than end time.");
                    Messages.ReplaceError(5, 0, "End Time must be greater than start time.");
                }
            }

            gpVal = _gpUtilities.UnpackGPValue(_parameters.Element[imageCaptureIntervalParameterIndex]);
            var imCaptureInterval = gpVal.GetAsText();
            try
            {
                // double.Parse throws on empty or non-numeric text; the catch turns that into an
                // error on the interval parameter.
                var imageCaptureInterval = double.Parse(imCaptureInterval);
                if (imageCaptureInterval < _minImageCaptureInterval)
                    Messages.ReplaceError(6, 0, "The minimum image capture interval is 0.1 seconds.");
            }
            catch (Exception)
            {
                Messages.ReplaceError(6, 0, "Image Capture Interval is not in the correct format.");
            }
        }

        /// <summary>
        /// Executes the geoprocess.
        /// </summary>
        /// <param name="paramvalues">An IArray interface that contains all the parameters defined by the parameter info method.</param>
        /// <param name="trackcancel">A trackcancel to monitor the cancel operation, which will cancel the tool.</param>
        /// <param name="envMgr">The envMgr used to supply geoprocessing environment settings.</param>
        /// <param name="message">An IGPMessages interface to communicate messages, warnings, and errors encountered during the execution.</param>
        public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            // Stored so the metadata event handler can report its errors to this run.
            if (message != null)
                _messages = message;

            var versionMessage = VideoGeprocessingGlobal.VersionMessage;
            message.AddMessage(versionMessage);

            try
            {
                // The controller is created once per tool instance and reused by later Execute
                // calls.
                if (_masterVideoController == null)
                {
                    _masterVideoController = new MasterVideoController();
                }

                // Get the input video file location.
                var inputVideoValue = _gpUtilities.UnpackGPValue(paramvalues.Element[videoFileParameterIndex]);
                var sourceVideoFile = inputVideoValue.GetAsText();

                string extension;
                // An unsupported extension stops the run with a message. A path with no extension
                // returns without any message.
                if (Path.HasExtension(sourceVideoFile))
                {
                    extension = Path.GetExtension(sourceVideoFile);
                    if (!GeneralFunctions.IsVideoTypeSupported(extension))
                    {
                        message.AddMessage($"{inputVideoValue.GetAsText()} is not a supported video file type.  Please check the video and try again.");
                        return;
                    }
                }
                else
                    return;

                // A null video item means the file could not be loaded into a player.
                _videoItem = _masterVideoController.CreateVideoItemVM(inputVideoValue.GetAsText());

                if (_videoItem == null)
                {
                    message.AddMessage($"{inputVideoValue.GetAsText()} did not load correctly.  Please check the video and try again.");
                    return;
                }

                IWorkspace outputWorkspace = null;
                // The workspace value is read from _parameters, which holds the values that the
                // last validation pass stored.
                var outputWorkspaceValue = _gpUtilities.UnpackGPValue(_parameters.Element[outputWorkspaceParameterIndex]);
                var outputWorkspaceContainer = outputWorkspaceValue as IDEWorkspace3;
                // Only a workspace data element can supply the factory ProgID and connection
                // properties used below.
                if (!(outputWorkspaceContainer is IDEWorkspace3))
                {
                    message.AddMessage("The output workspace is invalid. A file geodatabase is required. The operation has been cancelled.");
                    return;
                }
                // The factory is instantiated from the element's own ProgID so the type of
                // workspace can be tested before it is opened.
                var type1 = Type.GetTypeFromProgID(outputWorkspaceContainer.WorkspaceFactoryProgID);
                var factory = (IWorkspaceFactory)Activator.CreateInstance(type1);
                if (!factory.IsWorkspace(outputWorkspaceValue.GetAsText()))
                {
                    message.AddMessage("The output workspace is invalid. The operation has been cancelled.");
                    return;
                }
                // Folder workspaces are rejected because the mosaic dataset needs a geodatabase.
                if (factory.WorkspaceType == esriWorkspaceType.esriFileSystemWorkspace)
                {
                    message.AddMessage("Output file system workspaces are not supported. A file geodatabase is required. The operation has been cancelled.");
                    return;
                }
                // A local database is opened from its path, while a remote database is opened
                // below from the element's connection properties.
                if (factory.WorkspaceType == esriWorkspaceType.esriLocalDatabaseWorkspace)
                {
                    var files = new FileNamesClass();
                    files.Add(outputWorkspaceValue.GetAsText());
                    if (factory.ContainsWorkspace(outputWorkspaceValue.GetAsText(), files))
                    {
                        var type = Type.GetTypeFromProgID(outputWorkspaceContainer.WorkspaceFactoryProgID);
                        var workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(type);
                        outputWorkspace = workspaceFactory.OpenFromFile(outputWorkspaceValue.GetAsText(), 0);
                    }
                }
                else if (factory.WorkspaceType == esriWorkspaceType.esriRemoteDatabaseWorkspace)
                {
                    var files = new FileNamesClass();
                    files.Add(outputWorkspaceValue.GetAsText());
                    if (factory.ContainsWorkspace(outputWorkspaceValue.GetAsText(), files))
                    {
                        var type = Type.GetTypeFromProgID(outputWorkspaceContainer.WorkspaceFactoryProgID);
                        var workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(type);
                        outputWorkspace = workspaceFactory.Open(outputWorkspaceContainer.ConnectionProperties, 0);
                    }
                }

                // The workspace stays null when its type matches neither database branch or when
                // ContainsWorkspace returned false.
                if (outputWorkspace == null || !outputWorkspace.Exists())
                {
                    message.AddMessage("The output workspace is invalid or does not exist.  The operation has been cancelled.");
                    return;
                }

                var outputMosaicDatasetValue = _gpUtilities.UnpackGPValue(_parameters.Element[outputMosaicDatasetParameterIndex]);
                // Example: "C:\out.gdb\Flight01ab" gives the dataset name "Flight01ab".
                var mosaicDatasetName = Path.GetFileNameWithoutExtension(outputMosaicDatasetValue.GetAsText());

                // The open only tests whether the name is taken. In both branches a new dataset is
                // created in a WGS geographic coordinate system, and an existing one is never
                // reused.
                IMosaicDataset mosaichDataset = GeneralArcObjectsFunctions.OpenMosaicDataset(mosaicDatasetName, outputWorkspace);
                if (mosaichDataset == null)
                {
                    var spatialRef = GeneralArcObjectsFunctions.GetWGSGeographicCoordinateSystem();
                    mosaichDataset = GeneralArcObjectsFunctions.CreateMosaicDataset(mosaicDatasetName, spatialRef, outputWorkspace, message);
                }
                else
                {
                    // Mosaic dataset already exists.
                    // Create a unique mosaic dataset name.
                    mosaicDatasetName = GeneralArcObjectsFunctions.CreateUniqueMosaicDatasetName(mosaicDatasetName, outputWorkspace);
                    var spatialRef = GeneralArcObjectsFunctions.GetWGSGeographicCoordinateSystem();
                    mosaichDataset = GeneralArcObjectsFunctions.CreateMosaicDataset(mosaicDatasetName, spatialRef, outputWorkspace, message);
                }

                // Creation receives the message object, so any reason it reports appears alongside
                // this message.
                if (mosaichDataset == null)
                {
                    message.AddMessage("Could not create mosaic dataset. Check input parameters.");
                    return;
                }

                message.AddMessage($"Mosaic dataset created successfully: {mosaicDatasetName}");

                var outputImageDirectoryValue = _gpUtilities.UnpackGPValue(paramvalues.Element[outputImageDirectoryParameterIndex]);
                var outputImageDirectory = outputImageDirectoryValue.GetAsText();
                // Images go into a subfolder named after the mosaic dataset. A suffix is appended
                // to the current name until the folder is free: "Flight01ab" becomes
                // "Flight01ab_1" and then "Flight01ab_1_2".
                var subdir = new DirectoryInfo(outputImageDirectory);
                var directoryName = mosaicDatasetName;
                var counter = 1;
                while (Directory.Exists($@"{subdir.FullName}\{directoryName}"))
                {
                    directoryName = $@"{directoryName}_{counter}";
                    counter++;
                }
                // The final folder name passes through MakeValidPathName with "_" as the
                // replacement before it is created.
                subdir = subdir.CreateSubdirectory(directoryName.MakeValidPathName("_"));

                var outputImageTypeValue = _gpUtilities.UnpackGPValue(paramvalues.Element[outputImageTypeParameterIndex]);
                var outputImageType = outputImageTypeValue.GetAsText();
                // PNG is the fallback when the text matches none of the cases.
                var outputImageExtension = ImageExtension.png;
                // All five cases set the same raster type, so only the file extension varies.
                switch (outputImageType.ToUpper())
                {
                    case "JPG":
                        _rasterTypeName = _defaultRasterType;
                        outputImageExtension = ImageExtension.jpg;
                        break;
                    case "JP2":
                        _rasterTypeName = _defaultRasterType;
                        outputImageExtension = ImageExtension.jp2;
                        break;
                    case "NITF":
                        _rasterTypeName = _defaultRasterType;
                        outputImageExtension = ImageExtension.ntf;
                        break;
                    case "PNG":
                        _rasterTypeName = _defaultRasterType;
                        outputImageExtension = ImageExtension.png;
                        break;
                    case "TIFF":
                        _rasterTypeName = _defaultRasterType;
                        outputImageExtension = ImageExtension.tif;
                        break;
                }

                // JPG, NITF and PNG are snapped directly; JP2 and TIFF are snapped as PNG and
                // converted inside the capture loop.
                switch (outputImageExtension)
                {
                    case ImageExtension.jpg:
                    case ImageExtension.ntf:
                    case ImageExtension.png:
                        _videoItem.VideoMasterController.VideoImageryController.SelectedImageExtension = outputImageExtension;
                        break;
                    default:
                        // JP2, TIFF, ComProduct doesn't support Snap to JP2 or its native format TIFF.  We'll have to convert after the fact.
                        _videoItem.VideoMasterController.VideoImageryController.SelectedImageExtension = ImageExtension.png;
                        break;
                }

                var inImageCaptureInterval = _gpUtilities.UnpackGPValue(paramvalues.Element[imageCaptureIntervalParameterIndex]);
                // The same clamping as UpdateParameters is repeated here, so Execute still gets a
                // usable interval even when validation did not update the value.
                var isValidDouble = double.TryParse(inImageCaptureInterval.GetAsText(), out double imageCaptureInterval);

                if (isValidDouble)
                {
                    if (imageCaptureInterval < _minImageCaptureInterval)
                        imageCaptureInterval = _minImageCaptureInterval;
                }
                else
                    imageCaptureInterval = _defaultImageCaptureInterval;

                // The snap call writes its images into this folder.
                if (subdir != null)
                    _videoItem.VideoMasterController.VideoImageryController.ImageOutputDirectory = subdir;

                var inTimeStartTime = _gpUtilities.UnpackGPValue(paramvalues.Element[startTimeSpanParameterIndex]);
                // Times are parsed with the general TimeSpan parser, so both "01:30:00" and
                // "0.01:30:00" are accepted here.
                var inTimeEndTime = _gpUtilities.UnpackGPValue(paramvalues.Element[endTimeSpanParameterIndex]);
                
                // End Time - Get, parse and validate.
                if (TimeSpan.TryParse(inTimeEndTime.GetAsText(), out TimeSpan endTime))
                {
                    // End time is clamped to the range from zero to the video's end; text that
                    // does not parse uses the video's end.
                    if (endTime > _videoItem.VideoMasterController.VideoPlayerController.EndTime)
                        endTime = _videoItem.VideoMasterController.VideoPlayerController.EndTime;
                    else if (endTime < new TimeSpan(0, 0, 0, 0))
                        endTime = new TimeSpan(0, 0, 0, 0);
                }
                else
                    endTime = _videoItem.VideoMasterController.VideoPlayerController.EndTime;

                // Drops the fractional seconds, so 0.00:10:05.750 becomes 0.00:10:05.
                endTime = new TimeSpan(endTime.Days, endTime.Hours, endTime.Minutes, endTime.Seconds);

                // Start Time - Get, parse and validate.
                if (TimeSpan.TryParse(inTimeStartTime.GetAsText(), out TimeSpan startTime))
                {
                    // Start time is clamped the same way, and the player seeks there. Text that
                    // does not parse keeps the player's own start time and skips the seek.
                    if (startTime > _videoItem.VideoMasterController.VideoPlayerController.EndTime)
                        startTime = _videoItem.VideoMasterController.VideoPlayerController.EndTime;
                    else if (startTime < new TimeSpan(0, 0, 0, 0))
                        startTime = new TimeSpan(0, 0, 0, 0);

                    _videoItem.VideoMasterController.VideoPlayerController.SeekTo(startTime);
                }
                else
                    startTime = _videoItem.VideoMasterController.VideoPlayerController.StartTime;

                var inOverviews = _gpUtilities.UnpackGPValue(paramvalues.Element[buildOverviewsIntervalParameterIndex]);
                bool buildOverviews = false;
                // Any text other than a boolean leaves buildOverviews false.
                bool.TryParse(inOverviews.GetAsText(), out buildOverviews);

                message.AddMessage($"Extracting imagery from {_videoItem.VideoItemInfo.ShortName}...");
                // Cancelling is tied to a key press, not to a click.
                trackcancel.CancelOnKeyPress = true;
                trackcancel.CancelOnClick = false;
                // The progress object comes from the same trackcancel instance, and its message is
                // refreshed after each snap.
                var progress = (IStepProgressor)trackcancel;
                progress.Message = $"Extracting imagery from video: {startTime.ToString(@"dd\.hh\:mm\:ss")} of {endTime.ToString(@"dd\.hh\:mm\:ss")}";
                progress.Hide();

                var currentTime = startTime;
                // Subscribing before the first seek lets each seek refresh _metadataInfo. The
                // finally block removes the handler again.
                _videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged +=
                    MetadataProducer_VideoMetadataChanged;

                // A new list for each run, so records from a previous Execute are not written to
                // this catalog.
                _mosaicDatasetVideoAttributes = new List<MosaicDatasetVideoAttributes>(0);

                IVideoPlayerController videoPlayer = _videoItem.VideoMasterController.VideoPlayerController;
                DateTime? lastTimeStamp = null;
                int failToSnapCount = 0;
                // The loop ends when the user cancels, when the current time reaches the requested
                // or video end, or when _signaled is set.
                while (!_signaled)
                {
                    if (!trackcancel.Continue())
                    {
                        message.AddMessage("Cancelling...");
                        break;
                    }

                    // Example: start 0, interval 2 and end 10 seconds. The zero start is moved to
                    // 2, and frames at 2, 4, 6 and 8 are captured; at 10 the loop ends.
                    if (currentTime.Ticks >= endTime.Ticks || currentTime.Ticks >= _videoItem.VideoMasterController.VideoPlayerController.EndTime.Ticks)
                        break;

                    // We need to check if the first frame is available to capture.
                    if (currentTime.Ticks == 0)
                    {
                        // Move into the video zero then add the image capture interval initially.
                        currentTime = currentTime.Add(TimeSpan.FromSeconds(imageCaptureInterval));
                        // The second argument is true on both seek calls in the loop; the
                        // start-time seek before the loop omits it.
                        _videoItem.VideoMasterController.VideoPlayerController.SeekTo(currentTime, true);
                    }
                    else
                        _videoItem.VideoMasterController.VideoPlayerController.SeekTo(currentTime, true);

                    // lastTimeStamp is set only when an image is accepted, so the comparison is
                    // against the last kept image, not the last seek.
                    if (lastTimeStamp != null)
                    {
                        // Check if the timestamp is within range.  If it is, skip this image.  We don't want or need hundreds of images from video frames that don't show discernable differences in capture.
                        var metadataInfoTimestamp = _metadataInfo.Timestamp;
                        var lastTimestamp = lastTimeStamp;
                        if ((metadataInfoTimestamp == lastTimestamp))
                        {
                            // A repeated timestamp advances the time without snapping, so no file
                            // is written.
                            currentTime = currentTime.Add(TimeSpan.FromSeconds(imageCaptureInterval));
                            continue;
                        }
                    }

                    // Snap writes the current frame into ImageOutputDirectory in the selected
                    // extension and returns the path it used.
                    var snapPath = _videoItem.VideoMasterController.VideoImageryController.Snap();

                    // Fail case where the image doesn't exist.
                    // Add an x amount of seconds, then retry.
                    if (!File.Exists(snapPath))
                    {
                        // A missing file advances by one interval and is not counted in
                        // failToSnapCount.
                        currentTime = currentTime.Add(TimeSpan.FromSeconds(imageCaptureInterval));
                        continue;
                    }

                    progress.Message = $"Extracting imagery from video: {videoPlayer.ElapsedTime.ToString(@"dd\.hh\:mm\:ss")} of {endTime.ToString(@"dd\.hh\:mm\:ss")}";

                    // ComProduct doesn't support TIFF or JP2, its raster extension must be changed to TIFF.
                    var filename = snapPath;
                    // Conversion runs only for JP2 and TIFF. Example: "...\f.png" with TIFF
                    // selected is copied to "...\f.tif" as TIFF.
                    if (ImageExtension.png != outputImageExtension && ImageExtension.ntf != outputImageExtension && ImageExtension.jpg != outputImageExtension)
                    {
                        // JP2000 is only the initial value; the switch picks the type that matches
                        // the chosen extension.
                        var saveType = SaveAsType.JP2000;
                        switch (outputImageExtension)
                        {
                            case ImageExtension.jp2:
                                saveType = SaveAsType.JP2000;
                                break;
                            case ImageExtension.tif:
                                saveType = SaveAsType.TIFF;
                                break;
                        }
                        filename = $@"{Path.GetDirectoryName(snapPath)}\{Path.GetFileNameWithoutExtension(snapPath)}.{outputImageExtension}";

                        GeneralArcObjectsFunctions.CopyRaster(snapPath, filename, saveType, false, true);
                    }

                    // The image is projected with the corners from the latest metadata, so its
                    // footprint depends on the event having updated _metadataInfo for this seek.
                    GeneralArcObjectsFunctions.ProjectImage(new FileInfo(filename), _metadataInfo.FrameCorners);
                    // After projecting, we need to make sure we can safely capture the 4 corners of the image to get the footprints correct.
                    // Create a COM releaser to keep things tidy.
                    using (var comReleaser = new ComReleaser())
                    {
                        // If we have a frame with a bad rotation,
                        // check its corners, if it has a composite geographic transformation don't add it to the mosaic.
                        var type = Type.GetTypeFromProgID(_progIdRasterWorkspaceFactory);
                        // Reopens the projected file through a raster workspace so its geodata
                        // transform can be read.
                        IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(type);
                        IRasterWorkspace rasterWorkspace =
                            (IRasterWorkspace)workspaceFactory.OpenFromFile(Path.GetDirectoryName(filename), 0);
                        var rasterDataset = (IRasterDataset2)rasterWorkspace.OpenRasterDataset(Path.GetFileName(filename));
                        // A composite transform causes the image to be deleted when allowed,
                        // counted, and skipped, so it gets no attribute record.
                        var raster = (IRaster2)rasterDataset.CreateFullRaster();
                        
                        // Add composite XFrom checks.
                        if (raster.GeodataXform is ICompositeXform || raster.GeodataXform is ICompositeXform2)
                        {
                            // It has a composite xform, delete it, then continue looping through the video.
                            if(((IDataset)rasterDataset).CanDelete())
                                ((IDataset)rasterDataset).Delete();

                            Marshal.ReleaseComObject(rasterDataset);

                            failToSnapCount++;
                            currentTime = currentTime.Add(TimeSpan.FromSeconds(imageCaptureInterval));
                            continue;

                        }
                    }
                    
                    // The record keeps the file name with its extension; catalog rows are later
                    // matched by the name without the extension.
                    var mosaicDatasetVideoAttributes =
                        new MosaicDatasetVideoAttributes(Path.GetFileName(filename))
                        {
                            PrecisionTimeStamp = _metadataInfo.Timestamp,
                            ElapsedTime = currentTime,
                            FormattedSourceUri = _videoItem.VideoItemInfo.FormattedSourceUri
                        };
                    // Sensor position is copied only when the metadata has a camera point; Z is
                    // altitude, Y is latitude and X is longitude.
                    if (_metadataInfo.CameraPoint != null)
                    {
                        mosaicDatasetVideoAttributes.SensorAltitude = _metadataInfo.CameraPoint.Value.Z;
                        mosaicDatasetVideoAttributes.SensorLatitude = _metadataInfo.CameraPoint.Value.Y;
                        mosaicDatasetVideoAttributes.SensorLongitude = _metadataInfo.CameraPoint.Value.X;
                    }
                    _mosaicDatasetVideoAttributes.Add(mosaicDatasetVideoAttributes);

                    // Only accepted images move lastTimeStamp forward, which drives the duplicate
                    // check at the top of the loop.
                    lastTimeStamp = _metadataInfo.Timestamp;
                    currentTime = currentTime.Add(TimeSpan.FromSeconds(imageCaptureInterval));
                }

                progress.Message = "Add images to the mosaic dataset...";

                // Each later step checks for cancellation first, so a cancel skips all the steps
                // that remain.
                if (trackcancel.Continue())
                {
                    message.AddMessage("Adding images to the mosaic dataset...");
                    // Adds everything in the image folder, using the raster type name chosen by
                    // the output-type switch.
                    GeneralArcObjectsFunctions.AddDataToMosaicDataset(subdir.FullName, _rasterTypeName, mosaichDataset, message, trackcancel);
                }
                if (trackcancel.Continue())
                {
                    message.AddMessage("Building footprints...");
                    GeneralArcObjectsFunctions.BuildFootprintsOnMosaicDataset(mosaichDataset, trackcancel);
                }
                if (trackcancel.Continue())
                {
                    message.AddMessage("Building boundaries...");
                    GeneralArcObjectsFunctions.BuildBoundaryOnMosaicDataset(mosaichDataset, trackcancel);
                }
                if (trackcancel.Continue())
                {
                    // Overviews are built only when the flag parsed as true.
                    if (buildOverviews)
                    {
                        message.AddMessage("Building overviews. This may take some time...");
                        GeneralArcObjectsFunctions.BuildOverviewsOnMosaicDataset(mosaichDataset, trackcancel);
                    }
                }
                if (trackcancel.Continue())
                {
                    message.AddMessage("Adding metadata to raster catalog...");
                    // Each field is added only when FindField returns -1, so a rerun against the
                    // same catalog does not duplicate fields.
                    if (mosaichDataset.Catalog != null)
                    {
                        IField sensorLatitudeField = new FieldClass();
                        IFieldEdit sensorLatitudeFieldEdit = (IFieldEdit)sensorLatitudeField;
                        if (mosaichDataset.Catalog.Fields.FindField(_sensorLatitudeFieldName) == -1)
                        {
                            sensorLatitudeField = new FieldClass();
                            sensorLatitudeFieldEdit = (IFieldEdit)sensorLatitudeField;

                            sensorLatitudeFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                            sensorLatitudeFieldEdit.Name_2 = _sensorLatitudeFieldName;
                            mosaichDataset.Catalog.AddField(sensorLatitudeFieldEdit);
                        }

                        IField sensorLongitudeField = new FieldClass();
                        IFieldEdit sensorLongitudeFieldEdit = (IFieldEdit)sensorLongitudeField;
                        if (mosaichDataset.Catalog.Fields.FindField(_sensorLongitudeFieldName) == -1)
                        {
                            sensorLongitudeField = new FieldClass();
                            sensorLongitudeFieldEdit = (IFieldEdit)sensorLongitudeField;

                            sensorLongitudeFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                            sensorLongitudeFieldEdit.Name_2 = _sensorLongitudeFieldName;
                            mosaichDataset.Catalog.AddField(sensorLongitudeFieldEdit);
                        }

                        IField sensorAltitudeField = new FieldClass();
                        IFieldEdit sensorAltitudeFieldEdit = (IFieldEdit)sensorAltitudeField;
                        if (mosaichDataset.Catalog.Fields.FindField(_sensorAltitudeFieldName) == -1)
                        {
                            sensorAltitudeField = new FieldClass();
                            sensorAltitudeFieldEdit = (IFieldEdit)sensorAltitudeField;

                            sensorAltitudeFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                            sensorAltitudeFieldEdit.Name_2 = _sensorAltitudeFieldName;
                            mosaichDataset.Catalog.AddField(sensorAltitudeFieldEdit);
                        }

                        IField precisionTimeStampEsriField = new FieldClass();
                        IFieldEdit precisionTimeStampEsriFieldEdit = (IFieldEdit)precisionTimeStampEsriField;
                        if (mosaichDataset.Catalog.Fields.FindField(_precisionTimeStampEsriFieldName) == -1)
                        {
                            precisionTimeStampEsriField = new FieldClass();
                            precisionTimeStampEsriFieldEdit = (IFieldEdit)precisionTimeStampEsriField;

                            // A date field that later receives text in the form MM-dd-yyyy
                            // HH:mm:ss.
                            precisionTimeStampEsriFieldEdit.Type_2 = esriFieldType.esriFieldTypeDate;
                            precisionTimeStampEsriFieldEdit.Name_2 = _precisionTimeStampEsriFieldName;
                            mosaichDataset.Catalog.AddField(precisionTimeStampEsriFieldEdit);
                        }

                        IField precisionTimeStampField = new FieldClass();
                        IFieldEdit precisionTimeStampFieldEdit = (IFieldEdit)precisionTimeStampField;
                        if (mosaichDataset.Catalog.Fields.FindField(_precisionTimeStampFieldName) == -1)
                        {
                            precisionTimeStampField = new FieldClass();
                            precisionTimeStampFieldEdit = (IFieldEdit)precisionTimeStampField;

                            // A string field that later receives the longer text with
                            // milliseconds.
                            precisionTimeStampFieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                            precisionTimeStampFieldEdit.Name_2 = _precisionTimeStampFieldName;
                            mosaichDataset.Catalog.AddField(precisionTimeStampFieldEdit);
                        }

                        IField elapsedTimeStampField = new FieldClass();
                        IFieldEdit elapsedTimeStampFieldEdit = (IFieldEdit)elapsedTimeStampField;
                        if (mosaichDataset.Catalog.Fields.FindField(_elapsedTimeFieldName) == -1)
                        {
                            elapsedTimeStampField = new FieldClass();
                            elapsedTimeStampFieldEdit = (IFieldEdit)elapsedTimeStampField;

                            elapsedTimeStampFieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                            elapsedTimeStampFieldEdit.Name_2 = _elapsedTimeFieldName;
                            mosaichDataset.Catalog.AddField(elapsedTimeStampFieldEdit);
                        }

                        IField sourceMetadata = new FieldClass();
                        IFieldEdit sourceMetadataFieldEdit = (IFieldEdit)sourceMetadata;
                        if (mosaichDataset.Catalog.Fields.FindField(_sourceFieldName) == -1)
                        {
                            sourceMetadata = new FieldClass();
                            sourceMetadataFieldEdit = (IFieldEdit)sourceMetadata;

                            sourceMetadataFieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                            sourceMetadataFieldEdit.Name_2 = _sourceFieldName;
                            mosaichDataset.Catalog.AddField(sourceMetadataFieldEdit);
                        }
                    }

                    // Runs once for each collected record. Each pass walks every catalog row and
                    // updates any row that has a matching record.
                    foreach (var mosaicDatasetVideoAttribute in _mosaicDatasetVideoAttributes)
                    {
                        if (!trackcancel.Continue())
                        {
                            message.AddMessage("Cancelling...");
                            break;
                        }

                        var fcCatalog = mosaichDataset.Catalog;
                        // The catalog's schema lock is raised to exclusive for the update and
                        // lowered back to shared in the finally block.
                        var schLock = (ISchemaLock)fcCatalog;

                        try
                        {
                            // Take an exclusive schema lock while the catalog rows are updated.
                            schLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
                            // A null filter selects all rows; the false argument turns off
                            // recycling, so each fetched feature is a separate object.
                            var cursor = fcCatalog.Update(null, false);
                            IFeature fe;
                            while ((fe = cursor.NextFeature()) != null)
                            {
                                // The catalog Name field holds the image name without its
                                // extension; for example, the record "f.tif" matches the row "f".
                                var imageName = (string)fe.Value[fe.Fields.FindField("Name")];
                                var mosaicDatasetAttributes =
                                    _mosaicDatasetVideoAttributes.Find(
                                        x => Path.GetFileNameWithoutExtension(x.ImageName) == imageName);

                                if (mosaicDatasetAttributes != null)
                                {
                                    // The elapsed time is written with hundredths, so 2 seconds
                                    // becomes "00.00:00:02:00".
                                    fe.set_Value(fe.Fields.FindField(_elapsedTimeFieldName),
                                        mosaicDatasetAttributes.ElapsedTime.ToString(
                                            @"dd\.hh\:mm\:ss\:ff"));
                                    fe.set_Value(fe.Fields.FindField(_sensorLatitudeFieldName),
                                        mosaicDatasetAttributes.SensorLatitude);
                                    fe.set_Value(fe.Fields.FindField(_sensorLongitudeFieldName),
                                        mosaicDatasetAttributes.SensorLongitude);
                                    fe.set_Value(fe.Fields.FindField(_sensorAltitudeFieldName),
                                        mosaicDatasetAttributes.SensorAltitude);

                                    // Both timestamp fields stay untouched when the metadata
                                    // carried no timestamp.
                                    if (mosaicDatasetAttributes.PrecisionTimeStamp != null)
                                    {
                                        fe.set_Value(fe.Fields.FindField(_precisionTimeStampEsriFieldName),
                                            mosaicDatasetAttributes.PrecisionTimeStamp.Value.ToString("MM-dd-yyyy HH:mm:ss"));
                                        fe.set_Value(fe.Fields.FindField(_precisionTimeStampFieldName),
                                            mosaicDatasetAttributes.PrecisionTimeStamp.Value.ToString("MMM. dd, yyyy. H:mm:ss.fff"));
                                    }

                                    // The source field is written only when the formatted source
                                    // text is non-empty.
                                    if (mosaicDatasetAttributes.FormattedSourceUri != null && mosaicDatasetAttributes.FormattedSourceUri.Length > 0)
                                        fe.set_Value(fe.Fields.FindField(_sourceFieldName), mosaicDatasetAttributes.FormattedSourceUri);

                                    cursor.UpdateFeature(fe);
                                }
                            }
                            // The cursor is released inside the try block, before the lock is
                            // lowered.
                            Marshal.ReleaseComObject(cursor);
                            fcCatalog = null;
                            fe = null;
                        }
                        finally
                        {
                            // Remember to release the lock.
                            schLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                        }
                    }
                }

                // The count covers only images rejected for composite transforms; missing
                // snapshots and repeated timestamps are not counted.
                if (failToSnapCount > 0)
                    message.AddMessage($"Warning - unable to process {failToSnapCount.ToString()} images due to composite geographic transforms.");

                if (!trackcancel.Continue())
                {
                    message.AddMessage("Mosaic has been cancelled.");
                }
            }
            catch (Exception ex)
            {
                // Any exception in the run becomes a tool error, and the finally block below still
                // runs.
                message.AddError(1, $"Execute(): {ex.Message}");
            }
            finally
            {
                // Removing the handler keeps a later Execute from receiving events for this video.
                // The player is then stopped and destroyed, and the item is dropped from the
                // controller.
                if (_videoItem != null)
                {
                    _videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= MetadataProducer_VideoMetadataChanged;
                    _videoItem.VideoMasterController.VideoPlayerController.Stop();
                    _videoItem.VideoMasterController.VideoPlayerController.DestroyVideoPlayer();
                    _masterVideoController.VideoItems.Remove(_videoItem);
                }
            }
        }
        #endregion

        #region IGPFunction2 Members

        /// <summary>
        /// Renderer for the output.
        /// </summary>
        public object GetRenderer(IGPParameter pParam) { return null; }

        /// <summary>
        /// User help context ID.
        /// </summary>
        public int HelpContext { get { return 0; } }

        /// <summary>
        /// User help file.
        /// </summary>
        public string HelpFile { get { return ""; } }

        /// <summary>
        /// Metadata file.
        /// </summary>
        public string MetadataFile
        {
            get
            {
                // Resolves to the tool's metadata file in the folder of the executing assembly,
                // for example "<assembly folder>\MosaicVideo.xml".
                var path = Assembly.GetExecutingAssembly().Location;
                var directoryName = Path.GetDirectoryName(path);
                directoryName = Path.Combine(directoryName, _metadatafile);
                return directoryName;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Event handler to capture metadata detatils with the current frame for poisitioning.
        /// </summary>
        /// <param name="sender">Sending instance of the object.</param>
        /// <param name="e">VideoMetadataEventArgs</param>
        void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            try
            {
                // Only metadata carrying frame corners replaces _metadataInfo. A packet without
                // corners leaves the previous timestamp in place, so the capture loop treats that
                // frame as a repeat.
                if (e.MetadataInfo2.FrameCorners != null)
                {
                    // The corner copy is a fixed four-element array filled by position from the
                    // event's corners.
                    _frameCorners = new WKSPointZ[4];
                    for (int i = 0; i < e.MetadataInfo2.FrameCorners.Count(); i++)
                    {
                        _frameCorners[i] = e.MetadataInfo2.FrameCorners[i];
                    }

                    // The whole metadata object is kept, so timestamp, corners and camera point
                    // all come from the same event.
                    _metadataInfo = e.MetadataInfo2;
                }
            }
            catch (Exception ex)
            {
                // Errors go to the message object stored by Execute.
                _messages.AddError(1, "MetadataProducer_VideoMetadataChanged(): " + ex.Message);
            }
        }

        #endregion
    }
}
