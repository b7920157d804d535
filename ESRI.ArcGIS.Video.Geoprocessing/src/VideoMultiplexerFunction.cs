/*
 * Implements a geoprocessing tool that takes an input video, a metadata file and optional settings
 * and writes a new video file through a GvParMultiplexerController. ParameterInfo defines nine
 * parameters, and their order must match the index constants. Validate and UpdateMessages check
 * values while the dialog is edited, and Execute reads values by those same indexes. Execute
 * checks the files, optionally derives a time offset and slope from an observations file, picks an
 * output bit rate from the selected option, then calls Multiplex. The gpUtilities instance created
 * in the constructor is shared by these members to unpack parameter values.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.IntegrationGeoprocessing.Controller;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Functions;
using ESRI.ArcGIS.Video.GvParGeoprocessing.Controller;
using System.Reflection;
using ESRI.ArcGIS.Carto;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    public partial class VideoMultiplexerFunction : IGPFunction2
    {
        #region Constructor
        public VideoMultiplexerFunction()
        {
            // The utilities object lives as long as the function and is what Validate,
            // UpdateMessages and Execute use to unpack parameter values.
            gpUtilities = new GPUtilitiesClass();
        }
        #endregion

        #region Variables
        private string displayName = "Video Multiplexer";
        private string toolName = "VideoMultiplexer";
        /// <summary>
        /// Only the file name; MetadataFile joins it to the directory of the executing assembly.
        /// </summary>
        private string metadatafile = "VideoMultiplexer.xml";
        /// <summary>
        /// Starts null. Validate fills it from ParameterInfo on first use. UpdateMessages later
        /// overwrites it with the values array it received, and from then on Validate passes that
        /// array to InternalValidate as the parameter list.
        /// </summary>
        private IArray parameters;
        /// <summary>
        /// Set by Execute from the message object it is called with.
        /// </summary>
        private IGPMessages messages;
        private IGPUtilities gpUtilities;

        // Parameter indexes
        private const int videoPathParameterIndex = 0;
        /// <summary>
        /// Each index is the position at which ParameterInfo adds its parameter, with the input
        /// video at 0. Execute and UpdateMessages read values by these positions, so reordering
        /// ParameterInfo requires renumbering them.
        /// </summary>
        private const int metadataFilePathIndex = 1;
        private const int outputVideoPathParameterIndex = 2;
        private const int fieldMappingFilePathParameterIndex = 3;
        private const int calculateCoordinatesParameterIndex = 4;
        private const int averageElevationParameterIndex = 5;
        private const int timeObservationsFilePathParameterIndex = 6;
        private const int optimizeBitRateParameterIndex = 7;
        private const int customBitRateParameterIndex = 8;

        // parameter constants
        private const string _true = "true";
        private const string _false = "false";

        // dialog box constants
        private const string _useCustomBitRate = "Custom bit rate";
        /// <summary>
        /// These strings are both the code and the display name of the bit rate domain, and Execute
        /// compares the selected text against them, so editing one changes which branch a saved
        /// selection takes.
        /// </summary>
        private const string _useInputVideoBitRate = "Use input video bit rate";
        private const string _useVideoDimensions = "Use video dimensions";
        private const string _kushGaugeLow = "Low action level";
        private const string _kushGaugeMedium = "Medium action level";
        private const string _kushGaugeHigh = "High action level";

        // caches to avoid excessive dialog refreshes
        private string _currentBitRate = "-1";
        /// <summary>
        /// Start as the text -1, the same value the custom bit rate parameter is created with.
        /// </summary>
        private string _disabledCustomBitRate = "-1";
        private bool _isCustomBitRateDisabled;
        private double _minimumBitRate = 1.5;
        /// <summary>
        /// In megabits per second. Execute rounds it to one decimal and multiplies by 1000 * 1000,
        /// giving 3,500,000 bits per second when video properties can't be read or a custom rate is
        /// not above zero.
        /// </summary>
        private double _defaultBitRate = 3.5;
        /// <summary>
        /// Used when no action level option is selected; it equals the factor for the high action
        /// level.
        /// </summary>
        private float _defaultKushMotionFactor = 4.0F;

        // progress bar variables
        private System.Timers.Timer progressTimer = new System.Timers.Timer();
        /// <summary>
        /// progressTimer_Elapsed only ever sets this to true.
        /// </summary>
        private bool progressTimerElapsed = false;
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns width * height * frame rate * motion factor * 0.07; dividing and then
        /// multiplying by pixelsPerMegapixel cancels out. For 1280 x 720 at 30 frames per second
        /// with factor 2 this is 1280 * 720 * 30 * 2 * 0.07 = 3,870,720, which Execute treats as
        /// bits per second. Any input of 0 gives 0.
        /// </summary>
        private float CalculateKushGauge(float kushMotionFactor, float videoWidth, float videoHeight, float frameRate)
        {
            float pixelsPerMegapixel = 1000.0F;
            float c = 0.07F;
            float Vmax = (videoHeight * videoWidth * frameRate * kushMotionFactor * c) / pixelsPerMegapixel;

            float kushGauge = Vmax * pixelsPerMegapixel;
            return kushGauge;
        }

        /// <summary>
        /// Reads comma-separated lines whose first field is a time and whose second is a paired
        /// number, and returns an offset and slope through the ref parameters. Both outputs are
        /// zeroed first, so a missing, empty or unreadable file yields 0 and 0. Lines whose second
        /// field does not parse as a double are skipped, which lets header lines pass.
        /// </summary>
        private void CalculateTimeShiftValues(string timeObservationsFilename, ref double timeAdditive, ref double timeSlope)
        {
            string[] parseString = new string[4];
            string[] parseString2 = new string[4];
            string[] parseString3 = new string[2];
            char[] commaCharacter = new char[1];
            char[] colonCharacter = new char[1];
            char[] periodCharacter = new char[1];

            commaCharacter[0] = ',';
            colonCharacter[0] = ':';
            periodCharacter[0] = '.';

            // Holds at most ten observations; reading past that throws into the catch below, which
            // ends parsing with the observations already stored.
            double [] timeArray = new double [10];
            double [] time2Array = new double [10];

            int arrayCounter = 0;
            
            timeAdditive = 0.0;
            timeSlope = 0.0;

            try
            {
                // Any exception while reading jumps to the empty catch and keeps the observations
                // gathered so far. A line with no comma is one example, because parseString[1] is
                // then out of range.
                StreamReader inFile = new StreamReader(System.IO.File.OpenRead(timeObservationsFilename));
                string strLine;

                strLine = inFile.ReadLine();

                while (strLine != null)
                {
                    // extract string
                    int days = 0;
                    // Every line starts with all time parts at zero, so parts a format doesn't
                    // supply add nothing to the sum.
                    int minutes = 0;
                    int seconds = 0;
                    double millis = 0.0;
                    double time2 = 0.0;

                    parseString = strLine.Split(commaCharacter);

                    // Only a line whose second field parses is counted as an observation.
                    if (double.TryParse(parseString[1], out time2))
                    {
                        // Without a colon, the whole first field is read as seconds, so "95.5"
                        // gives 95.5.
                        if (parseString[0].Contains(":"))
                        {
                            parseString2 = parseString[0].Split(colonCharacter);
                            // handle different formats for timestamp
                            int count = parseString2.Count();

                            // The parts are weighted so the sum is in seconds. With two parts the
                            // first lands in seconds, weighted by 60, so "2:05.5" gives 125.5.
                            // With three parts the first lands in minutes, weighted by 3600, so
                            // "1:02:03" gives 3723.
                            switch (count)
                            {
                                case 1: // seconds
                                    double.TryParse(parseString2[0], out millis);
                                    break;
                                case 2: // minutes:seconds
                                    int.TryParse(parseString2[0], out seconds);
                                    double.TryParse(parseString2[1], out millis);
                                    break;
                                case 3: // hours:minutes:seconds or days.hours:minutes:seconds
                                    if (parseString2[0].Contains("."))
                                    {
                                        // A "d.h" prefix is split at the period: "1.2:03:04" gives
                                        // 1 * 86400 + 2 * 3600 + 3 * 60 + 4 = 93784.
                                        parseString3 = parseString2[0].Split(periodCharacter);
                                        int.TryParse(parseString3[0], out days);
                                        int.TryParse(parseString3[1], out minutes);
                                    }
                                    else
                                    {
                                        int.TryParse(parseString2[0], out minutes);
                                    }
                                    int.TryParse(parseString2[1], out seconds);
                                    double.TryParse(parseString2[2], out millis);
                                    break;
                            }
                        }
                        else
                        {
                            double.TryParse(parseString[0], out millis);
                        }
                        // populate array
                        timeArray[arrayCounter] = millis + (seconds * 60) + (minutes * 60 * 60) + (days * 60 * 60 * 24);
                        // The time in seconds and its paired value share a slot, and arrayCounter
                        // ends as the number of valid observations.
                        time2Array[arrayCounter] = time2;
                        arrayCounter++;
                    }
                    // get next record:
                    strLine = inFile.ReadLine();
                }
                inFile.Close();
            }
            catch
            {
            }

            // calculate, given two time shift observations
            if (arrayCounter == 1)
            {
                // One observation gives a constant shift: the offset is the negated paired value
                // and the slope is zero.
                timeAdditive = -time2Array[0];
                timeSlope = 0.0;
            }
            else if (arrayCounter > 1)
            {
                // With two or more observations, only the first and last are used. For a first
                // line "10,2.0" and a last line "110,1.0", the slope is (2 - 1) / (110 - 10) =
                // 0.01 and the offset is -2 - 0.01 * 10 = -2.1.
                double pt1 = timeArray[0];
                double pt2 = timeArray[arrayCounter - 1];

                double time2At1 = time2Array[0];
                double time2At2 = time2Array[arrayCounter - 1];

                // calculate time shift slope
                timeSlope = (time2At1 - time2At2) / (pt2 - pt1);

                // calculate additive constant
                timeAdditive = -time2At1 - timeSlope * pt1;
            }
        }
        #endregion

        #region IGPFunction Members

        /// <summary>
        /// FullName passes this value to VideoFunctionFactory.GetFunctionName.
        /// </summary>
        public string Name
        {
            get
            {
                return toolName;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        /// <summary>
        /// Builds a fresh array and fresh parameter objects on every read. The order of the Add
        /// calls defines the indexes held in the constants above.
        /// </summary>
        public IArray ParameterInfo
        {
            get
            {
                IArray parameterArray = new ArrayClass();
                IGPParameterEdit3 parameter = null;

                // Input Video File
                parameter = new GPParameterClass();
                parameter.DataType = new DEFileTypeClass();
                parameter.Value = new DEFileClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                parameter.DisplayName = "Input Video File";
                parameter.Name = "input_video_file";
                parameterArray.Add(parameter);

                // Input Metadata File
                parameter = null;
                parameter = new GPParameterClass();
                parameter.DataType = new DEFileTypeClass();
                parameter.Value = new DEFileClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                parameter.DisplayName = "Input Metadata File";
                parameter.Name = "input_metadata_file";
                parameterArray.Add(parameter);

                // Output video file
                parameter = null;
                parameter = new GPParameterClass();
                parameter.DataType = new DEFileTypeClass();
                parameter.Value = new DEFileClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                parameter.DisplayName = "Output Video File";
                parameter.Name = "output_video_file";
                parameterArray.Add(parameter);

                // Field Mapping File
                parameter = null;
                parameter = new GPParameterClass();
                parameter.DataType = new DEFileTypeClass();
                parameter.Value = new DEFileClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                parameter.DisplayName = "Metadata Field Mapping File";
                parameter.Name = "metadata_field_mapping_file";
                parameterArray.Add(parameter);

                // Calculate footprint coordinate positions
                parameter = null;
                parameter = new GPParameterClass();
                parameter.DataType = new GPBooleanTypeClass();
                parameter.Value = new GPBooleanClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                // Optional check box grouped under one category with the elevation; UpdateMessages
                // requires an elevation when this is checked.
                parameter.DisplayName = "Calculate corner coordinates using sensor information";
                parameter.Name = "calculate_coordinates";
                parameter.Category = "Calculate Corner Coordinates";
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                parameterArray.Add(parameter);

                // Average frame elevation of the sensor scene
                parameter = null;
                parameter = new GPParameterClass();
                parameter.DataType = new GPDoubleTypeClass();
                parameter.Value = new GPDoubleClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.DisplayName = "Average elevation";
                parameter.Name = "average_elevation";
                parameter.Category = "Calculate Corner Coordinates";
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                parameterArray.Add(parameter);

                // shift times in observations file?
                parameter = null;
                parameter = new GPParameterClass();
                // Optional. Execute calls CalculateTimeShiftValues only when this path names an
                // existing file; otherwise the offset and slope stay 0.
                parameter.DataType = new DEFileTypeClass();
                parameter.Value = new DEFileClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                parameter.DisplayName = "Time Shift Observations File";
                parameter.Name = "time_shift_observations_file";
                parameterArray.Add(parameter);

                // optimize bit rate
                parameter = null;
                // Six string codes, each used as its own name; the parameter's default selection
                // is the input video bit rate.
                IGPCodedValueDomain optimizeBitRateDomain = (IGPCodedValueDomain)new GPCodedValueDomainClass();
                optimizeBitRateDomain.AddStringCode(_useCustomBitRate, _useCustomBitRate);
                optimizeBitRateDomain.AddStringCode(_useInputVideoBitRate, _useInputVideoBitRate);
                optimizeBitRateDomain.AddStringCode(_useVideoDimensions, _useVideoDimensions);
                optimizeBitRateDomain.AddStringCode(_kushGaugeLow, _kushGaugeLow);
                optimizeBitRateDomain.AddStringCode(_kushGaugeMedium, _kushGaugeMedium);
                optimizeBitRateDomain.AddStringCode(_kushGaugeHigh, _kushGaugeHigh);
                parameter = new GPParameterClass();
                parameter.DataType = new GPStringTypeClass();
                parameter.Value = new GPStringClass() { Value = _useInputVideoBitRate };
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.DisplayName = "Bit rate options";
                parameter.Name = "bit_rate";
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                parameter.Domain = (IGPDomain)optimizeBitRateDomain;
                parameter.Category = "Set Bit Rate";
                parameterArray.Add(parameter);

                // optimize bit rate
                parameter = null;
                parameter = new GPParameterClass();
                parameter.DataType = new GPDoubleTypeClass();
                // -1 means no custom rate. Execute treats any value not above zero as invalid and
                // falls back to the default rate.
                parameter.Value = new GPDoubleClass() { Value = -1 };
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.DisplayName = "Use a custom bit rate (megabits per second)";
                parameter.Name = "custom_bit_rate";
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                parameter.Category = "Set Bit Rate";
                parameterArray.Add(parameter);

                return parameterArray;
            }
        }

        /// <summary>
        /// Fills the cached parameter definitions on first call and lets UpdateParameters adjust
        /// values when the framework asks for updates. It then runs the framework's standard
        /// validation and adds this tool's own checks. Any exception makes it return null instead
        /// of a message set.
        /// </summary>
        public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            try
            {
                if (parameters == null)
                {
                    parameters = this.ParameterInfo;
                }
                if (updateValues)
                {
                    UpdateParameters(paramvalues, envMgr);
                }
                // UpdateMessages has to run after InternalValidate, because it reads the resulting
                // messages and returns early if they already hold an error.
                IGPMessages validateMsgs = gpUtilities.InternalValidate(parameters, paramvalues, updateValues, true, envMgr);
                UpdateMessages(paramvalues, envMgr, validateMsgs);
                return validateMsgs;
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Adds tool-specific errors to the messages produced by standard validation. The first
        /// argument of ReplaceError is the parameter index, so 2 targets the output video and 5 the
        /// average elevation. Exceptions are swallowed, leaving the messages as they were.
        /// </summary>
        public void UpdateMessages(IArray paramvalues, IGPEnvironmentManager pEnvMgr, IGPMessages Messages)
        {
            try
            {
                // When the message set already reports an error, the custom checks below are
                // skipped.
                IGPMessage Message = (IGPMessage)Messages;
                if (Message.IsError())
                    return;

                parameters = paramvalues;

                // Check that file extension for output video is valid
                IGPValue outputVideoValue = gpUtilities.UnpackGPValue(paramvalues.get_Element(outputVideoPathParameterIndex));
                if (!outputVideoValue.IsEmpty())
                {
                    string outputFileExtension = Path.GetExtension(outputVideoValue.GetAsText());
                    // An output path such as "out", with no extension, gives an empty extension
                    // and is flagged, as is any extension GeneralFunctions.IsVideoTypeSupported
                    // rejects.
                    if (string.IsNullOrEmpty(outputFileExtension) || !GeneralFunctions.IsVideoTypeSupported(outputFileExtension))
                    {
                        Messages.ReplaceError(2, -9999, "Invalid file extension.");
                    }
                }

                // Check that if calculate coordinates is true, there is an average elevation value
                IGPValue calculateCoordinatesValue = gpUtilities.UnpackGPValue(paramvalues.get_Element(calculateCoordinatesParameterIndex));
                // Compared with the exact text "true", so only a checked box triggers the
                // elevation check.
                if (!calculateCoordinatesValue.IsEmpty() && calculateCoordinatesValue.GetAsText() == _true)
                {
                    IGPValue averageElevationValue = gpUtilities.UnpackGPValue(paramvalues.get_Element(averageElevationParameterIndex));
                    if (averageElevationValue.IsEmpty() || averageElevationValue.GetAsText() == "")
                    {
                        Messages.ReplaceError(5, -9999, "Enter the average elevation if calculating corner coordinates.");
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Checks the inputs in order and stops at the first failure, usually after adding a
        /// message. It then works out the output bit rate, sets up progress reporting and calls
        /// Multiplex. The video item opened to read frame size and duration is stopped, destroyed
        /// and removed in the finally block, even when a later check returns early.
        /// </summary>
        public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            IVideoItem videoItem = null;
            MasterVideoController MVC = null;
            bool calculateCorners = false;
            double timeAdditive = 0.0;
            double timeSlope = 0.0;
            double averageElevation = 0.0;
            string outputFilename = string.Empty;
            string inputMetaDataFilename = string.Empty;
            string inputVideoFilename = string.Empty;
            string fieldMappingFilename = string.Empty;
            string timeObservationsFilename = string.Empty;

            if (message != null)
            {
                messages = message;
            }

            message.AddMessage(VideoGeprocessingGlobal.VersionMessage);

            try
            {
                // Make sure entries are logically correct
                IGPValue calculateCoordinatesValue = gpUtilities.UnpackGPValue(paramvalues.get_Element(calculateCoordinatesParameterIndex));
                // Text that isn't a boolean leaves calculateCorners false, so the elevation
                // requirement applies only to a parsed true, and the elevation text must then
                // parse as a double.
                bool calculateCorners_Success = bool.TryParse(calculateCoordinatesValue.GetAsText(), out calculateCorners);
                IGPValue averageElevationValue = gpUtilities.UnpackGPValue(paramvalues.get_Element(averageElevationParameterIndex));
                bool averageElevation_Success = double.TryParse(averageElevationValue.GetAsText(), out averageElevation);
                if (calculateCorners_Success && calculateCorners && !averageElevation_Success)
                {
                    message.AddMessage("Average elevation must be specified if Calculate Coordinates is selected!");
                    return;
                }

                // Validate the input video file
                IGPValue pInputVideoFileV = gpUtilities.UnpackGPValue(paramvalues.get_Element(videoPathParameterIndex));
                string strInputVideoPath = pInputVideoFileV.GetAsText();
                // A path without an extension ends the run here with no message; a path with an
                // unsupported extension adds a message first.
                if (Path.HasExtension(strInputVideoPath))
                {
                    string inputFileExtension = Path.GetExtension(strInputVideoPath);
                    if (!GeneralFunctions.IsVideoTypeSupported(inputFileExtension))
                    {
                        message.AddMessage(pInputVideoFileV.GetAsText() + " is not a supported video file type.  Please check the video and try again.");
                        return;
                    }
                }
                else
                {
                    return;
                }
                // Save file name for later
                inputVideoFilename = pInputVideoFileV.GetAsText();

                // Create video item to snag a few properties
                MVC = new MasterVideoController();
                // The video item is opened so its player's width, height and end time can be read
                // later; the finally block releases it.
                videoItem = MVC.CreateVideoItemVM(pInputVideoFileV.GetAsText());
                if (videoItem == null)
                {
                    message.AddMessage(pInputVideoFileV.GetAsText() + " was not be loaded correctly.  Please check the video and try again.");
                    return;
                }

                // Validate the input metadata file
                IGPValue pInMetadataPathV = gpUtilities.UnpackGPValue(paramvalues.get_Element(metadataFilePathIndex));
                string strInputMetadataPath = pInMetadataPathV.GetAsText();
                inputMetaDataFilename = pInMetadataPathV.GetAsText();
                // Only the existence of the metadata file is checked here; the path itself is
                // passed on to the multiplexer.
                if (File.Exists(strInputMetadataPath))
                {
                    FileInfo inputMetadataFile = new FileInfo(strInputMetadataPath);
                }
                else
                {
                    message.AddMessage(pInMetadataPathV.GetAsText() + " does could not be found. Please check the file and try again.");
                    return;
                }

                // Validate the input output file
                IGPValue pOutputVideoFileV = gpUtilities.UnpackGPValue(paramvalues.get_Element(outputVideoPathParameterIndex));
                string strOutputVideoPath = pOutputVideoFileV.GetAsText();
                if (Path.HasExtension(strOutputVideoPath))
                {
                    string outputFileExtension = Path.GetExtension(strOutputVideoPath);
                    if (!GeneralFunctions.IsVideoTypeSupported(outputFileExtension))
                    {
                        message.AddMessage(pOutputVideoFileV.GetAsText() + " is not a supported video file type.  Please check the video and try again.");
                        return;
                    }
                }
                else
                {
                    return;
                }
                if (!pOutputVideoFileV.IsEmpty())
                {
                    outputFilename = pOutputVideoFileV.GetAsText();
                }
                // Only the parent directory has to exist, and the output file must not: an
                // existing file stops the run rather than being overwritten.
                FileInfo outputDirectory = new FileInfo(outputFilename);
                if (!outputDirectory.Directory.Exists)
                {
                    message.AddMessage(string.Format("{0} no longer exists.", outputDirectory.Directory.FullName));
                    return;
                }
                if (File.Exists(outputFilename))
                {
                    message.AddMessage(string.Format("{0} already exists.  Please enter a unique file name.", outputFilename));
                    return;
                }

                // Validate the input field mapping file if it exists
                IGPValue pInputFieldMappingFileV = gpUtilities.UnpackGPValue(paramvalues.get_Element(fieldMappingFilePathParameterIndex));
                string strFieldMappingPath = pInputFieldMappingFileV.GetAsText();
                fieldMappingFilename = pInputFieldMappingFileV.GetAsText();
                // The field mapping path is passed to the multiplexer whether or not the file
                // exists; as an optional parameter it may be empty.
                if (File.Exists(fieldMappingFilename))
                {
                    FileInfo fieldMappingFile = new FileInfo(strFieldMappingPath);
                }

                // Check that if time shift observation is true, there is a time shift observation file
                IGPValue timeObservationsValue = gpUtilities.UnpackGPValue(paramvalues.get_Element(timeObservationsFilePathParameterIndex));
                timeObservationsFilename = timeObservationsValue.GetAsText();
                // Without an existing observations file, the time offset and slope stay at 0.
                if (File.Exists(timeObservationsFilename))
                {
                    CalculateTimeShiftValues(timeObservationsFilename, ref timeAdditive, ref timeSlope);
                }

                // extract the optimal bit rate selection
                IGPValue customBitRate = gpUtilities.UnpackGPValue(paramvalues.get_Element(customBitRateParameterIndex));
                IGPValue optimizeBitRate = gpUtilities.UnpackGPValue(paramvalues.get_Element(optimizeBitRateParameterIndex));

                // The custom rate is read as text in megabits per second, and the option as its
                // domain string.
                string optimalBitRate = customBitRate.GetAsText();
                string optimalBitRateType = optimizeBitRate.GetAsText();

                // compute new bit rate for the video
                float outputBitRate = -1;
                // -1 serves as a marker: outputBitRate still being -1 after the property read is
                // what sends control into the option branches below.
                float inputBitRate = -1;
                float frameRate = -1;
                float frameHeight = -1;
                float frameWidth = -1;
                string message2 = string.Empty;

                Dictionary<string, float> videoProperties = new Dictionary<string, float>();
                
                // On success, the width, height, frame rate and input bit rate come from the
                // dictionary, and a missing key leaves its value at 0 because TryGetValue writes
                // the type's default. On failure, the rate is set to the 3,500,000 default, which
                // skips the option branches.
                if (GvParMultiplexerController.GetExtendedVideoProperties(inputVideoFilename, ref videoProperties, ref message2))
                {
                    videoProperties.TryGetValue ("BitRate", out inputBitRate);
                    videoProperties.TryGetValue("Width", out frameWidth);
                    videoProperties.TryGetValue("Height", out frameHeight);
                    videoProperties.TryGetValue("FrameRate", out frameRate);
                }
                else
                {
                    message.AddMessage("Error in GetExtendedVideoProperties() " + outputFilename + ".  " + message2);
                    outputBitRate = (float) System.Math.Round(_defaultBitRate, 1) * 1000 * 1000;
                }

                // identify output bit rate
                if (outputBitRate == -1)
                {
                    // The input video bit rate option copies the measured rate unchanged.
                    if (optimalBitRateType == _useInputVideoBitRate)
                    {
                        outputBitRate = inputBitRate;
                    }
                    else if (optimalBitRateType == _useCustomBitRate)
                    {
                        // The custom value is in megabits per second, so 2.5 becomes 2,500,000. A
                        // value above the input rate is lowered to it, so 8 on a 5,000,000 input
                        // gives 5,000,000.
                        double result = -1;
                        if (double.TryParse(optimalBitRate, out result) && result > 0)
                        {
                            outputBitRate = (float)result * 1000 * 1000;
                            if (outputBitRate > inputBitRate)
                            {
                                outputBitRate = inputBitRate;
                            }
                        }
                        else
                        {
                            // Text that does not parse, or a value not above zero, falls back to the 3.5 mbps default.
                            outputBitRate = (float)System.Math.Round(_defaultBitRate, 1) * 1000 * 1000;
                        }
                    }
                    else if (optimalBitRateType == _kushGaugeLow || optimalBitRateType == _kushGaugeMedium || optimalBitRateType == _kushGaugeHigh)
                    {
                        // Action levels map to motion factors 1, 2 and 4, so medium doubles the
                        // low rate and high quadruples it in CalculateKushGauge.
                        float kushMotionFactor = -1;
                        switch (optimizeBitRate.GetAsText())
                        {
                            case _kushGaugeLow:
                                {
                                    kushMotionFactor = 1;
                                    break;
                                }
                            case _kushGaugeMedium:
                                {
                                    kushMotionFactor = 2;
                                    break;
                                }
                            case _kushGaugeHigh:
                                {
                                    kushMotionFactor = 4;
                                    break;
                                }
                            default:
                                {
                                    kushMotionFactor = _defaultKushMotionFactor; // none supplied
                                    break;
                                }
                        }
                        outputBitRate = CalculateKushGauge(kushMotionFactor, frameWidth, frameHeight, frameRate);
                    }
                    else if (optimalBitRateType == _useVideoDimensions)
                    {
                        // Picks a fixed rate from the pixel count, using the first bound the count
                        // does not exceed. For 1280 x 720 the count is 921,600: that is past 768 *
                        // 768 = 589,824 but equal to 960 * 960, so the rate is 4,000,000. For 1920
                        // x 1080 the count is 2,073,600, equal to 1440 * 1440, which gives
                        // 12,000,000.
                        float frameSize = frameWidth * frameHeight;
                        if (frameSize <= (360 * 360))
                        {
                            outputBitRate = 700000;
                        }
                        else if (frameSize <= (480 * 480))
                        {
                            outputBitRate = 1000000;
                        }
                        else if (frameSize <= (720 * 560))
                        {
                            outputBitRate = 1600000;
                        }
                        else if (frameSize <= (768 * 768))
                        {
                            outputBitRate = 3500000;
                        }
                        else if (frameSize <= (960 * 960))
                        {
                            outputBitRate = 4000000;
                        }
                        else if (frameSize <= (1280 * 960))
                        {
                            outputBitRate = 6500000;
                        }
                        else if (frameSize <= (1440 * 1440))
                        {
                            outputBitRate = 12000000;
                        }
                        else if (frameSize <= (1920 * 1920))
                        {
                            outputBitRate = 16000000;
                        }
                        else if (frameSize <= (2880 * 2880))
                        {
                            outputBitRate = 45000000;
                        }
                        else if (frameSize <= (3072 * 2880))
                        {
                            outputBitRate = 60000000;
                        }
                        else if (frameSize > (3072 * 2880))
                        {
                            // Any count above 3072 * 2880 = 8,847,360 pixels gets 120,000,000.
                            outputBitRate = 120000000;
                        }
                    }
                    else
                    {
                        // default
                        outputBitRate = CalculateKushGauge(_defaultKushMotionFactor, frameWidth, frameHeight, frameRate);
                    }
                } // end identify output bitrate

                // Reported in megabits per second, rounded to one decimal; 3,870,720 shows as 3.9.
                message.AddMessage("Output video bit rate: " + (System.Math.Round((outputBitRate / 1000 / 1000), 1)).ToString () + " mbps");

                // Only a key press cancels the run; clicking does not.
                trackcancel.CancelOnKeyPress = true;
                trackcancel.CancelOnClick = false;
                // The progressor range is the video's end time in seconds, stepped by one.
                // Convert.ToInt32 rounds a fractional duration to the nearest integer.
                IStepProgressor pStepProgressor = (IStepProgressor)trackcancel;
                pStepProgressor.MinRange = 0;
                pStepProgressor.MaxRange = Convert.ToInt32(videoItem.VideoMasterController.VideoPlayerController.EndTime.TotalSeconds);
                pStepProgressor.Position = 0;
                pStepProgressor.StepValue = 1;

                // A new timer replaces the one created with the field. AutoReset makes it fire
                // every 60 seconds until it is stopped after the finally block.
                progressTimer = new System.Timers.Timer();
                progressTimer.Elapsed += new ElapsedEventHandler(progressTimer_Elapsed);
                progressTimer.AutoReset = true;
                progressTimer.Interval = 60 * 1000;
                progressTimer.Start();

                // extract video attribute
                int outputWidth = videoItem.VideoMasterController.VideoPlayerController.Width;
                // The output frame size comes from the opened player, not from the Width and
                // Height entries read from the video properties.
                int outputHeight = videoItem.VideoMasterController.VideoPlayerController.Height;

                // Process video
                GvParMultiplexerController multiplexerController = new GvParMultiplexerController(inputVideoFilename, 
                    inputMetaDataFilename, fieldMappingFilename, calculateCorners, averageElevation, 
                    outputWidth, outputHeight, timeAdditive, timeSlope, outputBitRate, 
                    trackcancel, message);
                string TEMP_gpvsuite_error = string.Empty;
                // Multiplex reports failure through its return value and an error string filled by
                // reference; both outcomes are logged as plain messages, not errors.
                if (multiplexerController.Multiplex(outputFilename, ref TEMP_gpvsuite_error))
                {
                    message.AddMessage(outputFilename + " created.");
                }
                else
                {
                    message.AddMessage("Error in Multiplex creating " + outputFilename + ".  " + TEMP_gpvsuite_error);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is reported as an error, and the finally
                // block still releases the video.
                message.AddError(1, "Execute(): " + ex.Message);

            }
            finally
            {
                // "Release" the video after we are finished with it.
                if (videoItem != null)
                {
                    // The player is stopped before it is destroyed; both steps run only if the
                    // video item was created.
                    videoItem.VideoMasterController.VideoPlayerController.Stop();
                    videoItem.VideoMasterController.VideoPlayerController.DestroyVideoPlayer();
                }

                if (MVC != null)
                {
                    // Removes the item from the controller's collection so the controller no
                    // longer holds it after the run.
                    MVC.VideoItems.Remove(videoItem);
                }
            }

            // Every early return inside the try comes before the timer is started, so reaching
            // this point covers each run where the timer was started, including runs that ended in
            // the catch.
            if (progressTimer != null)
            {
                progressTimer.Stop();
                progressTimer.Close();
                progressTimer.Dispose();
            }
        }

        /// <summary>
        /// Asks VideoFunctionFactory for the function name registered under toolName.
        /// </summary>
        public ESRI.ArcGIS.esriSystem.IName FullName
        {
            get
            {
                IGPFunctionFactory functionFactory = new VideoFunctionFactory();
                return (IName)functionFactory.GetFunctionName(toolName);
            }
        }

        public object GetRenderer(IGPParameter pParam)
        {
            return null;
        }

        public int HelpContext
        {
            get
            {
                return 0;
            }
        }

        public string HelpFile
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Returns false when a license date limit has passed, when no product is initialized, when
        /// no product level is found, or when the digital video extension is unavailable. Any other
        /// exception also gives false.
        /// </summary>
        public bool IsLicensed()
        {
            try
            {
                if (VideoGeprocessingGlobal.IsLicenseDateRestricted)
                {
                    DateTime currentTime = DateTime.Now;
                    DateTime licenseTime = VideoGeprocessingGlobal.LicenseExpirationDate;
                    if (currentTime > licenseTime)
                    {
                        return false;
                    }
                }

                IAoInitialize ao = new AoInitializeClass();
                esriLicenseProductCode l_ArcGISProduct = default(esriLicenseProductCode);
                try
                {
                    // InitializedProduct throws a COMException when nothing has been initialized,
                    // which counts as unlicensed.
                    l_ArcGISProduct = ao.InitializedProduct();
                }
                catch (COMException)
                {
                    // no product initialized
                    return false;
                }

                // Get the current product
                esriLicenseProductCode productCode = default(esriLicenseProductCode);
                // An already initialized product wins; otherwise the first available level is
                // taken, in the order Basic, Standard, Advanced.
                if (l_ArcGISProduct != default(esriLicenseProductCode))
                {
                    productCode = l_ArcGISProduct;
                }
                else if (ao.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeBasic) == esriLicenseStatus.esriLicenseAvailable)
                {
                    productCode = esriLicenseProductCode.esriLicenseProductCodeBasic;
                }
                else if (ao.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeStandard) == esriLicenseStatus.esriLicenseAvailable)
                {
                    productCode = esriLicenseProductCode.esriLicenseProductCodeStandard;
                }
                else if (ao.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeAdvanced) == esriLicenseStatus.esriLicenseAvailable)
                {
                    productCode = esriLicenseProductCode.esriLicenseProductCodeAdvanced;
                }

                if (productCode == default(esriLicenseProductCode))
                {
                    // no product available
                    return false;
                }

                // check to see if the video extension is available
                esriLicenseStatus status = esriLicenseStatus.esriLicenseUnavailable;
                // Only the extension's availability is queried; nothing is checked out here.
                status = ao.IsExtensionCodeAvailable(productCode, esriLicenseExtensionCode.esriLicenseExtensionCodeDigitalVideo);
                if (status != esriLicenseStatus.esriLicenseAvailable)
                {
                    // If still not licensed, then return false;
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string MetadataFile
        {
            get
            {
                // The metadata XML is looked up next to this assembly's file, so it has to be
                // deployed in the same directory.
                string pathToDLL = Assembly.GetExecutingAssembly().Location;

                string path = Path.GetDirectoryName(pathToDLL); // path up to install directory 
                path = Path.Combine(path, metadatafile); // path up to metadata file
                return path;
            }
        }

        public UID DialogCLSID
        {
            get { return null; }
        }

        #endregion

        /// <summary>
        /// With no synchronizing object set, System.Timers.Timer raises Elapsed on a thread-pool
        /// thread, so this handler only raises a flag.
        /// </summary>
        private void progressTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            progressTimerElapsed = true;
        }
    }
}
