/*
 * Plays a video file, collects the metadata items its metadata producer raises during playback,
 * and writes each collected item as three features (a platform point, a frame-center point and a
 * frame-outline polygon) into feature classes it creates in an output geodatabase. ParameterInfo
 * defines nine parameters whose positions match the index constants below. Validate runs
 * UpdateParameters, which derives the output feature class names from the video file name and
 * normalizes the rate values, then the built-in validation, then UpdateMessages, which checks the
 * time strings. Execute opens the workspace, starts playback and polls a queue that
 * MetadataProducer_VideoMetadataChanged fills under metadataInfoQueueLock. The first dequeued item
 * creates the feature classes, later items may add fields, and edits are saved in batches. On exit
 * the handler is detached, the player is destroyed and the derived names are cleared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using System.IO;
using ESRI.ArcGIS.Video.BaseGeoprocessing;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Events;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Functions;
using ESRI.ArcGIS.Video.IntegrationGeoprocessing.Controller;
using System.Windows;
using System.Timers;

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    /// <summary>
    /// Geoprocessing function object: the framework reads its parameter definitions, calls Validate
    /// while the dialog is edited and calls Execute to run the extraction.
    /// </summary>
    public class ExtractVideoMetadataFunction : IGPFunction2
    {
        #region VariablesMembers

        /// <summary>
        /// Output feature class names without the workspace path, set by UpdateParameters from the
        /// video file name and read by Execute to check for and create the classes; Execute sets
        /// them back to null when it finishes, so a later run on the same instance relies on
        /// UpdateParameters having filled them again.
        /// </summary>
        private string platformFCName = string.Empty;
        private string frameCenterFCName = string.Empty;
        private string frameOutlineFCName = string.Empty;

        #endregion

        #region Constants

        /// <summary>
        /// toolName is returned by Name and passed to the function factory in FullName;
        /// metadatafile is joined to the assembly folder in MetadataFile.
        /// </summary>
        private string displayName = "Extract Metadata from Video";
        private string toolName = "ExtractMetadataFromVideo";
        private string metadatafile = "ExtractMetadataFromVideo.xml";

        /// <summary>
        /// Used for the object ID and geometry fields built in CreateFieldsFromMetadataInfo, and
        /// shapeFieldName is also passed to CreateFeatureClass as the shape field, so both places
        /// must use the same name.
        /// </summary>
        private const string OIDFieldName = "OBJECTID";
        private const string shapeFieldName = "SHAPE";

        /// <summary>
        /// Positions in the array built by ParameterInfo, in the order it adds them: video 0,
        /// workspace 1, start 2, end 3, playback rate 4, extraction rate 5, then the three derived
        /// outputs 6 to 8. Changing the add order requires changing these values.
        /// </summary>
        private const int videoPathParameterIndex = 0;
        private const int workspaceParameterIndex = 1;
        private const int startTimeSpanParameterIndex = 2;
        private const int endTimeSpanParameterIndex = 3;
        private const int videoPlaybackRateIndex = 4;
        private const int recordingIntervalIndex = 5;
        private const int platformFCParameterIndex = 6;
        private const int frameCenterFCParameterIndex = 7;
        private const int frameOutlineFCParameterIndex = 8;

        /// <summary>
        /// Fallback values. In Execute, a playback rate or recording interval that is missing,
        /// unparsable or below 1 becomes 1; an interval of 1 makes every metadata event pass the
        /// modulo test in the event handler.
        /// </summary>
        private const long defaultVideoPlaybackRate = 1;
        private const long defaultRecordingInterval = 1;

        /// <summary>
        /// Names of the extra fields every output class gets: the video source path, a text copy of
        /// the item timestamp, and a date-typed timestamp taken from the UID_UNIX_TIME_STAMP
        /// attribute.
        /// </summary>
        private const string videoPathFieldName = "Video_Source";
        private const string unixTimeStampFieldName = "UNIX_Time_Stamp";
        private const string unixTimeStampEsriFieldName = "UNIX_Time_Stamp_Esri";
        /// <summary>
        /// Custom format applied to the item Timestamp when it is written to the text timestamp
        /// field: abbreviated month, day and four-digit year, each followed by a literal dot, then
        /// 24-hour time with milliseconds.
        /// </summary>
        private const string unixTimeStampMISBFormatting = "MMM. dd, yyyy. H:mm:ss.fff";

        #endregion

        #region Private Member Variables

        /// <summary>
        /// Written both by UpdateParameters (through TryParse out arguments) and by Execute;
        /// recordingInterval is the divisor in the metadata event handler. On a failed parse
        /// TryParse stores 0 in the field.
        /// </summary>
        private long videoPlaybackRate = defaultVideoPlaybackRate;
        private long recordingInterval = -1;

        /// <summary>
        /// Last parameter array seen by Validate, UpdateParameters or UpdateMessages; Execute reads
        /// the output workspace through this field rather than through its own argument.
        /// </summary>
        private IArray parameters;

        /// <summary>
        /// Set by Execute; UpdateParameters reports its exceptions only once this has been set.
        /// </summary>
        private IGPMessages messages;

        /// <summary>
        /// Unpacks parameter values to their underlying GP values and runs the built-in parameter
        /// validation.
        /// </summary>
        private IGPUtilities gpUtilities;

        /// <summary>
        /// Raised by the timer handler and cleared by the Execute loop after it posts a message, so
        /// at most one "Writing data" message follows each 60-second tick.
        /// </summary>
        private bool progressTimerElapsed = false;
        /// <summary>
        /// Counts metadata events across runs of this instance; it is incremented before the modulo
        /// test, so with an interval of 3 the first event brings it to 2 and is skipped, and the
        /// second event brings it to 3 and is queued.
        /// </summary>
        private long recordIntervalCounter = 1;

        /// <summary>
        /// Replaced with a new timer at the start of each Execute run and stopped and disposed in
        /// its finally block.
        /// </summary>
        private System.Timers.Timer progressTimer = new System.Timers.Timer();
        /// <summary>
        /// Number of items written in the current run, reset at the start of Execute and reported
        /// in the closing message.
        /// </summary>
        private int metadataInfoCounter;
        /// <summary>
        /// Handoff between the metadata event handler, which enqueues, and the Execute loop, which
        /// dequeues. It is null outside a run, and the handler drops events while it is null.
        /// </summary>
        private Queue<MetadataInfo2> metadataInfoQueue;
        /// <summary>
        /// Guards every enqueue and dequeue on the queue and the assignment that nulls it in
        /// Execute's finally block.
        /// </summary>
        private readonly object metadataInfoQueueLock = new object();

        #endregion

        /// <summary>
        /// Creates the GP utilities helper that every validation and execution step uses to unpack
        /// parameter values.
        /// </summary>
        public ExtractVideoMetadataFunction()
        {
            gpUtilities = new GPUtilitiesClass();
        }

        #region IGPFunction2 Members

        /// <summary>
        /// Internal tool name, also used by FullName to look up the function name in the factory.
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
        /// This is an array of parameters that is required for the tool
        /// </summary>
        public IArray ParameterInfo
        {
            // Builds a new array on every read, so callers get fresh parameter objects. The add
            // order below fixes the positions named by the index constants.
            get
            {
                //Create array of parameters
                IArray parameters = new ArrayClass();

                //Create parameters and add them to the array
                //---Params to the tool--
                IGPParameterEdit3 pInputVideo = new GPParameterClass();
                // Required input file parameter holding the video path; Execute later checks its
                // extension and UpdateParameters uses its file name to build the output names.
                pInputVideo.DataType = new DEFileTypeClass() as IGPDataType;
                pInputVideo.Value = new DEFileClass() as IGPValue;
                pInputVideo.Direction = (esriGPParameterDirection.esriGPParameterDirectionInput);
                pInputVideo.ParameterType = (esriGPParameterType.esriGPParameterTypeRequired);
                pInputVideo.DisplayName = "Input Video File";
                pInputVideo.Name = "input_video_file";
                parameters.Add(pInputVideo);

                //Create the Workspace parameter
                IGPParameterEdit3 wsParam = new GPParameterClass();
                wsParam.DataType = new DEWorkspaceTypeClass() as IGPDataType;
                wsParam.Value = new DEWorkspaceClass() as IGPValue;
                wsParam.Direction = (esriGPParameterDirection.esriGPParameterDirectionInput);
                wsParam.ParameterType = (esriGPParameterType.esriGPParameterTypeRequired);
                wsParam.DisplayName = "Output Location";
                wsParam.Name = "output_workspace";
                parameters.Add(wsParam);

                //Create the Start TimeSpan
                IGPParameterEdit3 pStartTime = new GPParameterClass();
                // Start and end times are free strings; UpdateMessages accepts only the d.hh:mm:ss
                // form, and Execute clamps both values to the video's duration.
                pStartTime.DataType = new GPStringTypeClass();
                pStartTime.Value = new GPStringClass();
                pStartTime.Direction = (esriGPParameterDirection.esriGPParameterDirectionInput);
                pStartTime.DisplayName = "Start Time (d.hh:mm:ss)";
                pStartTime.Name = "start_time";
                pStartTime.ParameterType = (esriGPParameterType.esriGPParameterTypeOptional);
                parameters.Add(pStartTime);

                //Create the End TimeSpan
                IGPParameterEdit3 pEndTime = new GPParameterClass();
                pEndTime.DataType = new GPStringTypeClass();
                pEndTime.Value = new GPStringClass();
                pEndTime.Direction = (esriGPParameterDirection.esriGPParameterDirectionInput);
                pEndTime.DisplayName = "End Time (d.hh:mm:ss)";
                pEndTime.Name = "end_time";
                pEndTime.ParameterType = (esriGPParameterType.esriGPParameterTypeOptional);
                parameters.Add(pEndTime);

                //Create the video playback rate
                IGPParameterEdit3 pVideoPlaybackRateParameter = new GPParameterClass();
                // Both rate parameters are optional longs; blank or invalid values fall back to
                // the defaults in Execute.
                pVideoPlaybackRateParameter.DataType = new GPLongTypeClass();
                pVideoPlaybackRateParameter.Value = new GPLongClass();
                pVideoPlaybackRateParameter.Direction = (esriGPParameterDirection.esriGPParameterDirectionInput);
                pVideoPlaybackRateParameter.DisplayName = "Video Playback Rate";
                pVideoPlaybackRateParameter.Name = "video_playback_rate";
                pVideoPlaybackRateParameter.ParameterType = (esriGPParameterType.esriGPParameterTypeOptional);
                parameters.Add(pVideoPlaybackRateParameter);

                //Create the recording rate parameter
                IGPParameterEdit3 pRecordingInterval = new GPParameterClass();
                pRecordingInterval.DataType = new GPLongTypeClass();
                pRecordingInterval.Value = new GPLongClass();
                pRecordingInterval.Direction = (esriGPParameterDirection.esriGPParameterDirectionInput);
                pRecordingInterval.DisplayName = "Metadata Extraction Rate";
                pRecordingInterval.Name = "metadata_recording_rate";
                pRecordingInterval.ParameterType = (esriGPParameterType.esriGPParameterTypeOptional);
                parameters.Add(pRecordingInterval);

                //Create the feature class parameters for output
                IGPParameterEdit3 platformFCParameter = new GPParameterClass();
                // The three outputs are derived parameters: their values are not entered by the
                // user but are set by UpdateParameters to the workspace path plus the derived
                // class name.
                platformFCParameter.DataType = new DEFeatureClassTypeClass();
                platformFCParameter.Value = new DEFeatureClassClass();
                platformFCParameter.Direction = (esriGPParameterDirection.esriGPParameterDirectionOutput);
                platformFCParameter.ParameterType = (esriGPParameterType.esriGPParameterTypeDerived);
                IGPFeatureSchema platformFCSchema = new GPFeatureSchemaClass();
                IGPSchema Schema = (IGPSchema)platformFCSchema;
                platformFCParameter.Schema = platformFCSchema as IGPSchema;

                platformFCParameter.DisplayName = "Platform";
                platformFCParameter.Name = "output_platform_feature_class";
                parameters.Add(platformFCParameter);

                IGPParameterEdit3 frameCenterFCParameter = new GPParameterClass();
                frameCenterFCParameter.DataType = new DEFeatureClassTypeClass();
                frameCenterFCParameter.Value = new DEFeatureClassClass();
                frameCenterFCParameter.Direction = (esriGPParameterDirection.esriGPParameterDirectionOutput);
                frameCenterFCParameter.ParameterType = (esriGPParameterType.esriGPParameterTypeDerived);
                IGPFeatureSchema frameCenterFCSchema = new GPFeatureSchemaClass();
                Schema = (IGPSchema)frameCenterFCSchema;
                frameCenterFCParameter.Schema = frameCenterFCSchema as IGPSchema;
                frameCenterFCParameter.DisplayName = "Frame Center";
                frameCenterFCParameter.Name = "output_frame_center_feature_class";
                parameters.Add(frameCenterFCParameter);

                IGPParameterEdit3 frameOutlineFCParameter = new GPParameterClass();
                frameOutlineFCParameter.DataType = new DEFeatureClassTypeClass();
                frameOutlineFCParameter.Value = new DEFeatureClassClass();
                frameOutlineFCParameter.Direction = (esriGPParameterDirection.esriGPParameterDirectionOutput);
                frameOutlineFCParameter.ParameterType = (esriGPParameterType.esriGPParameterTypeDerived);
                IGPFeatureSchema frameOutlineFCSchema = new GPFeatureSchemaClass();
                Schema = (IGPSchema)frameOutlineFCSchema;
                frameOutlineFCParameter.Schema = frameOutlineFCSchema as IGPSchema;
                frameOutlineFCParameter.DisplayName = "Frame Outline";
                frameOutlineFCParameter.Name = "output_frame_outline_feature_class";
                parameters.Add(frameOutlineFCParameter);

                return parameters;
            }
        }

        /// <summary>
        /// Order matters: the parameter definitions are loaded if absent, derived values are
        /// refreshed when requested, the built-in validation fills gpMessages, and only then the
        /// custom checks run, because UpdateMessages returns early once an error is already
        /// recorded.
        /// </summary>
        public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            //Set the global parameter array if null
            if (this.parameters == null)
            {
                // First call on this instance: the definitions from ParameterInfo serve as the
                // reference array for InternalValidate.
                this.parameters = ParameterInfo;
            }

            //Check to update any dependencies in parameter values
            if (updateValues)
            {
                // Recomputes the derived output names and normalizes the rate values before they
                // are validated.
                this.UpdateParameters(paramvalues, envMgr);
            }

            //Check the parameter array with the base string array - updates error messages
            IGPMessages gpMessages = gpUtilities.InternalValidate(parameters, paramvalues, updateValues, true, envMgr);

            //Custom validation
            this.UpdateMessages(paramvalues, envMgr, gpMessages);

            // Return gpMessages of errors and warnings from the array of parameters that was passed in.
            return gpMessages;
        }

        /// <summary>
        /// Rewrites parameter values in place: it normalizes the two rate texts and, when the video
        /// path names an existing file, sets the three output parameters to workspace path plus
        /// derived class name. Any exception is turned into an error message, or is ignored when no
        /// messages object has been set yet.
        /// </summary>
        public void UpdateParameters(IArray paramvalues, IGPEnvironmentManager pEnvMgr)
        {
            try
            {
                //Set the global parameter array
                this.parameters = paramvalues;

                //Get the parameter array values to update.
                IGPValue outputWorkspace = gpUtilities.UnpackGPValue(paramvalues.get_Element(workspaceParameterIndex));
                // Each value is unpacked so its text can be read and written directly; the video
                // and workspace texts are the inputs for the names below.
                IGPValue videoPathParameter = gpUtilities.UnpackGPValue(paramvalues.get_Element(videoPathParameterIndex));
                IGPValue platformFCValue =
                    gpUtilities.UnpackGPValue(paramvalues.get_Element(platformFCParameterIndex));
                IGPValue frameCenterFCValue =
                    gpUtilities.UnpackGPValue(paramvalues.get_Element(frameCenterFCParameterIndex));
                IGPValue frameOutlineFCValue =
                    gpUtilities.UnpackGPValue(paramvalues.get_Element(frameOutlineFCParameterIndex));
                IGPValue startTimeParameter = gpUtilities.UnpackGPValue(paramvalues.get_Element(startTimeSpanParameterIndex));
                IGPValue endTimeParameter = gpUtilities.UnpackGPValue(paramvalues.get_Element(endTimeSpanParameterIndex));
                IGPValue recordingIntervalParameter =
                    gpUtilities.UnpackGPValue(paramvalues.get_Element(recordingIntervalIndex));
                IGPValue videoPlaybackRateParameter =
                    gpUtilities.UnpackGPValue(paramvalues.get_Element(videoPlaybackRateIndex));



                //***CHECK RECORDING AND PLAYBACK RATES***
                if (long.TryParse(videoPlaybackRateParameter.GetAsText(), out videoPlaybackRate))
                {
                    // Negative playback rates are replaced with 1 in the parameter; 0 is kept
                    // here, and Execute later raises any value below 1 to 1.
                    if (videoPlaybackRate < 0 || videoPlaybackRate > long.MaxValue)
                    {
                        videoPlaybackRateParameter.SetAsText(defaultVideoPlaybackRate.ToString());
                    }
                    else
                    {
                        videoPlaybackRateParameter.SetAsText(videoPlaybackRate.ToString());
                    }
                }

                // Intervals below 1 are replaced with "1"; a blank value fails to parse and the
                // parameter text is left unchanged.
                if (long.TryParse(recordingIntervalParameter.GetAsText(), out recordingInterval))
                {
                    if (recordingInterval < defaultRecordingInterval || recordingInterval > long.MaxValue)
                    {
                        recordingIntervalParameter.SetAsText(defaultRecordingInterval.ToString());
                    }
                    else
                    {
                        recordingIntervalParameter.SetAsText(recordingInterval.ToString());
                    }
                }

                //***UPDATE RECORDING FEATURS CLASSES***
                if (File.Exists(videoPathParameter.GetAsText()))
                {
                    //String parse for name
                    String pathName = null;
                    // Builds a geodatabase-friendly base name from the file name only, without its
                    // folder.
                    FileInfo videoNameInfo = new FileInfo(videoPathParameter.GetAsText());
                    // Drops the last three characters, then spaces, then every run of
                    // non-alphanumerics; for "My Flight-01.mp4" this gives "My Flight-01." then
                    // "MyFlight-01." then "MyFlight01", the leftover dot being removed by the
                    // regex.
                    pathName = Regex.Replace(videoNameInfo.Name.Remove(videoNameInfo.Name.Length - 3).Replace(" ", string.Empty), "[^0-9a-zA-Z]+", "");
                    // A name that is empty or starts with a digit or underscore gets a leading
                    // underscore, so "01.mp4" becomes "_01".
                    bool isLetter = (pathName.Length > 0 && char.IsLetter(pathName[0]));
                    if (!isLetter)
                        pathName = String.Concat("_", pathName);
                    // Caps the base name at 145 characters before any suffix is added.
                    if (pathName.Length > 145)
                        pathName = pathName.Substring(0, 145);

                    // Shortens the base so base plus suffix fits in 145: a 145-character base
                    // loses 9 characters to 136, and 136 plus "_Platform" is 145.
                    if (pathName.Length + "_Platform".Length > 145)
                    {
                        int lengthToRemove = (pathName.Length + "_Platform".Length) - 145;
                        pathName = pathName.Substring(0, pathName.Length - lengthToRemove);
                    }
                    // The full value is the workspace text, a backslash and the class name;
                    // Execute uses only the bare name.
                    platformFCName = String.Concat(pathName, "_Platform");
                    platformFCValue.SetAsText(String.Concat(outputWorkspace.GetAsText(), "\\", platformFCName));

                    // The shortening is cumulative: a 136-character base is cut to 133 for
                    // "_FrameCenter" and to 132 for "_FrameOutline", so the three names can start
                    // with different prefixes.
                    if (pathName.Length + "_FrameCenter".Length > 145)
                    {
                        int lengthToRemove = (pathName.Length + "_FrameCenter".Length) - 145;
                        pathName = pathName.Substring(0, pathName.Length - lengthToRemove);
                    }
                    frameCenterFCName = String.Concat(pathName, "_FrameCenter");
                    frameCenterFCValue.SetAsText(String.Concat(outputWorkspace.GetAsText(), "\\", frameCenterFCName));

                    if (pathName.Length + "_FrameOutline".Length > 145)
                    {
                        int lengthToRemove = (pathName.Length + "_FrameOutline".Length) - 145;
                        pathName = pathName.Substring(0, pathName.Length - lengthToRemove);
                    }
                    frameOutlineFCName = String.Concat(pathName, "_FrameOutline");
                    frameOutlineFCValue.SetAsText(String.Concat(outputWorkspace.GetAsText(), "\\", frameOutlineFCName));
                }

            }
            catch (Exception ex)
            {
                // Errors go to the messages object set by Execute; during validation before any
                // run, exceptions here are swallowed.
                if (messages != null)
                {
                    messages.AddError(1, "UpdateParameters(): " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Adds format and ordering errors for the start and end times on top of the built-in
        /// validation messages.
        /// </summary>
        public void UpdateMessages(IArray paramvalues, IGPEnvironmentManager pEnvMgr, IGPMessages Messages)
        {
            // If an error has already been found. No need to update messages.
            IGPMessage msgError = Messages as IGPMessage;
            // Returns as soon as the built-in validation has already recorded an error, so these
            // checks run only on otherwise valid input.
            if (msgError.IsError())
                return;

            //Set the global parameter array
            this.parameters = paramvalues;

            //Get the parameter array values to update.
            IGPValue txtValue = null;

            //Check the start and end time formats
            bool isStartTime = false;
            bool isEndTime = false;

            // Stay at zero when the matching string is blank; the isStartTime and isEndTime flags,
            // not these values, decide whether the comparison below runs.
            TimeSpan startSpan = new TimeSpan();
            TimeSpan endSpan = new TimeSpan();
            txtValue = gpUtilities.UnpackGPValue(this.parameters.get_Element(startTimeSpanParameterIndex));
            string startTimeString = txtValue.GetAsText();
            // The day part is required: "0.01:30:00" parses to 1 hour 30 minutes, while "01:30:00"
            // is rejected here even though Execute's TryParse would accept it.
            string[] formatStrings = { "d\\.hh\\:mm\\:ss" };
            if (!string.IsNullOrWhiteSpace(startTimeString))
            {
                // Blank strings are skipped, so an optional time left empty raises no error.
                bool result = TimeSpan.TryParseExact(startTimeString, formatStrings, CultureInfo.InvariantCulture, TimeSpanStyles.None, out startSpan);

                if (result)
                {
                    isStartTime = true;
                }
                else
                {
                    Messages.ReplaceError(startTimeSpanParameterIndex, 0, "Start Time is not in the correct format. (d.hh:mm:ss)");
                    isStartTime = false;
                }
            }

            txtValue = gpUtilities.UnpackGPValue(this.parameters.get_Element(endTimeSpanParameterIndex));
            string endTimeString = txtValue.GetAsText();
            if (!string.IsNullOrWhiteSpace(endTimeString))
            {
                bool result = TimeSpan.TryParseExact(endTimeString, formatStrings, CultureInfo.InvariantCulture, TimeSpanStyles.None, out endSpan);

                if (result)
                {
                    isEndTime = true;
                }
                else
                {
                    Messages.ReplaceError(endTimeSpanParameterIndex, 0, "End Time is not in the correct format. (d.hh:mm:ss)");
                    isEndTime = false;
                }
            }

            //Compare the start and end time
            if (isStartTime)
            {
                if (isEndTime)
                {
                    // Equal times are rejected as well; both parameters get an error so each field
                    // is marked in the dialog.
                    if (startSpan >= endSpan)
                    {
                        Messages.ReplaceError(startTimeSpanParameterIndex, 0, "Start Time must be less than end time.");
                        Messages.ReplaceError(endTimeSpanParameterIndex, 0, "End Time must be greater than start time.");
                    }
                }
            }
        }

        /// <summary>
        /// Runs the extraction: it opens the workspace, loads the video, seeks and plays it, then
        /// repeatedly dequeues metadata items and writes three features per item until the end time
        /// or a cancel. After playback it drains the queue and saves the edits. Every early return
        /// and any exception still reach the finally block, which discards unsaved edits and
        /// releases the player, timer and queue.
        /// </summary>
        public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            // False until the first dequeued item has created the three feature classes;
            // afterwards each item only checks for new fields.
            bool writeGeometryFeature = false;
            this.metadataInfoQueue = null;
            this.metadataInfoCounter = 0;
            // Counts inserts since the last save; it drives the batch saves in both write loops.
            int triggerCommit = 0;
            IVideoItem videoItem = null;

            IWorkspaceEdit2 workspaceEdit = null;
            MasterVideoController masterVideoController = null;

            if (message != null)
            {
                // Kept in the field so helper paths such as UpdateParameters and the drain loop
                // can post messages.
                this.messages = message;
            }

            message.AddMessage(VideoGeprocessingGlobal.VersionMessage);


            try
            {
                IWorkspace workspace = null;
                // The workspace comes from the stored parameter array while every other value
                // below comes from paramvalues.
                IGPValue outputWorkspace = gpUtilities.UnpackGPValue(this.parameters.get_Element(workspaceParameterIndex));

                //Check the workspace
                IDEWorkspace3 dialogWorkspace = (IDEWorkspace3)outputWorkspace;

                // The workspace's factory is created from the ProgID the workspace parameter
                // reports, so local and remote geodatabases each get their own factory.
                Type factoryType = Type.GetTypeFromProgID(dialogWorkspace.WorkspaceFactoryProgID);
                IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);

                //Check to see if the path is a workspace. Return out if it is not
                if (!workspaceFactory.IsWorkspace(outputWorkspace.GetAsText()))
                {
                    // Paths the factory does not recognize as a workspace end the run with a
                    // message and no error.
                    message.AddMessage("The output workspace is invalid. The operation has been cancelled.");
                    return;
                }
                else if (workspaceFactory.WorkspaceType == esriWorkspaceType.esriFileSystemWorkspace)
                {
                    // Folder workspaces are rejected; only local and remote database workspaces
                    // can receive the feature classes.
                    message.AddMessage("Output file system workspaces are not supported. The operation has been cancelled.");
                    return;
                }
                else if (workspaceFactory.WorkspaceType == esriWorkspaceType.esriLocalDatabaseWorkspace)
                {
                    // A local database is opened from its path, but only when the factory reports
                    // that the path holds a workspace.
                    FileNames pNames = new FileNamesClass();
                    pNames.Add(outputWorkspace.GetAsText());
                    if (workspaceFactory.ContainsWorkspace(outputWorkspace.GetAsText(), pNames))
                    {
                        Type pType = Type.GetTypeFromProgID(dialogWorkspace.WorkspaceFactoryProgID);
                        IWorkspaceFactory wsFact = (IWorkspaceFactory)Activator.CreateInstance(pType);
                        workspace = wsFact.OpenFromFile(outputWorkspace.GetAsText(), 0);
                    }
                }
                else if (workspaceFactory.WorkspaceType == esriWorkspaceType.esriRemoteDatabaseWorkspace)
                {
                    FileNames pNames = new FileNamesClass();
                    pNames.Add(outputWorkspace.GetAsText());
                    if (workspaceFactory.ContainsWorkspace(outputWorkspace.GetAsText(), pNames))
                    {
                        Type pType = Type.GetTypeFromProgID(dialogWorkspace.WorkspaceFactoryProgID);
                        IWorkspaceFactory wsFact = (IWorkspaceFactory)Activator.CreateInstance(pType);
                        // Remote databases are opened from the connection properties instead of a
                        // path.
                        workspace = wsFact.Open(dialogWorkspace.ConnectionProperties, 0);
                    }
                }

                // Covers every case where no workspace was opened, including unsupported workspace
                // types and the ContainsWorkspace checks failing.
                if ((workspace == null) || (!workspace.Exists()))
                {
                    message.AddMessage("The output workspace is invalid.  The operation has been cancelled.");
                    return;
                }


                //Check the video file path
                IGPValue videoInputParameter = gpUtilities.UnpackGPValue(paramvalues.get_Element(videoPathParameterIndex));
                string videoPath = videoInputParameter.GetAsText();

                // A supported extension is required; a path without any extension ends the run
                // without a message.
                if (Path.HasExtension(videoPath))
                {
                    var videoExtension = Path.GetExtension(videoPath);

                    //Check for a supported extension type
                    if (!GeneralFunctions.IsVideoTypeSupported(videoExtension))
                    {
                        message.AddMessage(videoInputParameter.GetAsText() +
                            " is not a supported video file type.  Please check the video and try again.");
                        return;
                    }
                }
                else
                {
                    return;
                }

                // The controller builds the playable video item; a null result means the file
                // could not be loaded.
                masterVideoController = new MasterVideoController();
                videoItem = masterVideoController.CreateVideoItemVM(videoInputParameter.GetAsText());

                if (videoItem == null)
                {
                    message.AddMessage(videoInputParameter.GetAsText() +
                        " did not load correctly.  Please check the video and try again.");
                    return;
                }


                // Subscribed before the queue exists; the handler checks the queue for null under
                // the lock, so events raised in between are dropped.
                videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged += MetadataProducer_VideoMetadataChanged;
                metadataInfoQueue = new Queue<MetadataInfo2>();

                //Check the video playback rate.  If not a valid
                //long type, set to the default playback rate.
                IGPValue videoPlaybackRateValue = gpUtilities.UnpackGPValue(paramvalues.get_Element(videoPlaybackRateIndex));
                // Parsed again here rather than reusing the value from UpdateParameters; anything
                // below 1, blank or unparsable becomes 1.
                this.videoPlaybackRate = -1;
                bool isPlaybackRate = long.TryParse(videoPlaybackRateValue.GetAsText(), out videoPlaybackRate);
                if (!isPlaybackRate)
                {
                    videoPlaybackRate = defaultVideoPlaybackRate;
                }
                else if (videoPlaybackRate < defaultVideoPlaybackRate || videoPlaybackRate > long.MaxValue)
                {
                    videoPlaybackRate = defaultVideoPlaybackRate;
                }

                //Check the recording interval.  If not a valid
                //long type, set to the default recording rate.
                IGPValue recordingIntervalValue = gpUtilities.UnpackGPValue(paramvalues.get_Element(recordingIntervalIndex));
                // Same rule for the interval: the handler's modulo needs a value of at least 1,
                // and 1 keeps every event.
                this.recordingInterval = -1;
                Boolean isRecordingInterval = long.TryParse(recordingIntervalValue.GetAsText(), out this.recordingInterval);
                if (!isRecordingInterval || this.recordingInterval < defaultRecordingInterval || this.recordingInterval > long.MaxValue)
                    this.recordingInterval = defaultRecordingInterval;

                //Check the start and end time
                IGPValue startTimeValue = gpUtilities.UnpackGPValue(paramvalues.get_Element(startTimeSpanParameterIndex));
                IGPValue endTimeValue = gpUtilities.UnpackGPValue(paramvalues.get_Element(endTimeSpanParameterIndex));
                //Start with the assumption that the End Time value is greater than or equal to the start time.
                TimeSpan inputEndTimeSpan;
                // A parsed end time is clamped to the range from zero to the video's EndTime;
                // otherwise the video's EndTime is used with its fractional seconds cut off, so an
                // EndTime of 0:10:05.750 becomes 0:10:05.
                if (TimeSpan.TryParse(endTimeValue.GetAsText(), out inputEndTimeSpan))
                {
                    if (inputEndTimeSpan > videoItem.VideoMasterController.VideoPlayerController.EndTime)
                    {
                        inputEndTimeSpan = videoItem.VideoMasterController.VideoPlayerController.EndTime;
                    }
                    else if (inputEndTimeSpan < new TimeSpan(0, 0, 0, 0))
                    {
                        inputEndTimeSpan = new TimeSpan(0, 0, 0, 0);
                    }
                }
                else
                {
                    //Set the input time if the parameter is not set or was invalid
                    inputEndTimeSpan = videoItem.VideoMasterController.VideoPlayerController.EndTime;
                    // Rebuilding from days, hours, minutes and seconds drops the milliseconds, so
                    // the loop ends at the last whole second.
                    inputEndTimeSpan = new TimeSpan(inputEndTimeSpan.Days, inputEndTimeSpan.Hours, inputEndTimeSpan.Minutes, inputEndTimeSpan.Seconds);
                }

                TimeSpan inputStartTimeSpan;
                // A parsed start time is clamped the same way and the player seeks to it before
                // playback; with no valid start time the player is not moved.
                if (TimeSpan.TryParse(startTimeValue.GetAsText(), out inputStartTimeSpan))
                {
                    if (inputStartTimeSpan > videoItem.VideoMasterController.VideoPlayerController.EndTime)
                    {
                        inputStartTimeSpan = videoItem.VideoMasterController.VideoPlayerController.EndTime;
                    }
                    else if (inputStartTimeSpan < new TimeSpan(0, 0, 0, 0))
                    {
                        inputStartTimeSpan = new TimeSpan(0, 0, 0, 0);
                    }

                    //Set the start time
                    videoItem.VideoMasterController.VideoPlayerController.SeekTo(inputStartTimeSpan);
                }
                else
                {
                    //Set the input time if the parameter is not set or was invalid
                    inputStartTimeSpan = videoItem.VideoMasterController.VideoPlayerController.StartTime;
                }

                //Start recording metadata
                bool isCancelled = false;
                // Cancelling is driven by key presses, not clicks, and is read through Continue in
                // the loop below.
                trackcancel.CancelOnKeyPress = true;
                trackcancel.CancelOnClick = false;
                IStepProgressor sp = trackcancel as IStepProgressor;
                sp.MinRange = 0;

                // The range is the whole video's length in seconds, rounded to the nearest integer
                // by Convert.ToInt32, so 605.75 seconds gives 606.
                sp.MaxRange = System.Convert.ToInt32(videoItem.VideoMasterController.VideoPlayerController.EndTime.TotalSeconds);
                sp.Position = 0;
                sp.StepValue = 1;

                //Metadata Info
                MetadataInfo2 metadataInfo = null;
                IFeatureClass platformFeatureClass = null;
                IFeatureClass frameCenterFeatureClass = null;
                IFeatureClass frameOutlineFeatureClass = null;

                // Fires every 60,000 ms and only raises progressTimerElapsed; the loop turns that
                // flag into a message.
                progressTimer = new Timer();
                progressTimer.Elapsed += progressTimer_Elapsed;
                progressTimer.AutoReset = true;
                progressTimer.Interval = 60000;
                progressTimer.Start();

                // Playback starts first and the rate is applied to the running player.
                videoItem.VideoMasterController.VideoPlayerController.Play();

                videoItem.VideoMasterController.VideoPlayerController.Rate = videoPlaybackRate;

                // Opens the first edit session, without undo/redo, before any item is written;
                // later sessions are opened by the batch saves and by AddAdditionalMetadataFields.
                workspaceEdit = (IWorkspaceEdit2)workspace;
                workspaceEdit.StartEditing(false);

                // Polls until the player's elapsed time reaches the chosen end time; the wait
                // between polls is the sleep at the bottom of the loop.
                while (videoItem.VideoMasterController.VideoPlayerController.ElapsedTime.Ticks < inputEndTimeSpan.Ticks)
                {
                    //The user clicks the cancel button
                    if (!trackcancel.Continue())
                    {
                        // Sets isCancelled so the drain step after the loop is skipped, while the
                        // edits written so far are still saved below.
                        isCancelled = true;
                        message.AddMessage("Cancelling...");
                        break;
                    }

                    //Do stuff with the metadata
                    if (metadataInfoQueue.Count > 0)
                    {
                        // Count is read outside the lock; the handler only ever adds items, so an
                        // item counted here is still there when Dequeue runs under the lock.
                        lock (metadataInfoQueueLock)
                            metadataInfo = metadataInfoQueue.Dequeue();

                        if (!writeGeometryFeature)
                        {
                            // The first item decides the schema, but the classes are created only
                            // when none of the three names already exists in the workspace.
                            List<string> featureClassNames = new List<string>()
                            {
                                this.platformFCName,
                                this.frameCenterFCName,
                                this.frameOutlineFCName
                            };
                            List<string> warningMessages = null;

                            //Check to see if the feature classes exist
                            if (DoFeatureClassesExist(featureClassNames, workspace, out warningMessages))
                            {
                                if (warningMessages != null)
                                {
                                    foreach (string warning in warningMessages)
                                    {
                                        this.messages.AddMessage(warning);
                                    }
                                }
                                // Existing classes stop the run as a cancel: one INFO line per
                                // existing class, then this note, and no data is written.
                                message.AddMessage("INFO: Delete the existing feature class(es) from the current file geodatabase or create a new file geodatabase before continuing.");
                                isCancelled = true;
                                break;
                            }
                            message.AddMessage("Creating platform, frame center, and frame outline feature classes.");

                            //Create the schema for the output feature classes
                            this.CreateRecordingFeatureClasses(metadataInfo, workspace, this.platformFCName, this.frameCenterFCName, this.frameOutlineFCName,
                                                                out platformFeatureClass, out frameCenterFeatureClass, out frameOutlineFeatureClass);
                            // The schema comes from the first item's attributes; later items can
                            // only add fields through AddAdditionalMetadataFields, which saves
                            // edits and restarts editing when it changes the schema.
                            writeGeometryFeature = true;

                            message.AddMessage("Extracting metadata...");
                        }
                        else
                        {
                            //Check for new fields
                            this.AddAdditionalMetadataFields(platformFeatureClass, frameCenterFeatureClass, frameOutlineFeatureClass,
                                metadataInfo, workspaceEdit);

                        }
                        // geting a new edit occations
                        if (!((IWorkspaceEdit2)workspace).IsBeingEdited())
                        {
                            ((IWorkspaceEdit2)workspace).StartEditing(false);
                        }

                        //Write UAS features
                        this.WriteFeatures(metadataInfo, platformFeatureClass, VideoRecordingType.Platform, false, videoItem.VideoItemInfo.FormattedSourceUri);
                        // Each item yields three inserts from the same attributes; only the
                        // outline call asks for geometry correction.
                        this.WriteFeatures(metadataInfo, frameCenterFeatureClass, VideoRecordingType.FrameCenter, false, videoItem.VideoItemInfo.FormattedSourceUri);
                        this.WriteFeatures(metadataInfo, frameOutlineFeatureClass, VideoRecordingType.FrameOutline, true, videoItem.VideoItemInfo.FormattedSourceUri);

                        // Counted once per item, not once per feature.
                        metadataInfoCounter++;

                        //Commit to the database every 100 inserts

                        if (triggerCommit == 100)
                        {
                            // Saves and reopens the edit session; because the counter is tested
                            // before it is incremented, the first save happens on the 101st item,
                            // and then every 101 items.
                            workspaceEdit.StopEditing(true);
                            workspaceEdit.StartEditing(false);
                            triggerCommit = 0;
                        }
                        else
                        {
                            triggerCommit++;
                        }
                    }

                    //Display some elapsed time stats
                    String durationString = String.Format("{0} / {1}",
                        videoItem.VideoMasterController.VideoPlayerController.ElapsedTime.ToString("dd\\.hh\\:mm\\:ss\\.ff"),
                        inputEndTimeSpan.ToString("dd\\.hh\\:mm\\:ss\\.ff"));

                    // Shows elapsed against end time, e.g. "00.00:01:30.25 / 00.00:10:05.00",
                    // together with the video's short name.
                    sp.Message = ("Elapsed Time: " + durationString + Environment.NewLine + " " + videoItem.VideoItemInfo.ShortName);

                    //Send a message for every time the progressTimer event is fired.
                    if (progressTimerElapsed)
                    {
                        // Cleared before posting, so another tick during this poll raises the flag
                        // again for the next poll.
                        progressTimerElapsed = false;
                        message.AddMessage("Writing data - Elapsed Time: " + durationString);
                    }

                    //Important to give the thread some sleep so it does not lock the MasterVideoController property
                    System.Threading.Thread.Sleep(25);
                } //End while

                //Stop the video
                videoItem.VideoMasterController.VideoPlayerController.Stop();

                //Update the progressor
                String durationString2 = String.Format("{0} / {1}",
                    inputEndTimeSpan.ToString("dd\\.hh\\:mm\\:ss\\.ff"),
                    inputEndTimeSpan.ToString("dd\\.hh\\:mm\\:ss\\.ff"));

                // Once playback stops, the progress text shows the end time on both sides.
                sp.Message = ("Elapsed Time: " + durationString2 + Environment.NewLine + " " + videoItem.VideoItemInfo.ShortName);

                //Process any remaining items for UAS
                if (metadataInfoQueue.Count > 0 && !isCancelled)
                {
                    // Each poll dequeues at most one item and sleeps 25 ms, so items can still be
                    // waiting; they are written here unless the run was cancelled.
                    this.messages.AddMessage("Writing the remaining " + this.metadataInfoQueue.Count.ToString() + " metadata item(s) to the database...");
                    triggerCommit = 0;
                    while (this.metadataInfoQueue.Count > 0 && !isCancelled)
                    {
                        // Same three writes and batch saves as in the main loop, with the
                        // remaining count reported at each save.
                        lock (metadataInfoQueueLock)
                            metadataInfo = metadataInfoQueue.Dequeue();

                        //Write the features.  Turn on/off what is necessary
                        this.WriteFeatures(metadataInfo, platformFeatureClass, VideoRecordingType.Platform, false, videoItem.VideoItemInfo.FormattedSourceUri);
                        this.WriteFeatures(metadataInfo, frameCenterFeatureClass, VideoRecordingType.FrameCenter, false, videoItem.VideoItemInfo.FormattedSourceUri);
                        this.WriteFeatures(metadataInfo, frameOutlineFeatureClass, VideoRecordingType.FrameOutline, true, videoItem.VideoItemInfo.FormattedSourceUri);

                        metadataInfoCounter++;

                        //Commit to the database every 100 inserts
                        if (triggerCommit == 100)
                        {
                            workspaceEdit.StopEditing(true);
                            workspaceEdit.StartEditing(false);
                            triggerCommit = 0;
                            this.messages.AddMessage(this.metadataInfoQueue.Count.ToString() + " items remaining...");
                        }
                        else
                        {
                            triggerCommit++;
                        }
                    }
                }

                // Normal end: any open edit operation is closed and the session is stopped with
                // edits saved.
                if (workspaceEdit.IsBeingEdited())
                {
                    if (workspaceEdit.IsInEditOperation)
                    {
                        workspaceEdit.StopEditOperation();
                    }
                    workspaceEdit.StopEditing(true);
                }

                if (isCancelled)
                {
                    message.AddMessage("Recording has been cancelled.");
                }
                else
                {
                    message.AddMessage("The metadata recording process is complete.");
                }
                // Reports the number of items, not features, with the workspace path and the three
                // class names.
                message.AddMessage(this.metadataInfoCounter + " metadata items written to " + workspace.PathName + "\\" +
                    this.platformFCName + ", " + this.frameCenterFCName + ", " + this.frameOutlineFCName);

            }
            catch (Exception ex)
            {
                // Any failure becomes an error message; unsaved edits are dealt with in the
                // finally block.
                message.AddError(1, "Execute(): " + ex.Message);
            }
            finally
            {
                if (workspaceEdit != null)
                {
                    if (workspaceEdit.IsBeingEdited())
                    {
                        // Reached when the run ended while still editing, for example after an
                        // exception; StopEditing(false) discards the edits since the last save.
                        workspaceEdit.StopEditing(false);
                        workspaceEdit = null;
                    }
                }

                // Under the lock, so a handler running at the same moment either enqueues before
                // the clear or sees null and drops the event.
                lock (metadataInfoQueueLock)
                {
                    if (metadataInfoQueue != null)
                    {
                        metadataInfoQueue.Clear();
                        metadataInfoQueue = null;
                    }
                }

                if (videoItem != null)
                {
                    // Detaching first keeps the handler from firing for a player that is being
                    // destroyed.
                    videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= MetadataProducer_VideoMetadataChanged;

                    videoItem.VideoMasterController.VideoPlayerController.Stop();
                    videoItem.VideoMasterController.VideoPlayerController.DestroyVideoPlayer();
                    // Removes the item from the controller's list after its player is destroyed.
                    masterVideoController.VideoItems.Remove(videoItem);
                }

                // Set these to null to clean them up.
                platformFCName = null;
                // Cleared so the next run needs UpdateParameters to derive the names again.
                frameOutlineFCName = null;
                frameCenterFCName = null;

                // Stops further ticks and releases the timer created for this run.
                if (progressTimer != null)
                {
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
                //Create the full name object for the tool
                IGPFunctionFactory functionFactory = new VideoFunctionFactory();
                // Asks the video function factory for the name object registered under toolName.
                return (IName)functionFactory.GetFunctionName(this.toolName);
            }
        }

        /// <summary>
        /// No custom renderer for any output.
        /// </summary>
        public object GetRenderer(IGPParameter pParam)
        {
            return null;
        }

        public int HelpContext
        {
            get { return 0; }
        }

        public string HelpFile
        {
            get { return ""; }
        }

        /// <summary>
        /// Returns true only when every gate passes: an unexpired date for restricted builds, a
        /// product license that is either already initialized or available, and the extension code
        /// below for that product. Any exception returns false.
        /// </summary>
        public bool IsLicensed()
        {
            //Initialize the user license.
            try
            {
                //Check license dates for non-GA releases
                if (VideoGeprocessingGlobal.IsLicenseDateRestricted)
                {
                    // Only builds flagged as date-restricted compare the local clock with the
                    // expiration date.
                    DateTime currentDate = DateTime.Now;
                    DateTime expirationDate = VideoGeprocessingGlobal.LicenseExpirationDate;
                    if (currentDate > expirationDate)
                        return false;
                }

                // Creates the license initializer used both to query the initialized product and
                // to probe products and the extension.
                IAoInitialize pAoInit = new AoInitializeClass();
                //Check the product license
                esriLicenseProductCode currentLicense = 0;
                try
                {
                    // Querying the initialized product can throw a COM exception; that is treated
                    // as unlicensed.
                    currentLicense = pAoInit.InitializedProduct();
                }
                catch (COMException)
                {
                    // A COM failure here means no product can be read, so the tool reports itself
                    // unlicensed.
                    return false;
                }

                //Test available licenses
                esriLicenseProductCode availableProductLicense = 0;
                // An already initialized product wins; otherwise Basic, then Standard, then
                // Advanced is probed and the first available is used.
                if (currentLicense != 0)
                {
                    availableProductLicense = currentLicense;
                }
                else if (pAoInit.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeBasic) == esriLicenseStatus.esriLicenseAvailable)
                {
                    // Earlier availability checks take precedence, so Standard and Advanced are
                    // probed only when Basic is unavailable.
                    availableProductLicense = esriLicenseProductCode.esriLicenseProductCodeBasic;
                }
                else if (pAoInit.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeStandard) == esriLicenseStatus.esriLicenseAvailable)
                {
                    availableProductLicense = esriLicenseProductCode.esriLicenseProductCodeStandard;
                }
                else if (pAoInit.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeAdvanced) == esriLicenseStatus.esriLicenseAvailable)
                {
                    availableProductLicense = esriLicenseProductCode.esriLicenseProductCodeAdvanced;
                }

                //If we do not have a valid license.
                if (availableProductLicense == 0)
                {
                    // Zero means neither an initialized product nor any probed product was
                    // available.
                    return false;
                }

                //Extension check.
                esriLicenseStatus extStatus = esriLicenseStatus.esriLicenseUnavailable;

                //Return the status of the extension
                extStatus = pAoInit.IsExtensionCodeAvailable(availableProductLicense, (esriLicenseExtensionCode)68);

                // The extension must be available for the chosen product; any other status makes
                // the tool unlicensed.
                if (extStatus != esriLicenseStatus.esriLicenseAvailable)
                {
                    return false;
                }

                //If we made it this far, the license is available.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This is simply for metadata purposes with geoprocessing.
        /// Any .xml file for a tool has the same name as the class that exposes the IGPFunction2 interface.
        /// </summary>
        public string MetadataFile
        {
            get
            {
                string path;

                // The help XML is looked up next to the running assembly, e.g. a DLL in C:\Tools
                // gives C:\Tools\ExtractMetadataFromVideo.xml.
                string thisAssemblyFile = Assembly.GetExecutingAssembly().Location;
                path = Path.GetDirectoryName(thisAssemblyFile);
                path = Path.Combine(path, metadatafile);

                return path;
            }
        }

        /// <summary>
        /// Null keeps the standard tool dialog.
        /// </summary>
        public UID DialogCLSID
        {
            get { return null; }
        }

        #endregion

        #region Asynchronous Methods

        /// <summary>
        /// Raised by the video's metadata producer for each metadata update; it keeps only every
        /// recordingInterval-th event. With an interval of 2, the first event lifts the counter
        /// from 1 to 2 and is queued, the second lifts it to 3 and is skipped, and the third is
        /// queued.
        /// </summary>
        void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            // The counter is not reset between runs, so which events are kept depends on events
            // from earlier runs of this instance.
            recordIntervalCounter++;
            // The lock pairs with Execute's dequeue and its final clear; a null queue, outside a
            // run, drops the event.
            if ((recordIntervalCounter % recordingInterval) == 0)
                lock (metadataInfoQueueLock)
                    if (metadataInfoQueue != null)
                        metadataInfoQueue.Enqueue(e.MetadataInfo2);
        }

        #endregion

        /// <summary>
        /// Check the metadata item for new fields and write them to the database.
        /// </summary>
        /// <param name="platformFeatureClass"></param>
        /// <param name="frameCenterFeatureClass"></param>
        /// <param name="frameOutlineFeatureClass"></param>
        /// <param name="metadataInfo"></param>
        /// <param name="workspaceEdit"></param>
        private void AddAdditionalMetadataFields(IFeatureClass platformFeatureClass,
            IFeatureClass frameCenterFeatureClass, IFeatureClass frameOutlineFeatureClass,
            MetadataInfo2 metadataInfo, IWorkspaceEdit workspaceEdit)
        {
            // The schema is only touched when at least one of the item's attributes has no
            // matching field in the platform feature class.
            if (metadataInfo.MetadataAttributes.Values.Any(a => platformFeatureClass.Fields.FindField(a.EsriFieldName) == -1))
            {
                //Stop editing
                if (workspaceEdit.IsBeingEdited())
                {
                    // Edits are saved and editing is stopped before the schema changes; editing is
                    // restarted once all fields are added.
                    workspaceEdit.StopEditing(true);
                }

                //Get the additional fields
                foreach (KeyValuePair<MetaDataUID, MetadataAttribute> metadataValue in metadataInfo.MetadataAttributes)
                {
                    // Each attribute's field is built from its SystemType and added to each of the
                    // three classes that lacks it, checked class by class; only the platform class
                    // decides whether this pass runs at all.
                    var fieldName = metadataValue.Value.EsriFieldName;
                    var field = this.CreateMetadataAttributeField(fieldName, metadataValue.Value);

                    // Existing fields are kept as they are; only names that are not found get
                    // added.
                    if (platformFeatureClass.Fields.FindField(fieldName) == -1)
                    {
                        GeneralArcObjectsFunctions.AddFieldToFeatureClass(platformFeatureClass, field);
                    }

                    if (frameCenterFeatureClass.Fields.FindField(fieldName) == -1)
                    {
                        GeneralArcObjectsFunctions.AddFieldToFeatureClass(frameCenterFeatureClass, field);
                    }

                    if (frameOutlineFeatureClass.Fields.FindField(fieldName) == -1)
                    {
                        GeneralArcObjectsFunctions.AddFieldToFeatureClass(frameOutlineFeatureClass, field);
                    }
                }

                //Add fields for extended information always
                FieldClass unixTimeStampField = new FieldClass();
                // Same date field that CreateFieldsFromMetadataInfo adds, re-added to any class
                // that lacks it.
                unixTimeStampField.IFieldEdit2_set_Name(unixTimeStampEsriFieldName);
                unixTimeStampField.IFieldEdit2_set_AliasName(unixTimeStampEsriFieldName);
                unixTimeStampField.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeDate);
                // The length is set on a date field here, while the creation path sets none.
                unixTimeStampField.IFieldEdit2_set_Length(4096);

                if (platformFeatureClass.Fields.FindField(unixTimeStampEsriFieldName) == -1)
                {
                    GeneralArcObjectsFunctions.AddFieldToFeatureClass(platformFeatureClass, (IField)unixTimeStampField);
                }

                if (frameCenterFeatureClass.Fields.FindField(unixTimeStampEsriFieldName) == -1)
                {
                    GeneralArcObjectsFunctions.AddFieldToFeatureClass(frameCenterFeatureClass, (IField)unixTimeStampField);
                }

                if (frameOutlineFeatureClass.Fields.FindField(unixTimeStampEsriFieldName) == -1)
                {
                    GeneralArcObjectsFunctions.AddFieldToFeatureClass(frameOutlineFeatureClass, (IField)unixTimeStampField);
                }

                // Source path field of length 4096, matching the one created with the classes.
                FieldClass videoPathField = new FieldClass();
                videoPathField.IFieldEdit2_set_Name(videoPathFieldName);
                videoPathField.IFieldEdit2_set_AliasName(videoPathFieldName);
                videoPathField.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeString);
                videoPathField.IFieldEdit2_set_Length(4096);

                // Each class is checked separately, so a field missing from only one class is
                // added to that class alone.
                if (platformFeatureClass.Fields.FindField(videoPathFieldName) == -1)
                {
                    GeneralArcObjectsFunctions.AddFieldToFeatureClass(platformFeatureClass, (IField)videoPathField);
                }

                if (frameCenterFeatureClass.Fields.FindField(videoPathFieldName) == -1)
                {
                    GeneralArcObjectsFunctions.AddFieldToFeatureClass(frameCenterFeatureClass, (IField)videoPathField);
                }

                if (frameOutlineFeatureClass.Fields.FindField(videoPathFieldName) == -1)
                {
                    GeneralArcObjectsFunctions.AddFieldToFeatureClass(frameOutlineFeatureClass, (IField)videoPathField);
                }

                //Start editing again
                workspaceEdit.StartEditing(false);
            }

        }

        /// <summary>
        /// assign IFeatureBuffer field values
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="metadataInfo"></param>
        private void AssignFeatureValues(IFeatureBuffer buffer, MetadataInfo2 metadataInfo)
        {
            // Copies every metadata attribute into the buffer field with the same Esri name; an
            // attribute whose write throws is skipped without affecting the others.
            try
            {
                // Reassigned for each attribute; no value carries over between iterations.
                int fieldIndex = -1;
                foreach (var metaValue in metadataInfo.MetadataAttributes)
                {
                    try
                    {
                        // Returns -1 when the class has no such field; a write to that index then
                        // fails and is skipped by the catches below.
                        fieldIndex = buffer.Fields.FindField(metaValue.Value.EsriFieldName);
                        // These six descriptions hold date-time values that are converted from
                        // their text form to a date value before storage; every other attribute is
                        // stored as returned.
                        if (metaValue.Value.Description == "Start_Date_Time" ||
                            metaValue.Value.Description == "Start_Date_Time_UTC" ||
                            metaValue.Value.Description == "Event_Start_Time_UTC" ||
                            metaValue.Value.Description == "Event_Start_Date_Time" ||
                            metaValue.Value.Description == "Event_Start_Date_Time_UTC" ||
                            metaValue.Value.Description == "User_Defined_Time_Stamp")
                        {
                            // The return value is converted through its string form, so the
                            // converter's text parsing decides the stored date.
                            buffer.set_Value(fieldIndex, GeneralArcObjectsFunctions.ConvertToEsriFieldTypeDateFormat(metaValue.Value.ReturnValue.ToString()));
                        }
                        else
                        {
                            buffer.set_Value(fieldIndex, metaValue.Value.ReturnValue);
                        }
                    }
                    catch (ArgumentException)
                    {
                        // All three catches only skip to the next attribute; a failed write never
                        // stops the feature from being inserted.
                        continue;
                    }
                    catch (COMException)
                    {
                        continue;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            catch (Exception)
            {
               
            }
        }

        /// <summary>
        /// Create the feature classes for the various recorded attributes.  This generic method calls specific create method
        /// based on enumeration check.
        /// </summary>
        /// <param name="metadataInfo"></param>
        /// <param name="workspace"></param>
        /// <param name="platformFeatureClass"></param>
        /// <param name="frameCenterFeatureClass"></param>
        /// <param name="frameOutlineFeatureClass"></param>
        private void CreateRecordingFeatureClasses(MetadataInfo2 metadataInfo, IWorkspace workspace,
        String platformFeatureClassName, String frameCenterFeatureClassName, String frameOutlineFeatureClassName,
        out IFeatureClass platformFeatureClass, out IFeatureClass frameCenterFeatureClass, out IFeatureClass frameOutlineFeatureClass)
        {
            //Create the fields based on the metadata.  Use the geometry type Point for the platform and frame center
            //feature classes and Polygon for the frame outline feature class.
            IFields platformFCFields = CreateFieldsFromMetadataInfo(metadataInfo, esriGeometryType.esriGeometryPoint);
            // Both point classes share one field set built from the first item; the validation
            // helper checks the fields against the target workspace and throws when it cannot.
            IFields validatedPlatformFCFields = GeneralArcObjectsFunctions.ValidateFieldsOrException(platformFCFields, workspace);

            // The outline class gets the same attribute fields but a polygon geometry field.
            IFields frameOutlineFCFields = CreateFieldsFromMetadataInfo(metadataInfo, esriGeometryType.esriGeometryPolygon);
            IFields validatedFrameOutlineFCFields = GeneralArcObjectsFunctions.ValidateFieldsOrException(frameOutlineFCFields, workspace);

            // Create a features class for each view type
            IFeatureWorkspace featureWorkspace = ((IFeatureWorkspace)workspace);
            // Simple feature classes with no custom class IDs and an empty configuration keyword,
            // in the workspace's default storage.
            platformFeatureClass = featureWorkspace.CreateFeatureClass(
                platformFeatureClassName,
                validatedPlatformFCFields,//fields
                null,//CLSID
                null,//CLSEXT,
                esriFeatureType.esriFTSimple,
                shapeFieldName,//Field
                string.Empty);

            // The frame-center class reuses the validated platform field set, so it has the same
            // point geometry.
            frameCenterFeatureClass = featureWorkspace.CreateFeatureClass(
                frameCenterFeatureClassName,
                validatedPlatformFCFields,//fields
                null,//CLSID
                null,//CLSEXT,
                esriFeatureType.esriFTSimple,
                shapeFieldName,//Field
                string.Empty);

            // The outline class is the only one created from the polygon field set.
            frameOutlineFeatureClass = featureWorkspace.CreateFeatureClass(
                frameOutlineFeatureClassName,
                validatedFrameOutlineFCFields,//fields
                null,//CLSID
                null,//CLSEXT,
                esriFeatureType.esriFTSimple,
                shapeFieldName,//Field
                string.Empty);
        }

        /// <summary>
        /// Create the fields collection for the feature class.  These are based on
        /// the enumerated values for the metadata.
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="geometryType"></param>
        private IFields CreateFieldsFromMetadataInfo(MetadataInfo2 metadata, esriGeometryType geometryType)
        {
            // Builds the field set in a fixed order: object ID, shape, one field per distinct
            // attribute name, then the text timestamp, date timestamp and source path fields.
            FieldsClass fields = new FieldsClass();

            // The object ID and shape fields use the same names that CreateFeatureClass and the
            // insert paths expect.
            fields.AddField(GeneralArcObjectsFunctions.CreateOIDField(OIDFieldName));
            fields.AddField(GeneralArcObjectsFunctions.CreateGeometryField(shapeFieldName, geometryType));

            //Add known field types
            foreach (var attribute in metadata.MetadataAttributes)
            {
                //UnixTime has to use a different name
                if (attribute.Value.EsriFieldName == unixTimeStampFieldName)
                    continue;

                // Attributes that map to the same Esri name create only one field; the first
                // attribute seen sets its type.
                var fieldName = attribute.Value.EsriFieldName;

                // The duplicate check keeps AddField from receiving the same name twice.
                if (fields.FindField(fieldName) == -1)
                {
                    IField field = CreateMetadataAttributeField(fieldName, attribute.Value);
                    fields.AddField(field);
                }
            }

            //Add fields for additional metadata
            FieldClass unixTimeStampField = new FieldClass();
            // This text field takes the reserved timestamp name, which is why attributes with that
            // name are skipped above; WriteFeatures fills it with the formatted item Timestamp.
            unixTimeStampField.IFieldEdit2_set_Name(unixTimeStampFieldName);
            unixTimeStampField.IFieldEdit2_set_AliasName(unixTimeStampFieldName);
            unixTimeStampField.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeString);
            unixTimeStampField.IFieldEdit2_set_Length(4096);
            fields.AddField(unixTimeStampField);

            //Add fields for additional information
            FieldClass unixTimeStampFieldEsri = new FieldClass();
            // Date field filled by WriteFeatures from the UID_UNIX_TIME_STAMP attribute's value.
            unixTimeStampFieldEsri.IFieldEdit2_set_Name(unixTimeStampEsriFieldName);
            unixTimeStampFieldEsri.IFieldEdit2_set_AliasName(unixTimeStampEsriFieldName);
            unixTimeStampFieldEsri.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeDate);
            fields.AddField(unixTimeStampFieldEsri);

            // Holds the video's formatted source URI for every feature.
            FieldClass videoPathField = new FieldClass();
            videoPathField.IFieldEdit2_set_Name(videoPathFieldName);
            videoPathField.IFieldEdit2_set_AliasName(videoPathFieldName);
            videoPathField.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeString);
            videoPathField.IFieldEdit2_set_Length(4096);
            fields.AddField(videoPathField);

            // The caller validates these fields against the workspace before creating the class.
            return fields;
        }

        /// <summary>
        /// Maps an attribute's .NET type to a geodatabase field type, choosing a type wide enough
        /// for the range: UInt16 (up to 65,535) does not fit a small integer (up to 32,767) and
        /// becomes an integer, and UInt32 (up to 4,294,967,295) exceeds the integer range (up to
        /// 2,147,483,647) and becomes a double. Int64 and UInt64 also become doubles, which cannot
        /// represent every value above 2^53 exactly. GUIDs get a GUID field, other objects a blob,
        /// and anything else a string.
        /// </summary>
        private IField CreateMetadataAttributeField(string fieldName, MetadataAttribute metadataAttribute)
        {
            FieldClass field = new FieldClass();

            field.IFieldEdit2_set_Name(fieldName);
            field.IFieldEdit2_set_AliasName(fieldName);

            switch (Type.GetTypeCode(metadataAttribute.SystemType))
            {
                case TypeCode.String:
                    field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeString);
                    field.IFieldEdit2_set_Length(4096);
                    break;
                // A single character is stored as text of length 1.
                case TypeCode.Char:
                    field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeString);
                    field.IFieldEdit2_set_Length(1);
                    break;
                // Booleans and 8- and 16-bit integers all fit a small integer field.
                case TypeCode.Boolean:
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                    field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeSmallInteger);
                    field.IFieldEdit2_set_Length(5);
                    break;
                case TypeCode.Single:
                    field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeSingle);
                    break;
                case TypeCode.Double:
                case TypeCode.Decimal:
                    field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeDouble);
                    break;
                // UInt16 and Int32 both fit the 32-bit integer field.
                case TypeCode.UInt16:
                case TypeCode.Int32:
                    field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeInteger);
                    field.IFieldEdit2_set_Length(9);
                    break;
                // Unsigned 32-bit and all 64-bit integers are stored as doubles.
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeDouble);
                    break;
                case TypeCode.DateTime:
                    field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeDate);
                    break;
                // Among object types only Guid is recognized; every other object type is stored as
                // a blob.
                case TypeCode.Object:
                    if (metadataAttribute.SystemType == typeof(Guid))
                    {
                        field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeGUID);
                    }
                    else
                    {
                        field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeBlob);
                    }
                    break;
                // Empty type codes and any unlisted type code fall back to a string field with no
                // length set.
                case TypeCode.Empty:
                default:
                    field.IFieldEdit2_set_Type(esriFieldType.esriFieldTypeString);
                    break;
            }

            return field;
        }

        /// <summary>
        /// Checks every name rather than stopping at the first match, so the caller can report each
        /// existing class; returns true when at least one exists.
        /// </summary>
        private bool DoFeatureClassesExist(List<string> featureClassNames, IWorkspace workspace, out List<string> warningMessages)
        {
            IFeatureWorkspace pFWS = (IFeatureWorkspace)workspace;

            bool retValue = false;

            warningMessages = new List<string>();
            foreach (string featureClassName in featureClassNames)
            {
                // Each existing class adds one INFO line naming the class and the workspace path.
                if (GeneralArcObjectsFunctions.IsFeatureClassInWorkspace(featureClassName, workspace))
                {
                    warningMessages.Add("INFO: " + featureClassName +
                        " already exists in " + workspace.PathName + ".");
                    retValue = true;
                }
            }

            // Returns whether any name matched; the list can be non-empty only when the result is
            // true.
            if (retValue)
                return true;
            else
                return false;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread; the handler only sets a flag
        /// that the Execute loop reads and clears.
        /// </summary>
        private void progressTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            progressTimerElapsed = true;
        }

        /// <summary>
        /// Inserts one feature for an item into one class; does nothing when the item or the class
        /// is null, for example when the classes were never created.
        /// </summary>
        private void WriteFeatures(MetadataInfo2 metadataInfo, IFeatureClass featureClass, VideoRecordingType featureClassArchiveType, bool correctGeometry, string videoPath)
        {
            if (metadataInfo == null)
                return;

            if (featureClass == null)
                return;

            // The releaser frees the insert cursor and the buffer when the using block ends.
            using (ComReleaser comReleaser = new ComReleaser())
            {
                // A buffered insert cursor is opened per call, and the flush at the end writes the
                // single feature immediately.
                IFeatureCursor featureCursor = featureClass.Insert(true);
                comReleaser.ManageLifetime(featureCursor);
                IFeatureBuffer featureBuffer = featureClass.CreateFeatureBuffer();
                comReleaser.ManageLifetime(featureBuffer);

                // The item supplies the geometry for each class type: the camera point, the
                // frame-center point, or the frame-outline polygon.
                switch (featureClassArchiveType)
                {
                    case VideoRecordingType.Platform:
                        featureBuffer.Shape = metadataInfo.CreateCameraPointGeometry();
                        break;
                    case VideoRecordingType.FrameCenter:
                        featureBuffer.Shape = metadataInfo.CreateFrameCenterPointGeometry();
                        break;
                    case VideoRecordingType.FrameOutline:
                        var testGeometry = metadataInfo.CreateFrameOutlinePolygonGeometry(correctGeometry);
                        var polygonGeom = (IPolygon)testGeometry;
                        var polygonGeomPts = polygonGeom as IPointCollection4;
                        // The outline shape is set only when the polygon has exactly 5 points, for
                        // example four corners with the first point repeated to close the ring;
                        // otherwise the feature is inserted without a shape.
                        if (polygonGeomPts != null && polygonGeomPts.PointCount == 5)
                        {
                            featureBuffer.Shape = testGeometry;
                        }
                        break;
                }

                //Assign values
                AssignFeatureValues(featureBuffer, metadataInfo);

                // Written after the attribute copy, so the formatted timestamp replaces any
                // attribute value written to the same text field.
                if (metadataInfo.Timestamp.HasValue)
                {
                    int findfield = featureClass.Fields.FindField(unixTimeStampFieldName);
                    if (findfield != -1)
                    {
                        featureBuffer.set_Value(findfield, metadataInfo.Timestamp.Value.ToString(unixTimeStampMISBFormatting));
                    }
                }

                // The date field is filled only when the item has a Timestamp and a
                // UID_UNIX_TIME_STAMP attribute; the attribute's Value is passed as its string
                // form.
                if (metadataInfo.Timestamp != null)
                {
                    int unixFindField = featureClass.Fields.FindField(unixTimeStampEsriFieldName);
                    if (unixFindField != -1)
                    {
                        MetadataAttribute translatedDateTime = null;

                        // TryGetValue leaves translatedDateTime null when the attribute is absent,
                        // which skips the write.
                        metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_UNIX_TIME_STAMP, out translatedDateTime);

                        if (translatedDateTime != null)
                        {
                            featureBuffer.set_Value(unixFindField, (translatedDateTime.Value).ToString());
                        }
                    }
                }

                //Store the video path
                var videoPathfield = featureClass.Fields.FindField(videoPathFieldName);
                // Every class built by this code has the path field, but the lookup keeps the
                // write from failing on a class without it.
                if (videoPathfield != -1)
                {
                    featureBuffer.set_Value(videoPathfield, videoPath);
                }

                //Insert value into the features
                featureCursor.InsertFeature(featureBuffer);
                // Flushing after each insert sends the feature to the workspace immediately; the
                // batch saves in Execute decide when the edits are saved.
                featureCursor.Flush();
            }
        }
    }
}
