/*
 * Plays a video through the video controller, collects its metadata packets into a locked queue,
 * and writes each packet as a frame-outline polygon into a temporary feature class in the chosen
 * geodatabase. After playback it dissolves those polygons into one footprint and copies that shape
 * into the output feature class, creating the class when the given path does not exist. It also
 * copies selected attributes and the first and last time stamps into that feature, then deletes
 * the temporary classes. The geoprocessing framework calls Validate, which runs UpdateParameters
 * and UpdateMessages, before Execute. Execute reads the frame-outline and output names that
 * UpdateParameters stored in fields. The metadata event handler and the Execute loop share the
 * queue and the interval counter, and a timer thread raises a flag that Execute reads to log
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Functions;
using ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects;
using ESRI.ArcGIS.Video.IntegrationGeoprocessing.Controller;
using System.Timers;
using System.Collections;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Events;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using System.Globalization;
using ESRI.ArcGIS.Video.CommonGeoprocessing;

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    /// <summary>
    /// Implements the geoprocessing function contract so the framework can list, validate and run
    /// the tool. One instance keeps per-run state in fields, so Execute clears the video item and
    /// the queue before each run, and the finally block tears down the player and the timer.
    /// </summary>
    public class ExtractVideoExtentFunction : IGPFunction2
    {
        #region Constants

        /// <summary>
        /// Used both as the object ID field name when fields are created and in the where clause
        /// that finds the output row by ID.
        /// </summary>
        private const string OIDFieldName = "OBJECTID";
        private const string shapeFieldName = "SHAPE";
        /// <summary>
        /// A string field that holds each packet's offset from the video start, formatted as
        /// dd.hh:mm:ss.ff.
        /// </summary>
        private const string elapsedTimeFieldName = "Elapsed_Time";

        /// <summary>
        /// Output feature class name used when the input feature class parameter text is blank.
        /// </summary>
        private const string defaultInputFCName = "Extract_Video_Extent";

        /// <summary>
        /// These indexes must match the order in which ParameterInfo adds parameters. Index 1 is
        /// read both as the input feature class and, in Execute, as the target that is appended to
        /// or created.
        /// </summary>
        private const int videoPathParameterIndex = 0;
        private const int inputFeatureClassIndex = 1;
        private const int startTimeSpanParameterIndex = 2;
        private const int endTimeSpanParameterIndex = 3;
        private const int videoPlaybackRateIndex = 4;
        private const int recordingIntervalIndex = 5;
        private const int outputFeatureClassIndex = 6;
        #endregion

        #region Constants

        private const long defaultVideoPlaybackRate = 1;
        /// <summary>
        /// Both defaults replace values below 1, or text that is not a number, in Execute.
        /// </summary>
        private const long defaultRecordingInterval = 1;
        /// <summary>
        /// writeCount runs from 0 to this value before the save fires, so the first save comes on
        /// the 101st write and then on every 101 writes after that.
        /// </summary>
        private const int SaveEditsRate = 100;

        #endregion

        #region Class instance variables

        /// <summary>
        /// Built in UpdateParameters from the video file name plus "_FrameOutline". Execute creates
        /// a class with this name for the per-packet polygons.
        /// </summary>
        private string frameOutlineFCName = string.Empty;
        /// <summary>
        /// Name given to the output feature class when it has to be created. It falls back to
        /// defaultInputFCName when the parameter is blank.
        /// </summary>
        private string inputFCName = string.Empty;
        private string toolName = "ExtractVideoExtent";
        private string displayName = "Extract Video Extent";
        /// <summary>
        /// Resolved next to the executing assembly by the MetadataFile property.
        /// </summary>
        private string metadatafile = "ExtractVideoExtent.xml";
        /// <summary>
        /// Filled from ParameterInfo on the first Validate and then replaced by the live values in
        /// UpdateParameters and UpdateMessages.
        /// </summary>
        private IArray parameters;
        /// <summary>
        /// Set only by Execute. Before any run it is null, so UpdateParameters has nowhere to
        /// report its errors.
        /// </summary>
        private IGPMessages messages;
        private IGPUtilities gpUtilities;
        /// <summary>
        /// Held in a field because AssignFeatureValues reads the player start time from it while
        /// features are written.
        /// </summary>
        private IVideoItem videoItem;
        private long videoPlaybackRate = 1;
        /// <summary>
        /// Keep every Nth metadata event, where N is this value. Execute sets it before playback
        /// starts and the event handler reads it.
        /// </summary>
        private long recordingInterval = -1;
        /// <summary>
        /// Incremented before the modulo test. Starting at 1 with an interval of 3, events two,
        /// five and eight give counts 3, 6 and 9, and those packets are queued. Execute does not
        /// reset the counter, so its phase carries over between runs on one instance.
        /// </summary>
        private long recordIntervalCounter = 1;
        /// <summary>
        /// Written by the timer thread and cleared by the Execute loop after it logs a progress
        /// line.
        /// </summary>
        private bool progressTimerElapsed = false;
        private Timer progressTimer = new Timer();
        /// <summary>
        /// Filled by the metadata event on the producer's thread and drained by Execute. Every
        /// enqueue and dequeue locks on this queue object.
        /// </summary>
        private Queue<MetadataInfo2> metadataInfoQueue;

        #endregion

        #region Constructor

        public ExtractVideoExtentFunction()
        {
            // Shared utilities for unpacking parameter values, internal validation and opening
            // datasets.
            gpUtilities = new GPUtilitiesClass();
        }

        #endregion

        #region IGPFunction2 Members

        #region Properties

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
        /// Builds a new parameter array on each call. The order of Add calls defines the index
        /// constants above.
        /// </summary>
        public IArray ParameterInfo
        {
            get
            {
                IArray parameterArray = new ArrayClass();

                IGPParameterEdit3 parameter = null;

                //Input
                parameter = new GPParameterClass();
                // A file parameter for the video path. Execute accepts only extensions that the
                // shared type check approves.
                parameter.DataType = new DEFileTypeClass();
                parameter.Value = new DEFileClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                parameter.DisplayName = "Input Video File";
                parameter.Name = "input_video_file";
                parameterArray.Add(parameter);
                parameter = null;

                //Input Feature Class
                parameter = new GPParameterClass();
                // May name an existing feature class, which Execute appends one feature to, or a
                // new path, where Execute creates the class.
                parameter.DataType = new DEFeatureClassTypeClass();
                parameter.Value = new DEFeatureClassClass() as IGPValue;
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.DisplayName = "Input Feature Class";
                parameter.Name = "input_feature_class";
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                parameterArray.Add(parameter);
                parameter = null;

                //Start Time
                parameter = new GPParameterClass();
                // Kept as text and parsed later in d.hh:mm:ss form, so blank means no clipping at
                // this end.
                parameter.DataType = new GPStringTypeClass();
                parameter.Value = new GPStringClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.DisplayName = "Start Time (d.hh:mm:ss)";
                parameter.Name = "start_time";
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                parameterArray.Add(parameter);
                parameter = null;

                //End Time
                parameter = new GPParameterClass();
                parameter.DataType = new GPStringTypeClass();
                parameter.Value = new GPStringClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.DisplayName = "End Time (d.hh:mm:ss)";
                parameter.Name = "end_time";
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                parameterArray.Add(parameter);
                parameter = null;

                //Video Playback Rate
                parameter = new GPParameterClass();
                // Becomes the player rate during extraction. Values below 1 fall back to 1 in
                // Execute.
                parameter.DataType = new GPLongTypeClass();
                parameter.Value = new GPLongClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.DisplayName = "Video Playback Rate";
                parameter.Name = "video_playback_rate";
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                parameterArray.Add(parameter);
                parameter = null;

                //Metadata Extraction Rate
                parameter = new GPParameterClass();
                // Feeds recordingInterval, which thins the metadata events to every Nth one.
                parameter.DataType = new GPLongTypeClass();
                parameter.Value = new GPLongClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                parameter.DisplayName = "Metadata Extraction Rate";
                parameter.Name = "metadata_recording_rate";
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                parameterArray.Add(parameter);
                parameter = null;

                IGPFeatureSchema outputSchema = null;

                //Output Workspace - Output feature class
                parameter = new GPParameterClass();
                parameter.DataType = new DEFeatureClassTypeClass();
                parameter.Value = new DEFeatureClassClass();
                parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
                // Derived output: the user does not enter it. Execute sets its text to the created
                // class path when it creates a new class.
                parameter.ParameterType = esriGPParameterType.esriGPParameterTypeDerived;
                outputSchema = new GPFeatureSchemaClass();
                IGPSchema schema = (IGPSchema)outputSchema;
                parameter.Schema = outputSchema as IGPSchema;
                parameter.DisplayName = "Output Feature Class";
                parameter.Name = "output_feature_class";
                parameterArray.Add(parameter);
                parameter = null;

                return parameterArray;
            }
        }

        #endregion

        #region GP Methods and Functions

        /// <summary>
        /// Fills the parameter definitions on first use. When values may be changed,
        /// UpdateParameters runs first so the internal validation sees the normalized rates and the
        /// derived output. UpdateMessages then adds time-format and ordering errors to the same
        /// message set.
        /// </summary>
        public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            if (parameters == null)
            {
                parameters = ParameterInfo;
            }

            if (updateValues)
            {
                UpdateParameters(paramvalues, envMgr);
            }

            IGPMessages validate = gpUtilities.InternalValidate(parameters, paramvalues, updateValues, true, envMgr);
            UpdateMessages(paramvalues, envMgr, validate);

            return validate;
        }

        /// <summary>
        /// Normalizes the rate texts and derives the frame-outline and output names from the
        /// current values. It also stores these values as the instance's parameters, which Execute
        /// later depends on for frameOutlineFCName and inputFCName.
        /// </summary>
        public void UpdateParameters(IArray paramvalues, IGPEnvironmentManager pEnvMgr)
        {
            try
            {
                parameters = paramvalues;
                IGPValue inputFileParameter = gpUtilities.UnpackGPValue(paramvalues.get_Element(videoPathParameterIndex));
                IGPValue inputFCParameter = gpUtilities.UnpackGPValue(paramvalues.get_Element(inputFeatureClassIndex));
                IGPValue startTimeString = gpUtilities.UnpackGPValue(paramvalues.get_Element(startTimeSpanParameterIndex));
                IGPValue endTimeString = gpUtilities.UnpackGPValue(paramvalues.get_Element(endTimeSpanParameterIndex));

                IGPValue recordingIntervalString = gpUtilities.UnpackGPValue(paramvalues.get_Element(recordingIntervalIndex));
                IGPValue videoPlaybackRateString = gpUtilities.UnpackGPValue(paramvalues.get_Element(videoPlaybackRateIndex));
                IGPValue outputFCParameter = gpUtilities.UnpackGPValue(paramvalues.get_Element(outputFeatureClassIndex));

                // TryParse writes straight into the field and leaves 0 on failure, in which case
                // the text is not touched. A parsed value is written back in canonical form, for
                // example " 007" becomes "7". A negative value is replaced by "1". Zero passes
                // here, but Execute later treats it as 1.
                if (long.TryParse(videoPlaybackRateString.GetAsText(), out videoPlaybackRate))
                {
                    if (videoPlaybackRate < 0 || videoPlaybackRate > long.MaxValue)
                    {
                        videoPlaybackRateString.SetAsText(defaultVideoPlaybackRate.ToString());
                    }
                    else
                    {
                        videoPlaybackRateString.SetAsText(videoPlaybackRate.ToString());
                    }
                }

                // Intervals below 1 are rewritten as "1". A valid value is written back as
                // canonical digits.
                if (long.TryParse(recordingIntervalString.GetAsText(), out recordingInterval))
                {
                    if (recordingInterval < 1 || recordingInterval > long.MaxValue)
                    {
                        recordingIntervalString.SetAsText(defaultRecordingInterval.ToString());
                    }
                    else
                    {
                        recordingIntervalString.SetAsText(recordingInterval.ToString());
                    }
                }

                // The names are derived only when the video path points at an existing file.
                // Otherwise the earlier names stay as they were.
                if (System.IO.File.Exists(inputFileParameter.GetAsText()))
                {
                    #region Set Frame Outline Feature Name

                    string upAndReplacedName = null;

                    System.IO.FileInfo fi = new System.IO.FileInfo(inputFileParameter.GetAsText());
                    // Drops the last three characters of the file name, then spaces, then any
                    // non-alphanumeric runs. For example "My Flight-01.mpg" becomes "My
                    // Flight-01.", then "MyFlight-01.", then "MyFlight01".
                    upAndReplacedName = System.Text.RegularExpressions.Regex.Replace(fi.Name.Remove(fi.Name.Length - 3).Replace(" ", string.Empty), @"[^0-9a-zA-Z]+", "");

                    // An empty result or one that starts with a digit gets an underscore prefix.
                    // For example "9clip" becomes "_9clip".
                    bool namestart = !string.IsNullOrEmpty(upAndReplacedName) && char.IsLetter(upAndReplacedName[0]);
                    if (!namestart)
                    {
                        //Feature class name must begin with a letter
                        upAndReplacedName = "_" + upAndReplacedName;
                    }

                    //Limit the name to include the suffix below.  Consider the potential for input stream video names that will be
                    //combination of playlist.name, channel number, and video stream name.
                    if (upAndReplacedName.Length > 145)
                    {
                        // With the 13-character "_FrameOutline" suffix, the full name is at most
                        // 158 characters.
                        upAndReplacedName = upAndReplacedName.Substring(0, 145);
                    }

                    frameOutlineFCName = upAndReplacedName + "_FrameOutline";

                    #endregion

                    #region Set Output Dissolved Feature Class Name

                    // Whitespace-only text also takes the default name.
                    string outputFCName = inputFCParameter.GetAsText();

                    if (string.IsNullOrEmpty(outputFCName) || string.IsNullOrWhiteSpace(outputFCName))
                    {
                        inputFCName = defaultInputFCName;
                    }
                    else
                    {
                        inputFCName = outputFCName;
                    }

                    // The derived output shows the raw parameter text, while inputFCName may hold
                    // the default instead.
                    outputFCParameter.SetAsText(outputFCName);
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Any failure while deriving names is only reported when an earlier Execute has
                // set messages. Otherwise it is dropped silently.
                if(messages != null)
                    messages.AddError(1, "UpdateParameters(): " + ex.Message);
            }
        }

        /// <summary>
        /// Adds errors for badly formed or misordered times, but only when internal validation has
        /// not already flagged an error.
        /// </summary>
        public void UpdateMessages(IArray paramvalues, IGPEnvironmentManager pEnvMgr, IGPMessages Messages)
        {
            IGPMessage message = (IGPMessage)Messages;

            if (message.IsError())
                return;

            parameters = paramvalues;

            IGPValue gpValue = null;
            bool validStartTime = false;
            bool validEndTime = false;
            TimeSpan theOutPointTimeSpan = new TimeSpan();
            TimeSpan theInPointTimeSpan = new TimeSpan();

            gpValue = gpUtilities.UnpackGPValue(parameters.get_Element(startTimeSpanParameterIndex));
            string inPointString = gpValue.GetAsText();
            // Exact format with a required day part. "0.01:30:00" parses to ninety minutes, while
            // "01:30:00" is rejected and earns the format error.
            string[] timeFormat = { @"d\.hh\:mm\:ss" };
            // A blank value leaves its flag false and raises no error, because the time is
            // optional.
            if (!String.IsNullOrWhiteSpace(inPointString))
            {
                if (TimeSpan.TryParseExact(inPointString, timeFormat, CultureInfo.InvariantCulture, TimeSpanStyles.None, out theInPointTimeSpan))
                {
                    validStartTime = true;
                }
                else
                {
                    Messages.ReplaceError(startTimeSpanParameterIndex, 0, "Start Time is not in the correct format. (d.hh:mm:ss)");
                    validStartTime = false;
                }
            }
            gpValue = gpUtilities.UnpackGPValue(parameters.get_Element(endTimeSpanParameterIndex));
            string outPointString = gpValue.GetAsText();
            if (!String.IsNullOrWhiteSpace(outPointString))
            {
                if (TimeSpan.TryParseExact(outPointString, timeFormat, CultureInfo.InvariantCulture, TimeSpanStyles.None, out theOutPointTimeSpan))
                {
                    validEndTime = true;
                }
                else
                {
                    Messages.ReplaceError(endTimeSpanParameterIndex, 0, "End Time is not in the correct format. (d.hh:mm:ss)");
                    validEndTime = false;
                }
            }

            if (validStartTime)
            {
                if (validEndTime)
                {
                    // The order check runs only when both times parsed. Equal times also fail, so
                    // "0.00:10:00" and "0.00:05:00" flag both parameters.
                    if (theInPointTimeSpan >= theOutPointTimeSpan)
                    {
                        Messages.ReplaceError(startTimeSpanParameterIndex, 0, "Start Time must be less than end time.");
                        Messages.ReplaceError(endTimeSpanParameterIndex, 0, "End Time must be greater than start time.");
                    }
                }
            }
        }

        /// <summary>
        /// Validates the video and the workspace, then plays the video while writing dequeued
        /// metadata packets as polygons into the temporary frame-outline class, saving edits in
        /// batches. After playback it writes the queue's leftovers, dissolves the polygons into the
        /// output class and deletes the temporary class. A cancel skips the leftovers and the
        /// dissolve. The finally block always unhooks the event, destroys the player and disposes
        /// the timer.
        /// </summary>
        public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            IWorkspaceEdit2 workspaceEdit = null;
            MasterVideoController mvc = null;
            bool frameOutlineFeatureClassCreated = false;
            int writeCount = 0;
            // Clear state that a previous run on this instance may have left behind.
            videoItem = null;
            metadataInfoQueue = null;

            if (message != null)
            {
                messages = message;
            }
            message.AddMessage(VideoGeprocessingGlobal.VersionMessage);
            
            try
            {
                IGPValue inputFileParameter = gpUtilities.UnpackGPValue(paramvalues.get_Element(videoPathParameterIndex));
                string path = inputFileParameter.GetAsText();
                // A path without an extension returns silently. An unsupported extension returns
                // with an informational message, not an error.
                if (System.IO.Path.HasExtension(path))
                {
                    string ext = System.IO.Path.GetExtension(path);
                    if (GeneralFunctions.IsVideoTypeSupported(ext) == false)
                    {
                        message.AddMessage(inputFileParameter.GetAsText() + " is not a supported video file type.  Please check the video and try again.");
                        return;
                    }
                }
                else
                    return;

                mvc = new MasterVideoController();
                // The controller builds the playable item. A null result means the video could not
                // be loaded.
                videoItem = mvc.CreateVideoItemVM(inputFileParameter.GetAsText());
                if (videoItem == null)
                {
                    message.AddMessage(inputFileParameter.GetAsText() + " did not load correctly.  Please check the video and try again.");
                    return;
                }
                // Packets arrive through this event while the video plays. The finally block
                // removes the same handler.
                videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged += new EventHandler<VideoMetadataEventArgs>(MetadataProducer_VideoMetadataChanged);
                metadataInfoQueue = new Queue<MetadataInfo2>();

                IGPValue videoPlaybackRateString = gpUtilities.UnpackGPValue(paramvalues.get_Element(videoPlaybackRateIndex));
                // Parsed again rather than trusting UpdateParameters: values below 1 or text that
                // is not a number become 1, so a 0 accepted during validation runs at rate 1.
                videoPlaybackRate = -1;
                bool playRateIsANumber = long.TryParse(videoPlaybackRateString.GetAsText(), out videoPlaybackRate);
                if (!playRateIsANumber || videoPlaybackRate < 1 || videoPlaybackRate > long.MaxValue)
                {
                    videoPlaybackRate = defaultVideoPlaybackRate;
                }

                // Same rule as the rate. For example "5" keeps one packet in five, and "0" or
                // blank keeps every packet.
                IGPValue recordingIntervalString = gpUtilities.UnpackGPValue(paramvalues.get_Element(recordingIntervalIndex));
                recordingInterval = -1;
                bool recIntIsANumber = long.TryParse(recordingIntervalString.GetAsText(), out recordingInterval);
                if (!recIntIsANumber || recordingInterval < 1 || recordingInterval > long.MaxValue)
                {
                    recordingInterval = defaultRecordingInterval;
                }

                #region Calculate video in/out point timespans

                IGPValue startTimeString = gpUtilities.UnpackGPValue(paramvalues.get_Element(startTimeSpanParameterIndex));
                IGPValue endTimeString = gpUtilities.UnpackGPValue(paramvalues.get_Element(endTimeSpanParameterIndex));

                
                // TimeSpan.TryParse accepts looser forms than the exact format in UpdateMessages.
                // A value past the video end is clamped to the end with fractional seconds
                // dropped, so an end of 0.01:02:03.750 gives 0.01:02:03. A negative value becomes
                // zero.
                TimeSpan outpt;
                if (TimeSpan.TryParse(endTimeString.GetAsText(), out outpt))
                {
                    if (outpt > videoItem.VideoMasterController.VideoPlayerController.EndTime)
                    {
                        outpt = videoItem.VideoMasterController.VideoPlayerController.EndTime;
                        outpt = new TimeSpan(outpt.Days, outpt.Hours, outpt.Minutes, outpt.Seconds);
                    }
                    else if (outpt < new TimeSpan(0, 0, 0, 0))
                        outpt = new TimeSpan(0, 0, 0, 0);
                }
                else
                {
                    // With no valid end time, extraction runs to the video end, truncated to whole
                    // seconds.
                    outpt = videoItem.VideoMasterController.VideoPlayerController.EndTime;
                    outpt = new TimeSpan(outpt.Days, outpt.Hours, outpt.Minutes, outpt.Seconds);
                }

                TimeSpan inpt;
                // The start is clamped to between zero and the video end before seeking. When it
                // is blank or cannot be parsed, playback starts at the player's start time without
                // a seek.
                if (TimeSpan.TryParse(startTimeString.GetAsText(), out inpt))
                {
                    if(inpt > videoItem.VideoMasterController.VideoPlayerController.EndTime)
                        inpt = videoItem.VideoMasterController.VideoPlayerController.EndTime;
                    else if(inpt < new TimeSpan(0,0,0,0))
                        inpt = new TimeSpan(0,0,0,0);

                    videoItem.VideoMasterController.VideoPlayerController.SeekTo(inpt);
                }
                else
                    inpt = videoItem.VideoMasterController.VideoPlayerController.StartTime;

                #endregion

                // The input feature class parameter also names the target. An existing class is
                // opened for appending, and otherwise its text is kept so a class can be created
                // later.
                IGPValue outputFCParameter = gpUtilities.UnpackGPValue(paramvalues.get_Element(inputFeatureClassIndex));
                IDataset dataset = null;
                string outputDatasetString = null;

                if (gpUtilities.Exists(outputFCParameter))
                {
                    dataset = gpUtilities.OpenDataset(outputFCParameter);
                }
                else
                {
                    outputDatasetString = outputFCParameter.GetAsText();
                }

                //validate the output workspace
                IDatasetName outputDatasetName = GeneralArcObjectsFunctions.GetFeatureClassNameFromPath(outputDatasetString) as IDatasetName;
                // The workspace comes from the opened dataset, or else from opening the workspace
                // part of the parsed path. It must exist before any data is written.
                IWorkspace wSpace = dataset != null ? dataset.Workspace : outputDatasetName != null ? ((IName)outputDatasetName.WorkspaceName).Open() as IWorkspace : null;
                if (wSpace == null || !wSpace.Exists())
                {
                    message.AddMessage("The output workspace is invalid. The operation has been cancelled.");
                    return;
                }

                // Folder-based workspaces are refused, so the target has to be a geodatabase.
                if (wSpace.WorkspaceFactory.WorkspaceType == esriWorkspaceType.esriFileSystemWorkspace)
                {
                    message.AddMessage("Output file system workspaces are not supported. The operation has been cancelled.");
                    return;
                }

                MetadataInfo2 metadataInfo = null;
                IFeatureClass frameOutlineFeatureClass = null;
                bool cancel = false;

                // A key press cancels the run, while a click does not.
                trackcancel.CancelOnKeyPress = true;
                trackcancel.CancelOnClick = false;

                IStepProgressor progressor = trackcancel as IStepProgressor;
                progressor.MinRange = 0;
                // Range in whole seconds of the video length, such as 3600 for a one-hour clip.
                progressor.MaxRange = Convert.ToInt32(videoItem.VideoMasterController.VideoPlayerController.EndTime.TotalSeconds);
                progressor.Position = 0;
                progressor.StepValue = 1;

                progressTimer = new Timer();
                progressTimer.Elapsed += new ElapsedEventHandler(progressTimer_Elapsed);
                progressTimer.AutoReset = true;
                // Every 60000 ms the timer sets the flag, so the loop logs a progress line about
                // once a minute.
                progressTimer.Interval = 60000; //1 minute
                progressTimer.Start();

                string progressMessage = null;

                // The rate is set after Play starts. The edit session opens without undo and redo.
                videoItem.VideoMasterController.VideoPlayerController.Play();
                videoItem.VideoMasterController.VideoPlayerController.Rate = (double)videoPlaybackRate;
                workspaceEdit = (IWorkspaceEdit2)wSpace;
                workspaceEdit.StartEditing(false);

                // Runs until the player passes the out point. Each pass dequeues at most one
                // packet and sleeps 25 ms, so at most about 40 packets are written per second, and
                // faster arrivals pile up for the drain after the loop.
                while (
                    videoItem.VideoMasterController.VideoPlayerController.ElapsedTime.Ticks < outpt.Ticks
                    )
                {
                    if (trackcancel.Continue())
                    {
                        // Passes with nothing queued only refresh the progress text.
                        if (TryDequeueMetadata(out metadataInfo))
                        {

                            // The first dequeued packet defines the frame-outline schema. Later
                            // packets can only add fields to it.
                            if (!frameOutlineFeatureClassCreated)
                            {
                                // Make sure we don't overwrite any existing feature classes
                                List<string> frameOutlineFCList = new List<string>() { frameOutlineFCName };
                                List<string> warningMessages;
                                // An existing class with the frame-outline name stops the run as a
                                // cancel, so existing data is not overwritten.
                                if (DoFeatureClassesExist(frameOutlineFCList, wSpace, out warningMessages))
                                {
                                    if (warningMessages != null)
                                    {
                                        foreach (string warningMessage in warningMessages)
                                        {
                                            messages.AddMessage(warningMessage);
                                        }
                                    }
                                    message.AddMessage("INFO: Delete the existing feature class(es) from the geodatabase or create a new geodatabase before continuing.");
                                    cancel = true;
                                    break;
                                }

                                CreatePolygonRecordingFeatureClass(metadataInfo, wSpace, frameOutlineFCName, out frameOutlineFeatureClass);

                                // The edit session is stopped with a save around the field
                                // addition because the schema cannot change while editing. It is
                                // then reopened.
                                bool editFC = workspaceEdit.IsBeingEdited();
                                if (editFC)
                                {
                                    workspaceEdit.StopEditing(true);
                                }

                                AddElapsedTimeField(frameOutlineFeatureClass);

                                if (editFC)
                                {
                                    workspaceEdit.StartEditing(false);
                                }

                                frameOutlineFeatureClassCreated = true;
                                message.AddMessage("Extracting metadata...");
                            }
                            else
                            {
                                //Get the next item and determine if there are additional fields
                                //and if so, add them to the feature class
                                AddAdditionalMetadataFields(frameOutlineFeatureClass, metadataInfo, workspaceEdit);
                            }

                            // Makes sure an edit session is open before the insert, since the
                            // schema steps above stop and restart it.
                            if (!((IWorkspaceEdit2)wSpace).IsBeingEdited())
                            {
                                ((IWorkspaceEdit2)wSpace).StartEditing(false);
                            }
                            // Polygons are corrected and written one at a time. Each write flushes
                            // its own insert cursor.
                            WriteFeatures(metadataInfo, frameOutlineFeatureClass, VideoRecordingType.FrameOutline, true);

                            // Saves and reopens the session in batches so a long video does not
                            // build one huge unsaved edit.
                            if (writeCount == SaveEditsRate)
                            {
                                workspaceEdit.StopEditing(true);
                                workspaceEdit.StartEditing(false);
                                writeCount = 0;
                            }
                            else
                                writeCount++;
                        }

                        // Shows elapsed time against the out point in dd.hh:mm:ss.ff form, plus
                        // the video's short name.
                        progressMessage = String.Format("{0} / {1}", videoItem.VideoMasterController.VideoPlayerController.ElapsedTime.ToString(@"dd\.hh\:mm\:ss\.ff"), outpt.ToString(@"dd\.hh\:mm\:ss\.ff"));
                        progressor.Message = "Elapsed Time: " + progressMessage + System.Environment.NewLine + " " + videoItem.VideoItemInfo.ShortName;

                        if (progressTimerElapsed)
                        {
                            progressTimerElapsed = false;
                            message.AddMessage("Writing data - Elapsed Time: " + progressMessage);
                        }
                        System.Threading.Thread.Sleep(25);
                    }
                    else
                    {
                        cancel = true;
                        message.AddMessage("Cancelling...");
                        break;
                    }
                }
                videoItem.VideoMasterController.VideoPlayerController.Stop();

                // After the loop the message shows the out point on both sides.
                progressMessage = String.Format("{0} / {1}", outpt.ToString(@"dd\.hh\:mm\:ss\.ff"), outpt.ToString(@"dd\.hh\:mm\:ss\.ff"));
                progressor.Message = "Elapsed Time: " + progressMessage + System.Environment.NewLine + " " + videoItem.VideoItemInfo.ShortName;
                
                if (cancel)
                {
                    message.AddMessage("Recording has been cancelled.");
                }
                else
                {
                    message.AddMessage("The metadata recording process is complete.");
                }

                // Packets still queued after playback are written here unless the run was
                // cancelled. If no packet ever arrived, the frame-outline class is null and
                // WriteFeatures returns without writing.
                if (metadataInfoQueue.Count > 0 && !cancel)
                {
                    message.AddMessage("Writing the remaining " + metadataInfoQueue.Count + " metadata item(s) to the database...");
                    writeCount = 0;
                }
                while (!cancel && TryDequeueMetadata(out metadataInfo))
                {
                    WriteFeatures(metadataInfo, frameOutlineFeatureClass, VideoRecordingType.FrameOutline, true);
                    // Same batch rule as the main loop, and it also reports the count still queued
                    // at each save.
                    if (writeCount == SaveEditsRate)
                    {
                        workspaceEdit.StopEditing(true);
                        workspaceEdit.StartEditing(false);
                        writeCount = 0;
                        message.AddMessage(metadataInfoQueue.Count + " items remaining...");
                    }
                    else
                    {
                        writeCount++;
                    }
                }

                // Closes any open edit operation before the final save.
                if (workspaceEdit.IsBeingEdited())
                {
                    if (workspaceEdit.IsInEditOperation)
                        workspaceEdit.StopEditOperation();

                    workspaceEdit.StopEditing(true);
                }

                // Live streams skip the dissolve. Only a cancel-free run over a file dissolves.
                if (videoItem.VideoItemInfo.IsLiveStream)
                {
                    message.AddMessage("This function cannot be completed with a live stream.");
                }
                else if (!cancel)
                {
                    // With no existing target, a new class named inputFCName is created and its
                    // path becomes the derived output's text. Otherwise the dissolved footprint is
                    // appended to the opened dataset.
                    if (dataset == null)
                    {
                        message.AddMessage(outputDatasetString);
                        message.AddMessage("Creating and adding metadata to the output feature class...");
                        string tempDataset = DissolveFeatureClass(inputFCName, null, frameOutlineFeatureClass, wSpace, videoItem, message);

                        IGPValue outputFC = gpUtilities.UnpackGPValue(paramvalues.get_Element(outputFeatureClassIndex));
                        outputFC.SetAsText(tempDataset);
                    }
                    else
                    {
                        message.AddMessage("Adding metadata to the output feature class...");
                        DissolveFeatureClass(inputFCName, dataset, frameOutlineFeatureClass, dataset.Workspace, videoItem, message);
                    }
                    message.AddMessage("New features have been successfully added to the output feature class.");
                }

                // The temporary frame-outline class is deleted once the footprint has been copied,
                // and also after a cancel.
                if (frameOutlineFeatureClass != null)
                {
                    IDataset ds = (IDataset)frameOutlineFeatureClass;
                    if (ds.CanDelete())
                    {
                        ds.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported as tool errors. Cleanup still runs in the finally block.
                message.AddError(1, ex.Message);
            }
            finally
            {
                // Reached with an open session only after an exception, where edits not yet saved
                // are discarded.
                if (workspaceEdit != null && workspaceEdit.IsBeingEdited())
                {
                    workspaceEdit.StopEditing(false);
                    workspaceEdit = null;
                }

                // mvc is non-null here because videoItem is only assigned from it. The player is
                // stopped and destroyed and the item is removed from the controller.
                if (videoItem != null)
                {
                    videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= new EventHandler<VideoMetadataEventArgs>(MetadataProducer_VideoMetadataChanged);
                    videoItem.VideoMasterController.VideoPlayerController.Stop();
                    videoItem.VideoMasterController.VideoPlayerController.DestroyVideoPlayer();
                    mvc.VideoItems.Remove(videoItem);
                }


                if (progressTimer != null)
                {
                    // Stops the per-minute ticks so the flag is not set after the run ends.
                    progressTimer.Stop();
                    progressTimer.Close();
                    progressTimer.Dispose();
                }
            }

        }



        public IName FullName
        {
            get
            {
                // The factory resolves the tool's name object from toolName, so the two must
                // agree.
                IGPFunctionFactory functionFactory = new VideoFunctionFactory();
                return (IName)functionFactory.GetFunctionName(toolName);
            }
        }

        /// <summary>
        /// Returning null leaves symbol rendering of outputs to the framework.
        /// </summary>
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
        /// Returns false when a date restriction is on and the current time is past the configured
        /// expiration. It also returns false when no product is initialized, or no suitable desktop
        /// product is found, or the required extension is unavailable. Any exception also yields
        /// false.
        /// </summary>
        public bool IsLicensed()
        {
            try
            {
                if (VideoGeprocessingGlobal.IsLicenseDateRestricted)
                {


                    DateTime currentDate = DateTime.Now;
                    DateTime expirationDate = VideoGeprocessingGlobal.LicenseExpirationDate;

                    if (currentDate > expirationDate)
                        return false;
                }

                // Queries the licensing state of the running process.
                IAoInitialize xlicInit = new AoInitializeClass();
                esriLicenseProductCode initProdCode = new esriLicenseProductCode();

                try
                {
                    // If a valid product and license level has been initialized then 
                    // InitializedProduct will return that code else an exception will be thrown.
                    initProdCode = xlicInit.InitializedProduct();
                }

                catch (System.Runtime.InteropServices.COMException)
                {
                    return false;
                }


                //Use the initialized product if there is one
                esriLicenseProductCode licProdCode = new esriLicenseProductCode();
                // The enum's default value is treated here as no product. An initialized product
                // wins, and otherwise the three desktop product codes are tried in order.
                if (initProdCode != new esriLicenseProductCode())
                {
                    licProdCode = initProdCode;
                }

                //Otherwise take any available desktop product
                else if (xlicInit.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeArcView) == esriLicenseStatus.esriLicenseAvailable)
                {
                    licProdCode = esriLicenseProductCode.esriLicenseProductCodeArcView;
                }
                else if (xlicInit.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeArcEditor) == esriLicenseStatus.esriLicenseAvailable)
                {
                    licProdCode = esriLicenseProductCode.esriLicenseProductCodeArcEditor;
                }
                else if (xlicInit.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeArcInfo) == esriLicenseStatus.esriLicenseAvailable)
                {
                    licProdCode = esriLicenseProductCode.esriLicenseProductCodeArcInfo;
                }

                //If after all this there is no product available
                if (licProdCode == new esriLicenseProductCode())
                {
                    return false;
                }

                esriLicenseStatus st = esriLicenseStatus.esriLicenseUnavailable;
                // The tool runs only when this extension is available for the chosen product.
                st = xlicInit.IsExtensionCodeAvailable(licProdCode, esriLicenseExtensionCode.esriLicenseExtensionCodeImageAnalyst);

                if (st != esriLicenseStatus.esriLicenseAvailable)
                    return false;

                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Points at the XML file with the tool's documentation, expected in the same folder as the
        /// assembly.
        /// </summary>
        public System.String MetadataFile
        {
            get
            {
                string metaData;
                string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                metaData = System.IO.Path.GetDirectoryName(assemblyPath);
                metaData = System.IO.Path.Combine(metaData, metadatafile);
                return metaData;
            }
        }

        /// <summary>
        /// Null tells the framework to use its default parameter dialog.
        /// </summary>
        public UID DialogCLSID
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fields are added only when the packet has an attribute with no field in the class. The
        /// session is stopped with save first because the schema cannot change while editing.
        /// </summary>
        private void AddAdditionalMetadataFields(IFeatureClass frameOutlineFeatureClass, MetadataInfo2 metadataInfo, IWorkspaceEdit workspaceEdit)
        {
            // Each attribute is checked separately, so a packet with two new attributes adds both.
            // Attributes that share a field name add that field only once, because the second
            // lookup finds it. Editing is restarted at the end whether or not it was active on
            // entry.
            if (frameOutlineFeatureClass != null && metadataInfo.MetadataAttributes.Values.Any(a => frameOutlineFeatureClass.Fields.FindField(a.EsriFieldName) == -1))
            {
                if (workspaceEdit.IsBeingEdited())
                {
                    workspaceEdit.StopEditing(true);
                }

                foreach (KeyValuePair<MetaDataUID, MetadataAttribute> kvp in metadataInfo.MetadataAttributes)
                {
                    string fieldName = kvp.Value.EsriFieldName;
                    ESRI.ArcGIS.Geodatabase.IField field = CreateMetadataAttributeField(fieldName, kvp.Value);

                    if (frameOutlineFeatureClass != null && frameOutlineFeatureClass.Fields.FindField(fieldName) == -1)
                    {
                        GeneralArcObjectsFunctions.AddFieldToFeatureClass(frameOutlineFeatureClass, field);
                    }
                }

                workspaceEdit.StartEditing(false);
            }

        }

        /// <summary>
        /// Fills the output row with the given object ID. It adds up to eight fields to the output
        /// class when missing: six text fields plus Start_Time and End_Time as dates. Text values
        /// come from the first frame-outline row, the start and end times come from the lowest- and
        /// highest-ID rows' UNIX_Time_Stamp, and the source comes from the video item.
        /// </summary>
        private void AddFeatureClassFieldsAndData(int OID, IFeatureClass inputFeatureClass, IFeatureClass frameOutlineFeatureClass, IVideoItem videoItem, IWorkspaceEdit2 workspaceEdit, IGPMessages message)
        {
            using (ComReleaser releaser = new ComReleaser())
            {
                // The first row of an unsorted search supplies the copied text values, so they
                // reflect one packet, not a summary.
                IFeatureCursor theFrameOutlineFeatureCursor = frameOutlineFeatureClass.Search(null, false);
                IFeature theFrameOutlineSearchRow = theFrameOutlineFeatureCursor.NextFeature();
                releaser.ManageLifetime(theFrameOutlineFeatureCursor);

                int inputSecurityClassification = inputFeatureClass.Fields.FindField("Security_Classification");
                int inputMissionID = inputFeatureClass.Fields.FindField("Mission_ID");
                int inputPlatformTailNumber = inputFeatureClass.Fields.FindField("Platform_Tail_Number");
                int inputPlatformDesignation = inputFeatureClass.Fields.FindField("Platform_Designation");
                int inputPlatformCallSign = inputFeatureClass.Fields.FindField("Platform_Call_Sign");
                int inputStartTime = inputFeatureClass.Fields.FindField("Start_Time");
                int inputEndTime = inputFeatureClass.Fields.FindField("End_Time");
                int inputVideoSoure = inputFeatureClass.Fields.FindField("Video_Source");
                // Fields are added only when missing, so repeated runs into the same class reuse
                // them.
                if (inputSecurityClassification == -1)
                {
                    IField securityField = new FieldClass();
                    IFieldEdit2 fedit = securityField as IFieldEdit2;
                    fedit.Name_2 = "Security_Classification";
                    fedit.Type_2 = esriFieldType.esriFieldTypeString;
                    fedit.Editable_2 = true;
                    inputFeatureClass.AddField(fedit);
                }
                if (inputMissionID == -1)
                {
                    IField securityField = new FieldClass();
                    IFieldEdit2 fedit = securityField as IFieldEdit2;
                    fedit.Name_2 = "Mission_ID";
                    fedit.Type_2 = esriFieldType.esriFieldTypeString;
                    fedit.Editable_2 = true;
                    inputFeatureClass.AddField(fedit);
                }
                if (inputPlatformTailNumber == -1)
                {
                    IField securityField = new FieldClass();
                    IFieldEdit2 fedit = securityField as IFieldEdit2;
                    fedit.Name_2 = "Platform_Tail_Number";
                    fedit.Type_2 = esriFieldType.esriFieldTypeString;
                    fedit.Editable_2 = true;
                    inputFeatureClass.AddField(fedit);
                }
                if (inputPlatformDesignation == -1)
                {
                    IField securityField = new FieldClass();
                    IFieldEdit2 fedit = securityField as IFieldEdit2;
                    fedit.Name_2 = "Platform_Designation";
                    fedit.Type_2 = esriFieldType.esriFieldTypeString;
                    fedit.Editable_2 = true;
                    inputFeatureClass.AddField(fedit);
                }
                if (inputPlatformCallSign == -1)
                {
                    IField securityField = new FieldClass();
                    IFieldEdit2 fedit = securityField as IFieldEdit2;
                    fedit.Name_2 = "Platform_Call_Sign";
                    fedit.Type_2 = esriFieldType.esriFieldTypeString;
                    fedit.Editable_2 = true;
                    inputFeatureClass.AddField(fedit);
                }
                if (inputStartTime == -1)
                {
                    IField securityField = new FieldClass();
                    IFieldEdit2 fedit = securityField as IFieldEdit2;
                    fedit.Name_2 = "Start_Time";
                    fedit.Type_2 = esriFieldType.esriFieldTypeDate;
                    fedit.Editable_2 = true;
                    inputFeatureClass.AddField(fedit);
                }
                if (inputEndTime == -1)
                {
                    IField securityField = new FieldClass();
                    IFieldEdit2 fedit = securityField as IFieldEdit2;
                    fedit.Name_2 = "End_Time";
                    fedit.Type_2 = esriFieldType.esriFieldTypeDate;
                    fedit.Editable_2 = true;
                    inputFeatureClass.AddField(fedit);
                }
                if (inputVideoSoure == -1)
                {
                    IField securityField = new FieldClass();
                    IFieldEdit2 fedit = securityField as IFieldEdit2;
                    fedit.Name_2 = "Video_Source";
                    fedit.Type_2 = esriFieldType.esriFieldTypeString;
                    fedit.Editable_2 = true;
                    inputFeatureClass.AddField(fedit);
                }

                // Looked up again because missing fields returned -1 above and adding fields can
                // change positions.
                inputSecurityClassification = inputFeatureClass.Fields.FindField("Security_Classification");
                inputMissionID = inputFeatureClass.Fields.FindField("Mission_ID");
                inputPlatformTailNumber = inputFeatureClass.Fields.FindField("Platform_Tail_Number");
                inputPlatformDesignation = inputFeatureClass.Fields.FindField("Platform_Designation");
                inputPlatformCallSign = inputFeatureClass.Fields.FindField("Platform_Call_Sign");
                inputStartTime = inputFeatureClass.Fields.FindField("Start_Time");
                inputEndTime = inputFeatureClass.Fields.FindField("End_Time");
                inputVideoSoure = inputFeatureClass.Fields.FindField("Video_Source");
                IQueryFilter queryFilterClass = new QueryFilterClass();
                // Selects the single row just created, for example "OBJECTID = 12".
                queryFilterClass.WhereClause = OIDFieldName + " = " + OID;
                IFeatureCursor theInputFeatureCursor = inputFeatureClass.Search(queryFilterClass, false);
                IFeature theInputSearchRow = theInputFeatureCursor.NextFeature();
                releaser.ManageLifetime(theInputFeatureCursor);

                int outputField = -1;
                //ADD THE FIELD DATA
                //Security Classification
                outputField = frameOutlineFeatureClass.Fields.FindField("Security_Classification");
                if (outputField != -1)
                {
                    theInputSearchRow.set_Value(inputSecurityClassification, theFrameOutlineSearchRow.get_Value((int)outputField).ToString());
                    theInputSearchRow.Store();
                }

                //Mission ID
                outputField = frameOutlineFeatureClass.Fields.FindField("Mission_ID");
                if (outputField != -1)
                {
                    theInputSearchRow.set_Value(inputMissionID, theFrameOutlineSearchRow.get_Value((int)outputField).ToString());
                    theInputSearchRow.Store();
                }

                //Platform Tail Number
                outputField = frameOutlineFeatureClass.Fields.FindField("Platform_Tail_Number");
                if (outputField != -1)
                {
                    theInputSearchRow.set_Value(inputPlatformTailNumber, theFrameOutlineSearchRow.get_Value((int)outputField).ToString());
                    theInputSearchRow.Store();
                }

                //Platform Designation
                outputField = frameOutlineFeatureClass.Fields.FindField("Platform_Designation");
                if (outputField != -1)
                {
                    theInputSearchRow.set_Value(inputPlatformDesignation, theFrameOutlineSearchRow.get_Value((int)outputField).ToString());
                    theInputSearchRow.Store();
                }

                //Platform Call Sign
                outputField = frameOutlineFeatureClass.Fields.FindField("Platform_Call_Sign");
                if (outputField != -1)
                {
                    theInputSearchRow.set_Value(inputPlatformCallSign, theFrameOutlineSearchRow.get_Value((int)outputField).ToString());
                    theInputSearchRow.Store();
                }

                //Start_Time     
                int timeStampField = frameOutlineFeatureClass.Fields.FindField("UNIX_Time_Stamp");

                ITable pTable = (ITable)frameOutlineFeatureClass;
                IRow pRow = null;
                ICursor pCursor = null;
                ITableSort pTableSort = null;
                pTableSort = new TableSortClass();
                pTableSort.Table = pTable;
                // Sorting by object ID ascending puts the first written packet first. For rows 1
                // to 250, the start time comes from row 1 and the end time from row 250.
                pTableSort.Fields = "OBJECTID, UNIX_Time_Stamp";
                pTableSort.set_Ascending("OBJECTID", true);
                pTableSort.Sort(null);
                pCursor = pTableSort.Rows;

                // The loop body runs at most once, because break takes the first row.
                while ((pRow = pCursor.NextRow()) != null)
                {
                    theInputSearchRow.set_Value(inputStartTime, pRow.get_Value(timeStampField));
                    theInputSearchRow.Store();
                    pTableSort = null;
                    pRow = null;
                    pCursor = null;
                    break;
                }

                //End_Time
                pTableSort = new TableSortClass();
                pTableSort.Table = pTable;
                pTableSort.Fields = "OBJECTID, UNIX_Time_Stamp";
                pTableSort.set_Ascending("OBJECTID", false);
                pTableSort.Sort(null);
                pCursor = pTableSort.Rows;

                while ((pRow = pCursor.NextRow()) != null)
                {
                    // The end time is written as the text of the value, unlike the start time,
                    // which is written as the raw value.
                    theInputSearchRow.set_Value(inputEndTime, pRow.get_Value(timeStampField).ToString());
                    theInputSearchRow.Store();
                    pTableSort = null;
                    pRow = null;
                    pCursor = null;
                    break;
                }

                //Video_Source
                theInputSearchRow.set_Value(inputVideoSoure, videoItem.VideoItemInfo.FormattedSourceUri);
                theInputSearchRow.Store();

            }
        }

        /// <summary>
        /// Adds the elapsed-time string field if absent. Execute calls it outside an edit session
        /// because it changes the schema.
        /// </summary>
        private void AddElapsedTimeField(IFeatureClass frameOutlineFeatureClass)
        {
            IField timeElapsedField = new FieldClass();
            IFieldEdit2 fedit = timeElapsedField as IFieldEdit2;
            fedit.Name_2 = elapsedTimeFieldName;
            fedit.Type_2 = esriFieldType.esriFieldTypeString;
            fedit.Editable_2 = true;
            if (frameOutlineFeatureClass != null && frameOutlineFeatureClass.FindField(elapsedTimeFieldName) == -1)
                frameOutlineFeatureClass.AddField(fedit);
        }

        /// <summary>
        /// Copies each packet attribute into the buffer by field name. A failure on one attribute
        /// skips only that attribute, and a failure in the elapsed-time step leaves that field
        /// unset without blocking the insert.
        /// </summary>
        private void AssignFeatureValues(IFeatureBuffer buffer, MetadataInfo2 metadataInfo)
        {
            try
            {
                int fieldIndex = -1;
                foreach (KeyValuePair<MetaDataUID, MetadataAttribute> kvp in metadataInfo.MetadataAttributes)
                {
                    try
                    {
                        fieldIndex = buffer.Fields.FindField(kvp.Value.EsriFieldName);

                        // Attributes with these descriptions carry time stamps and are converted
                        // to the geodatabase date form before being set. All others are set as
                        // they are.
                        if (
                            kvp.Value.Description == "UNIX_Time_Stamp"
                            || kvp.Value.Description == "Start_Date_Time"
                            || kvp.Value.Description == "Start_Date_Time_UTC"
                            || kvp.Value.Description == "Event_Start_Time_UTC"
                            || kvp.Value.Description == "Event_Start_Date_Time"
                            || kvp.Value.Description == "Event_Start_Date_Time_UTC"
                            || kvp.Value.Description == "User_Defined_Time_Stamp"
                            )
                        {
                            string tempTime = kvp.Value.ReturnValue.ToString();

                            buffer.set_Value(fieldIndex, GeneralArcObjectsFunctions.ConvertToEsriFieldTypeDateFormat(kvp.Value.ReturnValue.ToString()));
                        }
                        else
                        {
                            buffer.set_Value(fieldIndex, kvp.Value.ReturnValue);
                        }
                    }
                    catch (ArgumentException)
                    {
                        continue;
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        continue;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }

                //Add Time Elapsed
                int timeElapsedIdx = -1;
                timeElapsedIdx = buffer.Fields.FindField(elapsedTimeFieldName);

                // The offset is measured from the player start. A packet at 0:01:05.5 with start
                // zero gives "00.00:01:05.50".
                TimeSpan tempTimeSpan = metadataInfo.ElapsedTime.Subtract(videoItem.VideoMasterController.VideoPlayerController.StartTime);

                string began = tempTimeSpan.ToString(@"dd\.hh\:mm\:ss\.ff");
                buffer.set_Value(timeElapsedIdx, began);

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Dissolves all frame-outline polygons into a temporary "temp_dissolve" class in the same
        /// workspace and copies the first dissolved shape into a new feature of the output class,
        /// creating that class when no dataset is given. It fills the feature's attributes, deletes
        /// the temporary result, and returns the output's workspace path, a backslash and the
        /// dataset name.
        /// </summary>
        private string DissolveFeatureClass(string inputFeatureClassName, IDataset dataset, IFeatureClass frameOutlineFeatureClass, IWorkspace workspace, IVideoItem videoItem, IGPMessages message)
        {
            // Use the frame outline feature layer to calculate the Dissolve
            IFeatureClassName featureClassName = new FeatureClassNameClass();
            featureClassName.ShapeType = esriGeometryType.esriGeometryPolygon;
            featureClassName.ShapeFieldName = shapeFieldName;
            featureClassName.FeatureType = esriFeatureType.esriFTSimple;
            IDataset theDataset = (IDataset)workspace;
            IWorkspaceName theWorkspaceName = (IWorkspaceName)theDataset.FullName;
            IDatasetName formatName = (IDatasetName)featureClassName;
            formatName.Name = "temp_dissolve";
            formatName.WorkspaceName = theWorkspaceName;

            if (featureClassName.ShapeType != esriGeometryType.esriGeometryPolygon || featureClassName.FeatureType != esriFeatureType.esriFTSimple)
            {
                message.AddMessage("Unable to add features to the feature class.  Make sure geometry is polgyon and feature type is simple.");
                return null;
            }

            string tempDissolveFC = "DISSOLVE";
            string dissolveField = "Dissolve.Shape";
            IField tempField = new FieldClass();
            IFieldEdit fieldEdit = tempField as IFieldEdit;
            fieldEdit.Name_2 = tempDissolveFC;
            fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
            // Adding the field gives no row a different value in it, so dissolving on it merges
            // every footprint into one group. It is removed again after the dissolve.
            fieldEdit.DefaultValue_2 = 0;
            frameOutlineFeatureClass.AddField(tempField);

            // Create the feature layer based on feature name
            IFeatureLayer frameOutlineFeatureLayer = new FeatureLayerClass();
            frameOutlineFeatureLayer.FeatureClass = frameOutlineFeatureClass;

            ITable table = frameOutlineFeatureLayer as ITable;
            // Reports how many footprints go into the dissolve, which equals the number of packets
            // written.
            message.AddMessage("Dissolving " + table.RowCount(null).ToString() + " video frame footprints...");

            IBasicGeoprocessor theProcess = new BasicGeoprocessorClass();
            theProcess.Dissolve(table, false, tempDissolveFC, dissolveField, formatName);

            int tempDissolveIndex = frameOutlineFeatureClass.FindField(tempDissolveFC);
            // Removes the helper field so the frame-outline schema is left as it was built.
            if (tempDissolveIndex != -1)
                frameOutlineFeatureClass.DeleteField(frameOutlineFeatureClass.Fields.get_Field(tempDissolveIndex));

            IName theName = formatName as IName;
            IFeatureClass theDissolvedFeatureClass = (IFeatureClass)theName.Open();

            ITableSort tableSort = new TableSortClass();
            tableSort.Table = theDissolvedFeatureClass as ITable;
            tableSort.Fields = theDissolvedFeatureClass.OIDFieldName;
            tableSort.set_Ascending(theDissolvedFeatureClass.OIDFieldName, false);
            tableSort.Sort(null);

            ICursor cursor = tableSort.Rows;
            IRow row;

            int dissolveOID = -1;
            while ((row = cursor.NextRow()) != null)
            {
                dissolveOID = row.OID;
                break;
            }

            IFeature searchFeature = theDissolvedFeatureClass.GetFeature(dissolveOID);

            //First create the output feature class if it's not there

            IFeatureClass outputFeatureClass = null;
            if (dataset == null)
            {
                // A new output class has only object ID and polygon shape fields.
                // AddFeatureClassFieldsAndData adds the attribute fields later.
                FieldsClass fieldsClass = new FieldsClass();
                fieldsClass.AddField(GeneralArcObjectsFunctions.CreateOIDField(OIDFieldName));
                fieldsClass.AddField(GeneralArcObjectsFunctions.CreateGeometryField(shapeFieldName, esriGeometryType.esriGeometryPolygon));
                IFields fields = GeneralArcObjectsFunctions.ValidateFieldsOrException(fieldsClass, workspace);
                outputFeatureClass = ((IFeatureWorkspace)workspace).CreateFeatureClass(inputFeatureClassName, fields, null, null, esriFeatureType.esriFTSimple, shapeFieldName, string.Empty);
                IFeature inputFeature = outputFeatureClass.CreateFeature();

                WKSPoint[] points = null;
                long numpoints = 4L;
                points = new WKSPoint[Convert.ToInt32(numpoints - 1L) + 1];
                points[0].X = -180.0;
                points[0].Y = 90.0;
                points[1].X = 180.0;
                points[1].Y = 90.0;
                points[2].X = -180.0;
                points[2].Y = -90;
                points[3].X = -180.0;
                points[3].Y = 90.0;

                inputFeature.Shape = GeneralArcObjectsFunctions.CreatePolygon(points);
                inputFeature.Delete();

                dataset = (IDataset)outputFeatureClass;
            }
            else
            {
                outputFeatureClass = (IFeatureClass)dataset;
            }

            using (ComReleaser releaser = new ComReleaser())
            {
                IFeatureCursor theDissolvedFeatureCursor;
                theDissolvedFeatureCursor = theDissolvedFeatureClass.Search(null, false);
                releaser.ManageLifetime(theDissolvedFeatureCursor);
                IFeature dissolvedFeature = theDissolvedFeatureCursor.NextFeature();

                // The dissolved shape is copied onto a new output feature, which is stored before
                // its object ID is used to copy attributes.
                IFeature theFeature = outputFeatureClass.CreateFeature();
                theFeature.Shape = dissolvedFeature.ShapeCopy;
                theFeature.Store();

                AddFeatureClassFieldsAndData(theFeature.OID, outputFeatureClass, frameOutlineFeatureClass, videoItem, (IWorkspaceEdit2)workspace, message);
            }
            IDataset frameDS = (IDataset)theDissolvedFeatureClass;
            // Deletes the dissolve result once its shape has been copied.
            if (frameDS.CanDelete())
                frameDS.Delete();

            return dataset.Workspace.PathName + @"\" + dataset.Name;
        }

        /// <summary>
        /// Builds the field set from the first packet, validates it against the target workspace,
        /// and creates a simple polygon class with the given name.
        /// </summary>
        private void CreatePolygonRecordingFeatureClass(MetadataInfo2 metadataInfo, IWorkspace workspace, string featureClassName, out IFeatureClass featureClass)
        {
            IFields fields = CreateFieldsFromMetadataInfo(metadataInfo, esriGeometryType.esriGeometryPolygon);
            IFields validFieldsCreated = GeneralArcObjectsFunctions.ValidateFieldsOrException(fields, workspace);
            IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)workspace;
            featureClass = featureWorkspace.CreateFeatureClass(featureClassName, validFieldsCreated, null, null, esriFeatureType.esriFTSimple, shapeFieldName, string.Empty);
        }

        /// <summary>
        /// Starts with object ID and shape fields, then adds one field per distinct attribute field
        /// name. Later attributes with a name already present are skipped.
        /// </summary>
        private IFields CreateFieldsFromMetadataInfo(MetadataInfo2 metadata, ESRI.ArcGIS.Geometry.esriGeometryType geometryType)
        {

            //Create fields from metadata
            FieldsClass fieldsClass = new FieldsClass();
            fieldsClass.AddField(GeneralArcObjectsFunctions.CreateOIDField(OIDFieldName));
            fieldsClass.AddField(GeneralArcObjectsFunctions.CreateGeometryField(shapeFieldName, geometryType));

            foreach (KeyValuePair<MetaDataUID, MetadataAttribute> kvp in metadata.MetadataAttributes)
            {
                string fieldName = kvp.Value.EsriFieldName;
                if (fieldsClass.FindField(fieldName) == -1)
                {
                    ESRI.ArcGIS.Geodatabase.IField field = CreateMetadataAttributeField(fieldName, kvp.Value);
                    fieldsClass.AddField(field);
                }
            }

            return fieldsClass;
        }

        private ESRI.ArcGIS.Geodatabase.IField CreateMetadataAttributeField(string fieldName, MetadataAttribute metadataAttribute)
        {
            ESRI.ArcGIS.Geodatabase.FieldClass tempClass = new FieldClass();
            tempClass.Name_2 = fieldName;
            tempClass.AliasName_2 = fieldName;

            // Maps the attribute's .NET type to a field type. For example, Int64 and UInt32 become
            // double because they can exceed the 32-bit integer field, Boolean becomes a small
            // integer, a Guid becomes a GUID field and other objects become blobs. Empty and
            // unknown types become strings without a set length.
            switch (Type.GetTypeCode(metadataAttribute.SystemType))
            {
                case TypeCode.String:
                    tempClass.Type_2 = esriFieldType.esriFieldTypeString;
                    tempClass.Length_2 = 4096;
                    break;
                case TypeCode.Char:
                    tempClass.Type_2 = esriFieldType.esriFieldTypeString;
                    tempClass.Length_2 = 1;
                    break;
                case TypeCode.Boolean:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                    tempClass.Type_2 = esriFieldType.esriFieldTypeSmallInteger;
                    tempClass.Length_2 = 5;
                    break;
                case TypeCode.Single:
                    tempClass.Type_2 = esriFieldType.esriFieldTypeSingle;
                    break;
                case TypeCode.Double:
                case TypeCode.Decimal:
                    tempClass.Type_2 = esriFieldType.esriFieldTypeDouble;
                    break;
                case TypeCode.UInt16:
                case TypeCode.Int32:
                    tempClass.Type_2 = esriFieldType.esriFieldTypeInteger;
                    tempClass.Length_2 = 9;
                    break;
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    tempClass.Type_2 = esriFieldType.esriFieldTypeDouble;
                    break;
                case TypeCode.DateTime:
                    tempClass.Type_2 = esriFieldType.esriFieldTypeDate;
                    break;
                case TypeCode.Object:
                    if (metadataAttribute.SystemType == typeof(Guid))
                    {
                        tempClass.Type_2 = esriFieldType.esriFieldTypeGUID;
                    }
                    else
                    {
                        tempClass.Type_2 = esriFieldType.esriFieldTypeBlob;
                    }
                    break;
                case TypeCode.Empty:
                default:
                    tempClass.Type_2 = esriFieldType.esriFieldTypeString;
                    break;
            }

            return tempClass;
        }

        /// <summary>
        /// Returns true when any of the listed names is already in the workspace. The warning list
        /// is always created, with one line per existing name.
        /// </summary>
        private bool DoFeatureClassesExist(List<string> featureClassNames, IWorkspace workspace, out List<string> warningMessages)
        {
            IFeatureWorkspace featureWorkspace = (IFeatureWorkspace)workspace;
            bool alreadyExits = false;
            warningMessages = new List<string>();

            foreach (string featureClassName in featureClassNames)
            {
                if (GeneralArcObjectsFunctions.IsFeatureClassInWorkspace(featureClassName, workspace))
                {
                    warningMessages.Add("INFO: " + featureClassName + " already exists in " + workspace.PathName + ".");
                    alreadyExits = true;
                }
            }

            if (alreadyExits)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts one feature per call through a buffered insert cursor and flushes at once. Null
        /// input writes nothing. The shape follows the recording type, and a frame outline is set
        /// only when its polygon has five points, such as a closed four-corner ring. Otherwise the
        /// feature is inserted without a shape.
        /// </summary>
        private void WriteFeatures(MetadataInfo2 metadataInfo, IFeatureClass featureClass, VideoRecordingType featureClassArchiveType, bool correctGeometry)
        {
            if (metadataInfo == null || featureClass == null)
                return;

            using (ComReleaser releaser = new ComReleaser())
            {
                IFeatureCursor featureCursor = featureClass.Insert(true);
                releaser.ManageLifetime(featureCursor);
                ESRI.ArcGIS.Geodatabase.IFeatureBuffer featureBuffer = featureClass.CreateFeatureBuffer();
                releaser.ManageLifetime(featureBuffer);

                switch (featureClassArchiveType)
                {
                    case VideoRecordingType.Platform:
                        featureBuffer.Shape = metadataInfo.CreateCameraPointGeometry();
                        break;
                    case VideoRecordingType.FrameCenter:
                        featureBuffer.Shape = metadataInfo.CreateFrameCenterPointGeometry();
                        break;
                    case VideoRecordingType.FrameOutline:
                        var geomBuff = metadataInfo.CreateFrameOutlinePolygonGeometry(correctGeometry);
                        var poly = (ESRI.ArcGIS.Geometry.IPolygon)geomBuff;
                        var polygonCollection = poly as ESRI.ArcGIS.Geometry.IPointCollection4;
                        if (polygonCollection != null && polygonCollection.PointCount == 5)
                        {
                            featureBuffer.Shape = geomBuff;
                        }
                        break;
                }

                AssignFeatureValues(featureBuffer, metadataInfo);
                featureCursor.InsertFeature(featureBuffer);
                featureCursor.Flush();
            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Runs on the producer's thread for every metadata change and queues only the packets that
        /// fall on the interval.
        /// </summary>
        void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            recordIntervalCounter++;
            if (recordIntervalCounter % recordingInterval == 0)
            {
                lock (metadataInfoQueue)
                {
                    metadataInfoQueue.Enqueue(e.MetadataInfo2);
                }
            }
        }

        /// <summary>
        /// Returns false with a null item when the queue is empty. The check and the removal share
        /// one lock, so a concurrent enqueue cannot split them.
        /// </summary>
        private bool TryDequeueMetadata(out MetadataInfo2 item)
        {
            lock (metadataInfoQueue)
            {
                if (metadataInfoQueue.Count > 0)
                {
                    item = metadataInfoQueue.Dequeue();
                    return true;
                }
            }
            item = null;
            return false;
        }

        /// <summary>
        /// Runs on a timer thread and only raises the flag. The Execute loop does the logging.
        /// </summary>
        void progressTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            progressTimerElapsed = true;
        }
        #endregion
    }
}
