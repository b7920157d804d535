/*
 * Implements a geoprocessing tool that plays a video, records the four ground-corner coordinates
 * carried in its metadata, picks frames spaced so that consecutive footprints overlap by a
 * requested percent, and saves those frames as JPG or TIFF with their metadata. Execute drives the
 * run. A metadata-changed event handler enqueues records under a lock while the player runs fast,
 * and Execute dequeues them into a temporary text file. The corners are read back and passed to
 * OverlapStudy, which fills the list of frame offsets to keep. Each kept offset is then sought,
 * saved, and described either in a CSV file or in EXIF tags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Controller;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Events;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions;
using ESRI.ArcGIS.Video.IntegrationGeoprocessing.Controller;
using ESRI.ArcGIS.esriSystem;
using System.Reflection;

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    /// <summary>
    /// As an IGPFunction2, the order in which ParameterInfo adds parameters defines the positions
    /// read through the index constants below. Validate, UpdateParameters and UpdateMessages share
    /// the _parameters field, and Execute keeps its per-run state in the private fields.
    /// </summary>
    public class ExtractVideoFramesForOrthomosaic : IGPFunction2
    {
        #region Variables
        #region Private Constants
        private const string ToolDisplayName = "Extract Video Frames for Orthomosaic";
        /// <summary>
        /// Besides being the tool's name, this is the key that FullName passes to
        /// VideoFunctionFactory.GetFunctionName.
        /// </summary>
        private const string ToolName = "ExtractVideoFramesForOrthomosaic";
        /// <summary>
        /// MetadataFile joins this name to the folder of the executing assembly, so the XML file
        /// has to sit beside the assembly.
        /// </summary>
        private const string MetadataFileName = "ExtractVideoFramesForOrthomosaic.xml";

        // returns the parameter location based on the order
        // these constants are used inside the execute method
        private const int VideoPathParameterIndex = 0;
        /// <summary>
        /// Each value must match the position at which ParameterInfo adds that parameter.
        /// UpdateMessages also reads positions 4 and 5 through these constants, so reordering
        /// ParameterInfo without changing them makes every get_Element lookup read the wrong
        /// parameter.
        /// </summary>
        private const int OutputImageAndMetadataDirectoryParameterIndex = 1;
        private const int PercentOverlapParameterIndex = 2;
        private const int OutputImageTypeParameterIndex = 3;
        private const int OutputMetadataTypeParameterIndex = 4;
        private const int FocalLengthParameterIndex = 5;

        /// <summary>
        /// These strings serve both as the coded values of the Image Type parameter and as what
        /// WriteVideoMetadata compares _outputImageType against. Changing one side without the
        /// other means neither image branch runs.
        /// </summary>
        private const string JpgImageType = "JPG";
        private const string TiffImageType = "TIFF";

        /// <summary>
        /// These are extensions without a leading dot, because the file-name builder already ends
        /// the name part with a dot. WriteExifData also searches the decoder's codec extension text
        /// for JpgImageExtension.
        /// </summary>
        private const string JpgImageExtension = "jpg";
        private const string TiffImageExtension = "tif";

        /// <summary>
        /// These are the coded values of the Metadata Type parameter. They are compared with
        /// _outputMetadataType in WriteVideoMetadata and with the parameter text in UpdateMessages.
        /// </summary>
        private const string CsvMetadataType = "CSV";
        private const string ExifMetadataType = "EXIF";

        private const string OrthoImageNameField = "ImageName";

        /// <summary>
        /// These letters are written as the GPS latitude and longitude reference tags.
        /// WriteExifData stores only the magnitude of a coordinate and picks S or W when the
        /// decimal value is negative.
        /// </summary>
        private const string NorthHemisphere = "N";
        private const string SouthHemisphere = "S";
        private const string EastHemisphere = "E";
        private const string WestHemisphere = "W";

        /// <summary>
        /// This is the reference value for the image direction tag. WriteExifData writes
        /// TrueDirection next to the platform heading.
        /// </summary>
        private const string MagneticDirection = "M";
        private const string TrueDirection = "T";

        /// <summary>
        /// This is the altitude reference. WriteExifData chooses BelowMeanSeaLevel for a negative
        /// sensor altitude and AboveMeanSeaLevel otherwise, then stores a single byte of it.
        /// </summary>
        private const Int32 AboveMeanSeaLevel = 0;
        private const Int32 BelowMeanSeaLevel = 1;
        #endregion

        #region Private Variables
        /// <summary>
        /// This flag is true only while Execute plays the video to collect corners. The metadata
        /// event handler enqueues records only while it is set, so the SeekTo calls made later
        /// during frame saving add nothing to the queue.
        /// </summary>
        private bool _isBuildingTempFile;
        /// <summary>
        /// Set by any loop in Execute that sees TrackCancel report a cancel. It ends the
        /// leftover-queue loop and suppresses the final summary messages; later phases also call
        /// TrackCancel.Continue() themselves.
        /// </summary>
        private bool _isProcessCanceled;

        /// <summary>
        /// Both values are assigned from the parameters in Execute and read by WriteVideoMetadata,
        /// so Execute must set them before any frame is saved.
        /// </summary>
        private string _outputImageType = String.Empty;
        private string _outputMetadataType = String.Empty;

        /// <summary>
        /// Parameter array used as the validation template. Validate seeds it from ParameterInfo
        /// when it is null, and UpdateParameters and UpdateMessages replace it with the current
        /// values.
        /// </summary>
        private IArray _parameters;
        /// <summary>
        /// Kept so the event handler, the catch blocks and ParameterInfo can report errors. It
        /// stays null until Execute receives a non-null message object.
        /// </summary>
        private IGPMessages _messages;
        private IGPUtilities _gpUtilities;
        private IVideoItem _videoItem;
        /// <summary>
        /// IsLicensed fills this with the product code it settles on, then uses it to ask whether
        /// the 3D Analyst extension is available for that product.
        /// </summary>
        private esriLicenseProductCode _esriProdCode;
        /// <summary>
        /// Starts as the folder the user picked. Execute then replaces it with a new per-video
        /// subfolder, which receives the images and the CSV file and is the target of the sidecar
        /// cleanup.
        /// </summary>
        private DirectoryInfo _outputImageAndMetadataDirectory;
        /// <summary>
        /// Shared between the metadata event handler, which enqueues, and Execute's loops, which
        /// dequeue. Both sides lock on the queue object itself.
        /// </summary>
        private Queue<MetadataInfo2> metadataInfoQueue;
        #endregion

        #region Public Constructor
        public ExtractVideoFramesForOrthomosaic()
        {
            // The GPUtilities object unpacks parameter values and runs internal validation for
            // Execute, UpdateMessages and Validate, so one instance serves the tool for its
            // lifetime.
            _gpUtilities = new GPUtilitiesClass();
        }
        #endregion
        #endregion

        #region Public Properties
        public UID DialogCLSID
        {
            get { return null; }
        }

        public string DisplayName
        {
            get { return ToolDisplayName; }
        }

        /// <summary>
        /// Runs the tool in four phases: validate the parameters, collect frame corners into a temp
        /// file while the video plays fast, choose frame offsets with OverlapStudy, then seek to
        /// each chosen offset and save the image and its metadata. Any exception becomes a tool
        /// error through _messages. When _videoItem is set, the finally block detaches the handler
        /// and shuts the player down, even after an early return.
        /// </summary>
        public void Execute(IArray paramvalues, ITrackCancel TrackCancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            MasterVideoController videoPlayerMasterController = null;
            try
            {
                // When message is null, _messages keeps whatever it held before. The event handler
                // and the catch block report only through _messages.
                if (message != null)
                {
                    _messages = message;
                }

                #region Messages and Validation
                // advertising the version
                message.AddMessage(VideoGeprocessingGlobal.VersionMessage);
                // First we need to unpack the values from the parameters array. This is done by using the GPUtilities object to access specific IGPParameters and return
                // the actual value. This helps us extract values from the parameter array based on their position.
                IGPValue videoValue = _gpUtilities.UnpackGPValue(paramvalues.get_Element(VideoPathParameterIndex));

                // get the path selected from the video value
                string videoPath = videoValue.GetAsText();
                string videoExtension;
                // A path without an extension is rejected outright. A path with one must also have
                // a type that GeneralFunctions accepts, for example the ".mp4" of "flight.mp4".
                if (Path.HasExtension(videoPath))
                {
                    // get the data source extension used for file validation
                    videoExtension = Path.GetExtension(videoPath);
                    // check to make sure that the video type is supported
                    if (!CommonGeoprocessing.Functions.GeneralFunctions.IsVideoTypeSupported(videoExtension))
                    {
                        message.AddError(1, videoValue.GetAsText() + " is not a supported video file type.  Please check the path and try again.");
                        return;
                    }
                }
                else
                {
                    message.AddError(1, "The Input Video File parameter is invalid. Please check the path and try again.");
                    return;
                }

                // get the output image and metadata directory parameter
                IGPValue outputImageAndMetadataDirectoryValue = _gpUtilities.UnpackGPValue(paramvalues.get_Element(OutputImageAndMetadataDirectoryParameterIndex));
                string outputImageAndMetadataDirectoryPath = outputImageAndMetadataDirectoryValue.GetAsText();

                // The directory must already exist. The tool creates a subfolder inside it rather
                // than writing into it directly.
                if (String.IsNullOrEmpty(outputImageAndMetadataDirectoryPath) || outputImageAndMetadataDirectoryPath.Length == 0 || !Directory.Exists(outputImageAndMetadataDirectoryPath))
                {
                    message.AddError(1, "The Output Image and Metadata Directory parameter is invalid.  Please check the path and try again.");
                    return;
                }
                _outputImageAndMetadataDirectory = new DirectoryInfo(outputImageAndMetadataDirectoryPath);

                IGPValue outputImageTypeValue = _gpUtilities.UnpackGPValue(paramvalues.get_Element(OutputImageTypeParameterIndex));
                _outputImageType = outputImageTypeValue.GetAsText();

                IGPValue outputMetadataTypeValue = _gpUtilities.UnpackGPValue(paramvalues.get_Element(OutputMetadataTypeParameterIndex));
                _outputMetadataType = outputMetadataTypeValue.GetAsText();

                // check that the number is numeric -- it has been confirmed that it is in between the two number ranges in the parameter list
                // confirm the parameter value is numeric
                IGPValue percentOverlapValue = _gpUtilities.UnpackGPValue(paramvalues.get_Element(PercentOverlapParameterIndex));
                // The overlap is read as a percent and divided by 100 before it reaches
                // OverlapStudy, so 60 becomes 0.6. Only the parameter domain bounds the value;
                // here it only has to parse as a number.
                double overlap;
                if (!double.TryParse(percentOverlapValue.GetAsText(), out overlap))
                {
                    message.AddError(1, "The Image overlap Percent parameter is invalid.  Please check the value and try again.");
                    return;
                }

                IGPValue focalLengthValue = _gpUtilities.UnpackGPValue(paramvalues.get_Element(FocalLengthParameterIndex));
                // A value of -1 means no focal length. An empty or non-numeric entry leaves it at
                // -1, and WriteExifData writes a user focal length only when it is greater than
                // zero.
                double userDefinedFocalLength = -1;
                if (!double.TryParse(focalLengthValue.GetAsText(), out userDefinedFocalLength))
                {
                    userDefinedFocalLength = -1;
                }

                #endregion

                // load the video
                videoPlayerMasterController = new MasterVideoController();
                // A null item is treated as a load failure. After this point _videoItem drives
                // every play, seek and frame save below.
                _videoItem = videoPlayerMasterController.CreateVideoItemVM(videoValue.GetAsText());
                if (_videoItem == null)
                {
                    message.AddError(1, "Unable to load " + videoValue.GetAsText() + ". Please check the video and try again.");
                    return;
                }

                // create a unique output directory for this video
                string outputDirectoryPath = _outputImageAndMetadataDirectory.FullName + "\\" + _videoItem.VideoItemInfo.ShortName;
                // The CSV name is the short name plus ".csv", with invalid file-name characters
                // replaced by "_". It doubles as the folder stem above and is passed to
                // WriteVideoMetadata for every frame.
                string csvFileName = (_videoItem.VideoItemInfo.ShortName + ".csv").MakeValidFileName("_");
                int directoryIndex = 0;
                while (Directory.Exists(outputDirectoryPath))
                {
                    directoryIndex++;
                    outputDirectoryPath = _outputImageAndMetadataDirectory.FullName + "\\" + Path.GetFileNameWithoutExtension(csvFileName) + "_" + directoryIndex.ToString();
                }
                if (!outputDirectoryPath.IsValidPathName())
                {
                    outputDirectoryPath = outputDirectoryPath.MakeValidPathName("_");
                }
                // From here on, _outputImageAndMetadataDirectory points at the new subfolder, so
                // every image, the CSV file and the final sidecar cleanup use it.
                _outputImageAndMetadataDirectory = Directory.CreateDirectory(outputDirectoryPath);

                // The handler is attached before playback starts so that records from the first
                // frames reach the queue. The finally block detaches it.
                _videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged += MetadataProducer_VideoMetadataChanged;
                metadataInfoQueue = new Queue<MetadataInfo2>();

                IVideoPlayerController videoPlayerController = _videoItem.VideoMasterController.VideoPlayerController;

                // With these flags, a key press or a click can cancel the run. Every loop below
                // checks for that through TrackCancel.Continue().
                TrackCancel.CancelOnKeyPress = true;
                TrackCancel.CancelOnClick = true;
                // The same TrackCancel object is cast to its step progressor. It stays hidden
                // while corners are collected and is shown with a step range only once the
                // selected frame count is known.
                IStepProgressor stepProgressor = (IStepProgressor)TrackCancel;
                // The escaped format "dd\.hh\:mm\:ss" prints days, hours, minutes and seconds, so
                // an 83-minute video shows as 00.01:23:00.
                stepProgressor.Message = "Processing video metadata: 00.00:00.00 of " + videoPlayerController.EndTime.ToString("dd\\.hh\\:mm\\:ss");
                stepProgressor.Hide();

                // create the temp file holding the frame corners
                string tempCoordsFilePath = String.Empty;
                // A randomly named folder under the system temp path holds temp_coords.txt. The
                // file is created empty up front so that the first call to
                // WriteVideoMetadataToTempFile can open it for reading. The whole folder is
                // deleted near the end of Execute.
                string tempDirectoryPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
                using (FileStream tempFileStream = File.Create(tempDirectoryPath + "\\temp_coords.txt"))
                {
                    tempCoordsFilePath = tempDirectoryPath + "\\temp_coords.txt";
                    tempFileStream.Close();
                }

                // play the video fast to collect the metadata
                _isBuildingTempFile = true;
                // The collection flag was set just before Play so the handler enqueues from the
                // first frame. Playback then runs at rate 15, because this phase consumes only the
                // metadata records, not the pictures.
                _videoItem.VideoMasterController.VideoPlayerController.Play();
                _videoItem.VideoMasterController.VideoPlayerController.Rate = 15;

                int messageCounter = 0;
                const int messageInterval = 1000;
                // Loops until the player's elapsed time reaches its end time, dequeuing at most
                // one record per pass and writing it to the temp file. The lock covers only the
                // dequeue, so the handler is not blocked during the file write.
                while (videoPlayerController.ElapsedTime.Ticks < videoPlayerController.EndTime.Ticks)
                {
                    if (!TrackCancel.Continue())
                    {
                        _isProcessCanceled = true;
                        message.AddMessage("Cancelling...");
                        break;
                    }

                    MetadataInfo2 queuedMetadataInfo = null;
                    lock (metadataInfoQueue)
                    {
                        if (metadataInfoQueue.Count > 0)
                        {
                            queuedMetadataInfo = metadataInfoQueue.Dequeue();
                        }
                    }
                    if (queuedMetadataInfo != null)
                    {
                        WriteVideoMetadataToTempFile(queuedMetadataInfo, tempCoordsFilePath);
                    }

                    // The progress text is refreshed once every 1001 passes, not on a timer.
                    // messageCounter counts passes, including passes that found the queue empty.
                    if (messageCounter >= messageInterval)
                    {
                        stepProgressor.Message = "Parsing video metadata: " + videoPlayerController.ElapsedTime.ToString("dd\\.hh\\:mm\\:ss") + " of " + videoPlayerController.EndTime.ToString("dd\\.hh\\:mm\\:ss");
                        messageCounter = 0;
                    }
                    else
                    {
                        messageCounter++;
                    }
                }

                // write the metadata left in the queue
                stepProgressor.Message = "Processing metadata...";
                // Writes records still queued after the player reached its end. This loop is
                // skipped once a cancel has been seen.
                while (metadataInfoQueue.Count != 0 && !_isProcessCanceled)
                {
                    if (!TrackCancel.Continue())
                    {
                        _isProcessCanceled = true;
                        message.AddMessage("Cancelling...");
                        break;
                    }

                    MetadataInfo2 queuedMetadataInfo = null;
                    lock (metadataInfoQueue)
                    {
                        if (metadataInfoQueue.Count > 0)
                        {
                            queuedMetadataInfo = metadataInfoQueue.Dequeue();
                        }
                    }
                    if (queuedMetadataInfo != null)
                    {
                        WriteVideoMetadataToTempFile(queuedMetadataInfo, tempCoordsFilePath);
                    }
                }
                // Clearing the flag stops further enqueuing before the seeks below, which would
                // otherwise refill the queue with records from arbitrary positions.
                _isBuildingTempFile = false;

                // read the frame corners back and find the frames with the requested overlap
                List<double> lonList = new List<double>();
                // lonList and latList receive four entries per frame, in the order the corners
                // were written. frameTimes receives one entry for each frame after the first.
                List<double> latList = new List<double>();
                List<TimeSpan> frameTimes = new List<TimeSpan>();
                List<TimeSpan> selectedFrameTimes = new List<TimeSpan>();
                if (TrackCancel.Continue())
                {
                    // The temp file holds five-line blocks: an elapsed time, then four two-field
                    // corner lines. The first field of each corner line goes to lonList and the
                    // second to latList. Each later time line is stored relative to the first
                    // time, so frameTimes[k] is the offset of frame k+1 from frame 0. An empty
                    // file leaves every list empty.
                    using (StreamReader reader = new StreamReader(File.Open(tempCoordsFilePath, FileMode.Open)))
                    {
                        char[] separator = new char[] { ',' };
                        TimeSpan startTime = default(TimeSpan);
                        TimeSpan frameTime = default(TimeSpan);
                        string line = reader.ReadLine();
                        TimeSpan.TryParse(line, out startTime);
                        while (line != null)
                        {
                            // Exactly four corner lines follow each time line, because
                            // WriteVideoMetadataToTempFile writes a block only for records with
                            // four corners. That keeps this loop aligned with the blocks.
                            for (int corner = 0; corner < 4; corner++)
                            {
                                line = reader.ReadLine();
                                string[] values = line.Split(separator);
                                lonList.Add(double.Parse(values[0]));
                                latList.Add(double.Parse(values[1]));
                            }

                            line = reader.ReadLine();
                            if (line != null)
                            {
                                TimeSpan.TryParse(line, out frameTime);
                                frameTimes.Add(frameTime - startTime);
                            }
                        }
                        reader.Close();
                    }

                    // OverlapStudy appends to the empty selectedFrameTimes list, starting with
                    // offset zero for the first frame.
                    OverlapStudy(lonList, latList, overlap / 100, frameTimes, ref selectedFrameTimes);
                    message.AddMessage("Finding frames with " + overlap.ToString() + " percent overlap...");
                }

                // save the selected frames
                int savedImageCount = 0;
                // The progressor is reset to one step per selected frame and shown. After each
                // frame, Position is set to the loop index.
                if (TrackCancel.Continue())
                {
                    stepProgressor.Position = 0;
                    stepProgressor.MinRange = 0;
                    stepProgressor.MaxRange = selectedFrameTimes.Count;
                    stepProgressor.Show();
                    for (int frameIndex = 0; frameIndex < selectedFrameTimes.Count; frameIndex++)
                    {
                        if (!TrackCancel.Continue())
                        {
                            _isProcessCanceled = true;
                            message.AddMessage("Canceling...");
                            break;
                        }

                        // The seek positions the player so that both CurrentMetadataInfo and the
                        // saved frame belong to the selected offset. The same offset is also
                        // written to the CSV as the elapsed video time.
                        _videoItem.VideoMasterController.VideoPlayerController.SeekTo(selectedFrameTimes[frameIndex], true);
                        MetadataInfo2 currentMetadataInfo = _videoItem.VideoMasterController.MetadataProducer.CurrentMetadataInfo;
                        // WriteVideoMetadata returns false when an image with the same name
                        // already exists, so savedImageCount counts only newly written images. Two
                        // selected frames that produce the same file name yield one image.
                        if (WriteVideoMetadata(currentMetadataInfo, csvFileName, selectedFrameTimes[frameIndex], _videoItem.VideoItemInfo.FormattedSourceUri, false, userDefinedFocalLength))
                        {
                            savedImageCount++;
                        }

                        stepProgressor.Message = "Processed " + savedImageCount.ToString() + " images.";
                        stepProgressor.Position = frameIndex;
                    }
                }

                // This also runs after a cancel, since each cancel check only breaks out of its
                // own loop.
                message.AddMessage("Removing temp files...");
                if (Directory.Exists(tempDirectoryPath))
                {
                    Directory.Delete(tempDirectoryPath, true);
                }

                // Deletes .tfw, .ovr and .xml files from the output subfolder. Files with other
                // extensions, such as the images and the CSV file, stay in place.
                if (_outputImageAndMetadataDirectory != null && _outputImageAndMetadataDirectory.Exists)
                {
                    CommonGeoprocessing.Functions.GeneralFunctions.DeleteFiles(_outputImageAndMetadataDirectory, new string[] { ".tfw", ".ovr", ".xml" });
                }

                // After a cancel the summary is skipped, although the images saved before the
                // cancel remain on disk.
                if (!_isProcessCanceled)
                {
                    message.AddMessage(savedImageCount.ToString() + " images saved at " + overlap.ToString() + " percent overlap.");
                    message.AddMessage("For results go to " + _outputImageAndMetadataDirectory.FullName + ".");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one rethrown from WriteVideoMetadata or raised in
                // OverlapStudy, becomes error code 1 on the tool messages. The temp-folder cleanup
                // above is skipped in that case, but the finally block still runs.
                if (_messages != null)
                {
                    _messages.AddError(1, ex.Message);
                }
            }
            finally
            {
                if (_videoItem != null)
                {
                    // Remove event
                    _videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= MetadataProducer_VideoMetadataChanged;
                    // Stop the player -- ensure ActiveX control not keeping file lock
                    _videoItem.VideoMasterController.VideoPlayerController.Stop();
                    _videoItem.VideoMasterController.VideoPlayerController.DestroyVideoPlayer();
                    // Remove the video item from the player controller
                    // Note: The video item in the player controller might have already been removed.
                    //       However, in some case when the tool is canceled, the items in the player controller has not been removed yet. In this case we need to remove it explicitly.
                    if (videoPlayerMasterController != null)
                    {
                        videoPlayerMasterController.VideoItems.Remove(_videoItem);
                    }
                }
            }
        }

        public ESRI.ArcGIS.esriSystem.IName FullName
        {
            get
            {
                // A new VideoFunctionFactory is created on each read, and it is asked for the name
                // registered under ToolName.
                IGPFunctionFactory functionFactory = new VideoFunctionFactory();
                return (IName)functionFactory.GetFunctionName(ToolName);
            }
        }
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
        /// Returns false in any of these cases: a date-restricted build is past its expiration
        /// date, InitializedProduct throws a COMException, no product code is initialized or
        /// available, or the 3D Analyst extension is unavailable for the chosen product.
        /// </summary>
        public bool IsLicensed()
        {
            #region License Date Constraint
            bool isPublicBeta = VideoGeprocessingGlobal.IsLicenseDateRestricted;
            if (isPublicBeta)
            {
                var dateTimeNow = DateTime.Now;
                var expirationDate = VideoGeprocessingGlobal.LicenseExpirationDate;
                if (dateTimeNow > expirationDate)
                {
                    return false;
                }
            }

            #endregion

            IAoInitialize aoInitialize = new AoInitializeClass();

            // When no product is initialized, the levels are tried in the order Basic, Standard,
            // Advanced, and the first available one is kept in _esriProdCode for the extension
            // check.
            esriLicenseProductCode licenseProductCode = default(esriLicenseProductCode);
            try
            {
                licenseProductCode = aoInitialize.InitializedProduct();
            }
            catch (COMException)
            {
                return false;
            }

            _esriProdCode = new esriLicenseProductCode();
            if (licenseProductCode != default(esriLicenseProductCode))
            {
                _esriProdCode = licenseProductCode;
            }
            else if (aoInitialize.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeBasic) == esriLicenseStatus.esriLicenseAvailable)
            {
                _esriProdCode = esriLicenseProductCode.esriLicenseProductCodeBasic;
            }
            else if (aoInitialize.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeStandard) == esriLicenseStatus.esriLicenseAvailable)
            {
                _esriProdCode = esriLicenseProductCode.esriLicenseProductCodeStandard;
            }
            else if (aoInitialize.IsProductCodeAvailable(esriLicenseProductCode.esriLicenseProductCodeAdvanced) == esriLicenseStatus.esriLicenseAvailable)
            {
                _esriProdCode = esriLicenseProductCode.esriLicenseProductCodeAdvanced;
            }

            if (_esriProdCode == default(esriLicenseProductCode))
            {
                return false;
            }

            esriLicenseStatus licenseStatus = esriLicenseStatus.esriLicenseUnavailable;
            licenseStatus = aoInitialize.IsExtensionCodeAvailable(_esriProdCode,
                esriLicenseExtensionCode.esriLicenseExtensionCode3DAnalyst);
            if (licenseStatus != esriLicenseStatus.esriLicenseAvailable)
            {
                return false;
            }

            return true;
        }

        public string MetadataFile
        {
            get
            {
                string xmlPath;
                // The result is the folder of the executing assembly joined with MetadataFileName.
                // Nothing here checks whether that file exists.
                string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                xmlPath = System.IO.Path.GetDirectoryName(path);
                xmlPath = System.IO.Path.Combine(xmlPath, MetadataFileName);
                return xmlPath;
            }
        }

        public string Name
        {
            get { return ToolName; }
        }

        public IArray ParameterInfo
        {
            get
            {
                try
                {
                    //Returns the parameter object and seeds with default values
                    IArray parameters = new ArrayClass();
                    // Parameters are added in positions 0 to 5, the positions the index constants
                    // expect. Inserting or reordering one here shifts every get_Element lookup in
                    // Execute and UpdateMessages.
                    IGPParameterEdit3 parameter = null;

                    //Input Video
                    IGPFileDomain videoFileDomain = new GPFileDomainClass();
                    // The file domain limits the input to these extensions. Execute separately
                    // checks the extension with GeneralFunctions, so a file has to pass both
                    // checks.
                    videoFileDomain.AddType("mpg");
                    videoFileDomain.AddType("mpeg");
                    videoFileDomain.AddType("mp2");
                    videoFileDomain.AddType("mpg2");
                    videoFileDomain.AddType("mpeg2");
                    videoFileDomain.AddType("mp4");
                    videoFileDomain.AddType("mpg4");
                    videoFileDomain.AddType("mpeg4");
                    videoFileDomain.AddType("mt2s");
                    videoFileDomain.AddType("h264");
                    videoFileDomain.AddType("ps");
                    videoFileDomain.AddType("ts");
                    videoFileDomain.AddType("vob");

                    parameter = new GPParameterClass();
                    parameter.DataType = new ESRI.ArcGIS.DataSourcesFile.DEFileTypeClass();
                    parameter.Value = new ESRI.ArcGIS.DataSourcesFile.DEFileClass();
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                    parameter.DisplayName = "Input Video File";
                    parameter.Name = "input_video_file";
                    parameter.Domain = videoFileDomain;
                    parameters.Add(parameter);
                    parameter = null;

                    //Output Image and Metadata Directory
                    parameter = new GPParameterClass();
                    parameter.DataType = new ESRI.ArcGIS.DataSourcesFile.DEFolderTypeClass();
                    parameter.Value = new ESRI.ArcGIS.DataSourcesFile.DEFolderClass();
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                    parameter.DisplayName = "Output Image and Metadata Directory";
                    parameter.Name = "output_image_and_metadata_directory";
                    parameters.Add(parameter);
                    parameter = null;

                    // Image Overlap Percent
                    IGPNumericDomain percentOverlapDomain = new GPNumericDomainClass();
                    // The domain bounds the percent to the range 0 through 100. Execute only
                    // checks that the text parses as a number.
                    percentOverlapDomain.LowLimit = 0; // this number will be validated in the code
                    percentOverlapDomain.SetHighLimit(true, 100); // this number will be validated in the code
                    parameter = new GPParameterClass();
                    parameter.DataType = new GPDoubleTypeClass();
                    parameter.Value = new GPDoubleClass();
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    parameter.DisplayName = "Image Overlap Percent";
                    parameter.Name = "image_overlap_percent";
                    parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                    parameter.Domain = percentOverlapDomain;
                    parameters.Add(parameter);
                    parameter = null;

                    // Image Type
                    IGPCodedValueDomain imageTypeDomain = new GPCodedValueDomainClass();
                    // JPG is the default image type and CSV the default metadata type. The coded
                    // values are the same constants Execute later compares against.
                    imageTypeDomain.AddStringCode(JpgImageType, JpgImageType);
                    imageTypeDomain.AddStringCode(TiffImageType, TiffImageType);
                    parameter = new GPParameterClass();
                    parameter.DataType = new GPStringTypeClass();
                    parameter.Value = new GPStringClass { Value = JpgImageType };
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    parameter.DisplayName = "Image Type";
                    parameter.Name = "image_type";
                    parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                    parameter.Domain = imageTypeDomain;
                    parameters.Add(parameter);
                    parameter = null;

                    // Metadata Type
                    IGPCodedValueDomain metadataTypeDomain = new GPCodedValueDomainClass();
                    metadataTypeDomain.AddStringCode(CsvMetadataType, CsvMetadataType);
                    metadataTypeDomain.AddStringCode(ExifMetadataType, ExifMetadataType);
                    parameter = new GPParameterClass();
                    parameter.DataType = new GPStringTypeClass();
                    parameter.Value = new GPStringClass { Value = CsvMetadataType };
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    parameter.DisplayName = "Metadata Type";
                    parameter.Name = "metadata_type";
                    parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                    parameter.Domain = metadataTypeDomain;
                    parameters.Add(parameter);
                    parameter = null;

                    // Focal Length
                    parameter = new GPParameterClass();
                    // Focal length is optional and has no domain. A value reaches an image only
                    // under Metadata Type EXIF, because UpdateMessages empties it under CSV and
                    // WriteVideoMetadata passes it only to WriteExifData.
                    parameter.DataType = new GPDoubleTypeClass();
                    parameter.Value = new GPDoubleClass();
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    parameter.DisplayName = "Focal Length";
                    parameter.Name = "focal_length";
                    parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                    parameters.Add(parameter);
                    parameter = null;

                    return parameters;
                }
                catch (Exception ex)
                {
                    // On failure the property returns null. The error message appears only if
                    // Execute has already stored a message object.
                    if (_messages != null)
                    {
                        _messages.AddError(1, "ParameterInfo(): " + ex.Message);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns early when the messages object is already in an error state. Under CSV, a filled
        /// focal length raises a warning on that parameter and the value is emptied. Under EXIF, a
        /// non-blank value on a parameter not yet validated is written back through SetAsText.
        /// </summary>
        public void UpdateMessages(IArray paramvalues, IGPEnvironmentManager pEnvMgr, IGPMessages Messages)
        {
            IGPMessage gpMessage = Messages as IGPMessage;

            if (gpMessage.IsError())
            {
                return;
            }

            _parameters = paramvalues;

            IGPValue gpValueMetadataType = _gpUtilities.UnpackGPValue(paramvalues.get_Element(OutputMetadataTypeParameterIndex));
            if (!gpValueMetadataType.IsEmpty())
            {
                IGPValue focalLengthGpValue = _gpUtilities.UnpackGPValue(paramvalues.get_Element(FocalLengthParameterIndex));

                string metadataType = gpValueMetadataType.GetAsText();
                if (metadataType == CsvMetadataType)
                {
                    if (!focalLengthGpValue.IsEmpty())
                    {
                        if (Messages != null)
                        {
                            Messages.ReplaceWarning(FocalLengthParameterIndex, "To manually enter a value for focal length use Metadata Type EXIF.");
                        }
                        // Emptying the value means Execute later parses empty text for the focal
                        // length and falls back to -1.
                        focalLengthGpValue.Empty();
                        return;
                    }
                }
                else if (metadataType == ExifMetadataType)
                {
                    string userDefinedFocalLength = String.Empty;
                    if (!focalLengthGpValue.IsEmpty())
                    {
                        userDefinedFocalLength = focalLengthGpValue.GetAsText();
                    }

                    // The write-back happens only for a non-blank entry and only before the focal
                    // length parameter has been validated.
                    if (!String.IsNullOrEmpty(userDefinedFocalLength) && !String.IsNullOrWhiteSpace(userDefinedFocalLength) && !((IGPParameter)paramvalues.get_Element(FocalLengthParameterIndex)).HasBeenValidated)
                    {
                        focalLengthGpValue.SetAsText(userDefinedFocalLength);
                    }
                }
            }
        }

        /// <summary>
        /// This only records the current values; no parameter value is changed here.
        /// </summary>
        public void UpdateParameters(IArray paramvalues, IGPEnvironmentManager pEnvMgr)
        {
            try
            {
                _parameters = paramvalues;
            }
            catch (Exception ex)
            {
                _messages.AddError(1, "UpdateParameters() " + ex.Message);
            }
        }

        /// <summary>
        /// On the first call, _parameters is seeded from ParameterInfo. UpdateParameters replaces
        /// it with paramvalues when updateValues is true. Then the framework's internal validation
        /// runs, and UpdateMessages applies this tool's focal-length rules to the resulting
        /// messages. With updateValues false, validation runs against the seeded template.
        /// </summary>
        public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            if (_parameters == null)
            {
                _parameters = ParameterInfo;
            }

            if (updateValues)
            {
                UpdateParameters(paramvalues, envMgr);
            }

            IGPMessages messages = _gpUtilities.InternalValidate(_parameters, paramvalues, updateValues, true, envMgr);
            UpdateMessages(paramvalues, envMgr, messages);

            return messages;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Runs on whatever thread the metadata producer raises the event from. Each record is
        /// stamped with the player's current elapsed time, since the temp file keys frames by that
        /// value, and then enqueued under the queue lock. Exceptions are reported through _messages
        /// rather than propagated to the producer.
        /// </summary>
        private void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            try
            {
                // No need to add metadata after canceled.
                if (_isBuildingTempFile)
                {
                    e.MetadataInfo2.ElapsedTime = _videoItem.VideoMasterController.VideoPlayerController.ElapsedTime;

                    lock (metadataInfoQueue)
                    {
                        metadataInfoQueue.Enqueue(e.MetadataInfo2);
                    }
                }
            }
            catch (Exception ex)
            {
                if (_messages != null)
                {
                    _messages.AddError(1, ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds "&lt;short name&gt;.&lt;time&gt;.&lt;extension&gt;" inside imageDirectory. The
        /// time part comes from the metadata timestamp in the format MM.dd.yyyy_H.mm.ss.ff., with
        /// invalid characters and spaces removed. Without a timestamp, a live stream uses the
        /// current clock, and a file uses the player's elapsed seconds, so 12.5 s gives
        /// "flight.12.50.jpg". Live streams get no short-name prefix. Returns null when
        /// imageDirectory or videoItem is null.
        /// </summary>
        private FileInfo CreateImageFileInfo(DateTime? metadataInfoTimeStamp, DirectoryInfo imageDirectory, IVideoItem videoItem, string imageExtension)
        {
            if (imageDirectory == null || videoItem == null)
            {
                return null;
            }

            // format: [MM.dd.yyyy_H.mm.ss.ff.]
            string imageRootFileName = String.Empty;
            const string imageDateTimeNameFormat = "MM.dd.yyyy_H.mm.ss.ff.";
            if (_videoItem.VideoItemInfo.IsLiveStream)
            {
                if (metadataInfoTimeStamp.HasValue)
                {
                    DateTime dt = metadataInfoTimeStamp.Value;
                    imageRootFileName = dt.ToString(imageDateTimeNameFormat).RemoveInvalidFileNameChars().RemoveChars(new HashSet<char>(new[] { ' ' }));

                }
                else
                {
                    DateTime dt = DateTime.Now;
                    imageRootFileName = dt.ToString(imageDateTimeNameFormat);

                }
            }
            else
            {
                if (metadataInfoTimeStamp.HasValue)
                {
                    imageRootFileName = metadataInfoTimeStamp.Value.ToString(imageDateTimeNameFormat).RemoveInvalidFileNameChars().RemoveChars(new HashSet<char>(new[] { ' ' }));
                }
                else
                {
                    imageRootFileName = String.Format("{0:0.00}.", videoItem.VideoMasterController.VideoPlayerController.ElapsedTime.TotalSeconds);
                }
            }
            string imageVideoSourceName = String.Empty;
            if (videoItem.VideoItemInfo.IsLiveStream)
            {

                imageVideoSourceName = "";
            }
            else
            {
                imageVideoSourceName = (videoItem.VideoItemInfo.ShortName).RemoveInvalidFileNameChars() + ".";
         
            }
            // 260-character limit for DIR_PATH_FROM_ROOT + "\" + FILE_NAME + "\0"

            //To truncate to match the expected path
            int lnpath =
                Enumerable.Count(imageDirectory.FullName) + Enumerable.Count(imageVideoSourceName) + Enumerable.Count(imageRootFileName) + 4;
            // The length counts the directory, the prefix and the time part, plus 4. Above 260,
            // only the short-name prefix is shortened, by the overflow and never below zero
            // length. Example: 200 + 50 + 20 + 4 = 274, which trims the prefix from 50 to 36
            // characters.
            if (lnpath > 260)
            {
                int overpath = lnpath - 260;
                imageVideoSourceName = imageVideoSourceName.Truncate(Math.Max(0, imageVideoSourceName.Length - overpath));
            }

            string imageName = imageVideoSourceName + imageRootFileName + imageExtension;
           
            string path = Path.Combine(imageDirectory.FullName, imageName);
            var imageNameFileInfo = new FileInfo(path);
            return imageNameFileInfo;
        }


        /// <summary>
        /// Saves the frame the player currently shows, then writes metadataInfo either as EXIF tags
        /// inside that image or as one appended CSV line. Returns false without writing anything
        /// when the target image already exists. elapsedTime and videoSource are used only in the
        /// CSV line.
        /// </summary>
        private bool WriteVideoMetadata(MetadataInfo2 metadataInfo, string csvFileName, TimeSpan elapsedTime, string videoSource, bool autoCalculateFocalLength = false, double userDefinedFocalLength = -1)
        {
            try
            {
                // 1. Save the Image
                FileInfo imageNameFileInfo = null;
                FileInfo outputImageNameFileInfo = null;
                if (_outputImageType == JpgImageType)
                {
                    imageNameFileInfo = CreateImageFileInfo(metadataInfo.Timestamp, _outputImageAndMetadataDirectory, _videoItem, JpgImageExtension);
                    if (imageNameFileInfo.Exists)
                    {
                        // don't overwrite that file even if we are already calculating it
                        return false;
                    }

                    _videoItem.VideoMasterController.VideoImageryController.SaveCurrentFrameToFile(imageNameFileInfo);
                    outputImageNameFileInfo = imageNameFileInfo;
                }
                else if (_outputImageType == TiffImageType)
                {
                    // For TIFF, the frame is first saved under the .jpg name and then re-encoded.
                    // Its bytes are read into memory so the Bitmap does not hold the JPG file
                    // open, the TIFF is written beside it, and the JPG is deleted. The existence
                    // check uses the .tif name.
                    imageNameFileInfo = CreateImageFileInfo(metadataInfo.Timestamp, _outputImageAndMetadataDirectory, _videoItem, JpgImageExtension);
                    outputImageNameFileInfo = new FileInfo(Path.ChangeExtension(imageNameFileInfo.FullName, TiffImageExtension));
                    if (outputImageNameFileInfo.Exists)
                    {
                        // don't overwrite that file even if we are already calculating it
                        return false;
                    }

                    _videoItem.VideoMasterController.VideoImageryController.SaveCurrentFrameToFile(imageNameFileInfo);

                    // save the output image as TIFF
                    var fileContents = File.ReadAllBytes(imageNameFileInfo.FullName);
                    using (var stream = new MemoryStream(fileContents))
                    {
                        var bmp = new System.Drawing.Bitmap(stream);
                        // The image is written in TIFF format.
                        bmp.Save(outputImageNameFileInfo.FullName, System.Drawing.Imaging.ImageFormat.Tiff);
                        bmp.Dispose();
                    }

                    // remove the temp jpeg
                    if (File.Exists(imageNameFileInfo.FullName))
                    {
                        File.Delete(imageNameFileInfo.FullName);
                    }
                }

                // 2. Save the Metadata
                string destFilePath;

                // confirm that the output image file is on disk
                if (outputImageNameFileInfo != null && File.Exists(outputImageNameFileInfo.FullName))
                {
                    if (_outputMetadataType == ExifMetadataType)
                    {
                        WriteExifData(metadataInfo, outputImageNameFileInfo.FullName,
                            autoCalculateFocalLength, userDefinedFocalLength);
                    }
                    else if (_outputMetadataType == CsvMetadataType)
                    {
                        // The CSV line is the image file name, then the fields from
                        // GetMetadataValuesAsString, then the video source, joined by ", " and
                        // ended with Environment.NewLine.
                        destFilePath = outputImageNameFileInfo.Name + ", ";

                        destFilePath += GetMetadataValuesAsString(metadataInfo, elapsedTime) + ", " + videoSource + Environment.NewLine;

                        var encodedText = Encoding.UTF8.GetBytes(destFilePath);
                        // pass datasource name in case more than one needs to be processed
                        using (var sourceStream = new FileStream(imageNameFileInfo.DirectoryName + "\\" + csvFileName, FileMode.Append, FileAccess.Write, FileShare.None, 4096, true))
                        {
                            // The CSV file sits in the image's folder and is opened for append. A
                            // zero length means this is the first line, so the header goes in
                            // ahead of it. FileShare.None keeps other openers out while the line
                            // is written.
                            if (sourceStream.Length == 0)
                            {
                                // add the header
                                byte[] headerText = Encoding.UTF8.GetBytes(
                                    "ImageName, Frame Center Latitude, Frame Center Longitude, Sensor Altitude, Sensor Latitude, Sensor Longitude, Platform Heading, Platform Pitch, Platform Roll, Sensor Relative Azimuth, Sensor Relative Elevation, Sensor Relative Roll, Precision Time Stamp Esri, Precision Time Stamp, Elapsed Video Time, Sensor Horizontal Field Of View, Offset Corner Latitude Point 1, Offset Corner Longitude Point 1, Offset Corner Latitude Point 2, Offset Corner Longitude Point 2, Offset Corner Latitude Point 3, Offset Corner Longitude Point 3, Offset Corner Latitude Point 4, Offset Corner Longitude Point 4, Video Source"
                                    + '\n');
                                sourceStream.Write(headerText, 0, headerText.Length);
                            }

                            sourceStream.Write(encodedText, 0, encodedText.Length);
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // The exception reaches Execute's catch, which ends the run for all remaining
                // frames.
                throw;
            }
        }

        /// <summary>
        /// Produces the comma-separated fields that sit between ImageName and Video Source in the
        /// CSV header, in the same order. A missing attribute leaves an empty field so later
        /// columns keep their positions. A missing timestamp leaves both timestamp columns empty.
        /// </summary>
        private string GetMetadataValuesAsString(MetadataInfo2 metadataInfo, TimeSpan elapsedTime)
        {
            String destFilePath = null;

            MetadataAttribute frameCenterLatteAttrib;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_FRAME_CENTER_LATITUDE, out frameCenterLatteAttrib))
            {
                destFilePath += frameCenterLatteAttrib.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            MetadataAttribute frameCenterLonAttrib;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_FRAME_CENTER_LONGITUDE, out frameCenterLonAttrib))
            {
                destFilePath += frameCenterLonAttrib.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            MetadataAttribute sensorAltitude;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_TRUE_ALTITUDE, out sensorAltitude))
            {
                destFilePath += sensorAltitude.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            MetadataAttribute sensorLatAttrib;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_LATITUDE, out sensorLatAttrib))
            {
                destFilePath += sensorLatAttrib.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            MetadataAttribute sensorLonAttrib;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_LONGITUDE, out sensorLonAttrib))
            {
                destFilePath += sensorLonAttrib.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            MetadataAttribute platformHeadingAngle;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_PLATFORM_HEADING_ANGLE, out platformHeadingAngle))
            {
                destFilePath += platformHeadingAngle.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            MetadataAttribute platformPitchAngle;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_PLATFORM_PITCH_ANGLE, out platformPitchAngle))
            {
                destFilePath += platformPitchAngle.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            MetadataAttribute platformRollAngle;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_PLATFORM_ROLL_ANGLE, out platformRollAngle))
            {
                destFilePath += platformRollAngle.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            MetadataAttribute sensorRelAzimuthAngle;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_RELATIVE_AZIMUTH_ANGLE, out sensorRelAzimuthAngle))
            {
                destFilePath += sensorRelAzimuthAngle.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            MetadataAttribute sensorRelElevationAngle;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_RELATIVE_ELEVATION_ANGLE, out sensorRelElevationAngle))
            {
                destFilePath += sensorRelElevationAngle.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            MetadataAttribute sensorRelRollAngle;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_RELATIVE_ROLL_ANGLE, out sensorRelRollAngle))
            {
                destFilePath += sensorRelRollAngle.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            // One timestamp fills the two Precision Time Stamp columns, first as "MM-dd-yyyy
            // HH:mm:ss" and then as "yyyy/MM/dd H:mm:ss.fff".
            if (metadataInfo.Timestamp != null)
            {
                var timestamp = metadataInfo.Timestamp.Value;
                destFilePath += timestamp.ToString("MM-dd-yyyy HH:mm:ss") + ", ";
                destFilePath += timestamp.ToString("yyyy/MM/dd H:mm:ss.fff") + ", ";
            }
            else
            {
                destFilePath += ", , ";
            }

            destFilePath += elapsedTime.ToString("dd\\.hh\\:mm\\:ss") + ", ";

            MetadataAttribute sensorHfovAttrib;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_HORIZONTAL_FIELD_OF_VIEW, out sensorHfovAttrib))
            {
                destFilePath += sensorHfovAttrib.Value.ToString() + ", ";
            }
            else
            {
                destFilePath += ", ";
            }

            // Each corner adds its Y, then its X, matching the header's latitude-then-longitude
            // pairs. Four corners fill the eight corner columns.
            var frameCorners = metadataInfo.FrameCorners;
           
            for (int idx = 0; idx < frameCorners.Count(); idx++)
            {
                destFilePath += frameCorners[idx].Y + ", " + frameCorners[idx].X + ", ";
            }

            // Trim removes the trailing space after the last ", ", and TrimEnd then removes the
            // comma. The caller can therefore append ", " and the video source without a doubled
            // separator.
            if (destFilePath != null)
            {
                // remove any whitespace, then remove trailing comma at the end of the line
                destFilePath = destFilePath.Trim();
                destFilePath = destFilePath.TrimEnd(new char[] { ',' });
            }

            return destFilePath;
        }




        /// <summary>
        /// Appends one five-line block for a record: its elapsed time, then four "Y, X" corner
        /// lines. The record is skipped when its elapsed-time text already appears anywhere in the
        /// file, or when it does not have exactly four corners.
        /// </summary>
        private void WriteVideoMetadataToTempFile(MetadataInfo2 metadataInfo, string path)
        {
            string destFilePath = string.Empty;

            // check the file to see if the frame elapsed time already exists
            bool elapsedTimeExists = false;
            // The whole file is read before each append; this scan is how repeated elapsed times
            // are rejected. The match looks for the time text anywhere in a line, not only on time
            // lines.
            using (StreamReader sr = new StreamReader(path))
            {
                String line = sr.ReadLine();

                while (line != null)
                {
                    // search for the pattern of elapsedtime.
                    if (line.IndexOf(metadataInfo.ElapsedTime.ToString()) > -1)
                    {
                        elapsedTimeExists = true;
                        break;
                    }
                    line = sr.ReadLine();
                }
                sr.Close();
            }

            {
                {
                    // check to make sure that this is a new elapsedTime
                    if (!elapsedTimeExists && metadataInfo.FrameCorners != null && metadataInfo.FrameCorners.Count() == 4)
                    {
                        // The file is opened in Append mode only after the reader has closed it,
                        // so earlier blocks stay intact. Every line ends with a newline, so the
                        // next block's time line starts on its own line.
                        using (StreamWriter sw = new StreamWriter(File.Open(path, FileMode.Append, FileAccess.Write)))
                        {
                            // The time line is the TimeSpan's default text, which Execute later
                            // reads back with TimeSpan.TryParse.
                            destFilePath = metadataInfo.ElapsedTime + Environment.NewLine;

                            var frameCorners = metadataInfo.FrameCorners;
                            for (int idx = 0; idx < frameCorners.Count(); idx++)
                            {
                                destFilePath += frameCorners[idx].Y + ", " + frameCorners[idx].X + Environment.NewLine;
                            }
                            sw.Write(destFilePath);
                            sw.Flush();
                            sw.Close();

                            destFilePath = string.Empty;
                        }
                    }
                }
            }
       }

        /// <summary>
        /// Rewrites a JPG or TIFF with GPS, date, focal length and extra tags taken from
        /// metadataInfo. The edited image is encoded to temp.jpg or temp.tiff in the same folder,
        /// copied over the original, and the temp file is deleted. Files whose extension
        /// IsValidExifImageFile rejects, or whose decoder reports no codec information, are left
        /// unchanged.
        /// </summary>
        private void WriteExifData(MetadataInfo2 metadataInfo, string imagePath, bool autoCalculateFocalLength = false, double userDefinedFocalLength = -1)
        {
            if (!IsValidExifImageFile(imagePath))
            {
                return;
            }
            using (Stream stream = File.Open(imagePath, FileMode.Open, FileAccess.ReadWrite))
            {
                string directoryName = Path.GetDirectoryName(imagePath);
                string tempFilePath = "";

                // The whole file is copied into a byte array and decoded from a memory stream
                // rather than from the file stream, which is closed later so the file can be
                // overwritten.
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                using (var memStream = new MemoryStream(bytes))
                {
                    var decoder =
                        BitmapDecoder.Create(memStream,
                                            BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreColorProfile,
                                            BitmapCacheOption.None);
                    // Only the first frame is rewritten, and only when it carries a metadata
                    // block.
                    if (decoder.Frames[0] != null && decoder.Frames[0].Metadata != null)
                    {
                        // The decoder's metadata is read-only, so this clone is the copy that
                        // every SetQuery below edits.
                        var metadata = decoder.Frames[0].Metadata.Clone() as BitmapMetadata;
                        string query_FocalLength = String.Empty;
                        string query_Altitude = String.Empty;
                        string query_LatitudeRef = String.Empty;
                        string query_Latitude = String.Empty;
                        string query_LongitudeRef = String.Empty;
                        string query_Longitude = String.Empty;
                        string query_ImgDirectionRef = String.Empty;
                        string query_ImgDirection = String.Empty;
                        string query_Date = String.Empty;
                        string query_GPSTime = String.Empty;
                        string query_AboveSeaLevel = String.Empty;
                        string query_DateDigitized = String.Empty;
                        string query_TrackRef = String.Empty;
                        BitmapEncoder encoder = new JpegBitmapEncoder();
                        // The codec's extension text decides the container. JPG query paths live
                        // under /app1/ifd and address tags with ulong; TIFF paths live under /ifd
                        // and use ushort. The padding queries reserve room in each directory for
                        // the tags added below.
                        if (decoder.CodecInfo != null)
                        {
                            if (decoder.CodecInfo.FileExtensions.Contains(JpgImageExtension))
                            {
                                encoder = new JpegBitmapEncoder();
                                tempFilePath = directoryName + "\\temp.jpg";
                                metadata.SetQuery("/app1/ifd/PaddingSchema:Padding", (uint)4096);
                                metadata.SetQuery("/app1/ifd/exif/PaddingSchema:Padding", (uint)4096);
                                metadata.SetQuery("/app1/ifd/gps/PaddingSchema:Padding", (uint)4096);
                                metadata.SetQuery("/xmp/PaddingSchema:Padding", (uint)4096);
                                query_FocalLength = "/app1/ifd/{ulong=37386}";
                                query_Date = "/app1/ifd/{ulong=36867}"; //dateTimeOriginal
                                query_DateDigitized = "/app1/ifd/{ulong=37510}";//dateTimeDigitized
                                query_LatitudeRef = "/app1/ifd/gps/{ulong=1}";
                                query_Latitude = "/app1/ifd/gps/{ulong=2}";
                                query_LongitudeRef = "/app1/ifd/gps/{ulong=3}";
                                query_Longitude = "/app1/ifd/gps/{ulong=4}";
                                query_AboveSeaLevel = "/app1/ifd/gps/{ulong=5}";
                                query_Altitude = "/app1/ifd/gps/{ulong=6}";
                                query_GPSTime = "/app1/ifd/gps/{ulong=7}";
                                query_ImgDirectionRef = "/app1/ifd/gps/{ulong=14}";
                                query_ImgDirection = "/app1/ifd/gps/{ulong=15}";
                                query_TrackRef = "/app1/ifd/gps/{ulong=29}";
                            }
                            else if (decoder.CodecInfo.FileExtensions.Contains("tiff"))
                            {
                                encoder = new TiffBitmapEncoder();
                                tempFilePath = directoryName + "\\temp.tiff";
                                metadata.SetQuery("/ifd/PaddingSchema:Padding", (uint)4096);
                                metadata.SetQuery("/ifd/exif/PaddingSchema:Padding", (uint)4096);
                                metadata.SetQuery("/ifd/gps/PaddingSchema:Padding", (uint)4096);
                                metadata.SetQuery("/xmp/PaddingSchema:Padding", (uint)4096);
                                query_FocalLength = "/ifd/{ushort=37386}";
                                query_Date = "/ifd/{ushort=36867}"; //dateTimeOriginal
                                query_DateDigitized = "/ifd/{ushort=37510}";//dateTimeDigitized
                                query_LatitudeRef = "/ifd/gps/{ushort=1}";
                                query_Latitude = "/ifd/gps/{ushort=2}";
                                query_LongitudeRef = "/ifd/gps/{ushort=3}";
                                query_Longitude = "/ifd/gps/{ushort=4}";
                                query_AboveSeaLevel = "/ifd/gps/{ushort=5}";
                                query_Altitude = "/ifd/gps/{ushort=6}";
                                query_GPSTime = "/ifd/gps/{ushort=7}";
                                query_ImgDirectionRef = "/ifd/gps/{ushort=14}";
                                query_ImgDirection = "/ifd/gps/{ushort=15}";
                                query_TrackRef = "/ifd/gps/{ushort=29}";

                            }
                        }
                        else
                        {
                            return;
                        }



                        // The UNIX time stamp attribute's text is parsed as a DateTime and written
                        // in the "yyyy:MM:dd HH:mm:ss" form. Text that does not parse skips the
                        // tag.
                        MetadataAttribute timeStampAttrib;
                        DateTime date1;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_UNIX_TIME_STAMP, out timeStampAttrib) &&
                            DateTime.TryParse(timeStampAttrib.Value.ToString(), out date1))
                        {
                            metadata.SetQuery(query_Date, (date1.ToString("yyyy:MM:dd HH:mm:ss")));
                        }

                        MetadataAttribute sensorHfovAttrib;
                        metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_HORIZONTAL_FIELD_OF_VIEW, out sensorHfovAttrib);

                        // An automatic focal length would be derived from the horizontal field of
                        // view. Execute passes false for this flag, so in this tool the tag comes
                        // only from a user value above zero.
                        if (autoCalculateFocalLength)
                        {
                            if (sensorHfovAttrib != null && sensorHfovAttrib.Value != null)
                            {
                                double fov;
                                if (double.TryParse(sensorHfovAttrib.Value.ToString(), out fov))
                                {
                                    fov = Math.Round(fov, 4);
                                    // convert fov from degrees to radians
                                    fov = fov * (Math.PI / 180);

                                    // calculate the focal length
                                    int pixelWidth = decoder.Frames[0].PixelWidth;
                                    // Worked example: fov 60 degrees becomes about 1.0472 radians,
                                    // and tan(0.5236) is about 0.5774. A 1280-pixel-wide frame
                                    // then gives 0.007 * (640 / 0.5774), roughly 7.76. The width
                                    // is halved with integer division, so 1281 pixels also gives
                                    // 640.
                                    double focalLength = (0.007 * ((pixelWidth / 2) / (Math.Tan(fov / 2))));

                                    // tag 37386 is Focal Length
                                    ulong[] ul = { CreateRational(Math.Abs(focalLength)) };
                                    metadata.SetQuery(query_FocalLength, ul);
                                }
                            }
                        }
                        else if (userDefinedFocalLength > 0)
                        {
                            ulong[] ul = { CreateRational(Math.Abs(userDefinedFocalLength)) };
                            metadata.SetQuery(query_FocalLength, ul);
                        }

                        //SensorTrueAltitude
                        MetadataAttribute altitudeAttrib;
                        double altitude;
                        // The altitude is written as a positive rational, and its sign moves into
                        // the reference byte. For example, -12.5 is stored as 12500/1000 with
                        // reference 1.
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_TRUE_ALTITUDE, out altitudeAttrib) && double.TryParse(altitudeAttrib.Value.ToString(), out altitude))
                        {
                            // tag 6 is Altitude
                            ulong[] ul = { CreateRational(Math.Abs(altitude)) };
                            metadata.SetQuery(query_Altitude, ul);
                            //add above or below sea level
                            Int32 seaLevel = altitude < 0 ? BelowMeanSeaLevel : AboveMeanSeaLevel;
                            var altitudeRef = new byte[1];
                            // Only the first byte from BitConverter is copied. On little-endian
                            // hardware that is the low byte, so it holds 0 or 1.
                            Array.Copy(BitConverter.GetBytes(seaLevel), 0, altitudeRef, 0, 1);
                            metadata.SetQuery(query_AboveSeaLevel, altitudeRef);

                        }

                        //PlatformHeadingAngle
                        MetadataAttribute platformHeadingAttrib;
                        double headingAngle;
                        // A heading that does not parse, or lies outside 0 to 359.99, is skipped.
                        // A kept heading is rounded to hundredths, so 90.504 becomes 90.5 and is
                        // stored as 90500/1000 with reference T.
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_PLATFORM_HEADING_ANGLE, out platformHeadingAttrib) &&
                            double.TryParse(platformHeadingAttrib.Value.ToString(), out headingAngle) && headingAngle >= 0 && headingAngle <= 359.99)
                        {
                            headingAngle = Math.Round(headingAngle, 2);
                            // ImgDirection
                            ulong[] ul = { CreateRational(headingAngle) };
                            metadata.SetQuery(query_ImgDirection, ul);

                            metadata.SetQuery(query_ImgDirectionRef, TrueDirection);
                        }

                        double degrees = -1, minutes = -1, seconds = -1;
                        //SensorLatitude
                        MetadataAttribute sensorLatAttrib;
                        double latValue;
                        // A negative latitude selects S and is made positive, because the tag
                        // value holds only the magnitude. Longitude below follows the same pattern
                        // with W.
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_LATITUDE, out sensorLatAttrib) &&
                            double.TryParse(sensorLatAttrib.Value.ToString(), out latValue))
                        {
                            string latRef = NorthHemisphere;
                            if (latValue < 0)
                            {
                                latRef = SouthHemisphere;
                                latValue = -latValue;
                            }

                            metadata.SetQuery(query_LatitudeRef, latRef);

                            // Degrees, minutes and seconds are split from the magnitude. For
                            // 34.5125 that gives 34 degrees, floor(0.5125 * 60) = 30 minutes, and
                            // about (30.75 - 30) * 60 = 45 seconds, with seconds rounded to three
                            // decimals. Each part becomes a rational over 1000.
                            degrees = Math.Floor(latValue);
                            minutes = Math.Floor((latValue - Math.Floor(latValue)) * 60);
                            seconds = ((latValue - Math.Floor(latValue)) * 60 - Math.Floor((latValue - Math.Floor(latValue)) * 60)) * 60;
                            seconds = Math.Round(seconds, 3);

                            // tag 2 is latitude
                            ulong[] ul = new[] { CreateRational(degrees), CreateRational(minutes), CreateRational(seconds) };
                            metadata.SetQuery(query_Latitude, ul);
                        }

                        // SensorLongitude
                        MetadataAttribute sensorLonAttrib;
                        double lonValue;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_LONGITUDE, out sensorLonAttrib) &&
                            double.TryParse(sensorLonAttrib.Value.ToString(), out lonValue))
                        {
                            string lonRef = EastHemisphere;
                            if (lonValue < 0)
                            {
                                lonRef = WestHemisphere;
                                lonValue = -lonValue;
                            }
                            metadata.SetQuery(query_LongitudeRef, lonRef);

                            degrees = Math.Floor(lonValue);
                            minutes = Math.Floor((lonValue - Math.Floor(lonValue)) * 60);
                            seconds = ((lonValue - Math.Floor(lonValue)) * 60 - Math.Floor((lonValue - Math.Floor(lonValue)) * 60)) * 60;
                            seconds = Math.Round(seconds, 3);

                            // tag 4 is longitude
                            ulong[] ul = new[] { CreateRational(degrees), CreateRational(minutes), CreateRational(seconds) };
                            metadata.SetQuery(query_Longitude, ul);
                        }

                        MetadataAttribute timestampAttrib;
                        DateTime gpsTimestamp;
                        // GPS time holds only the hour, minute and whole second of the parsed
                        // stamp, as three rationals.
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_UNIX_TIME_STAMP, out timestampAttrib) &&
                            (DateTime.TryParse(timestampAttrib.Value.ToString(), out gpsTimestamp)))
                        {
                            // tag 7 is GPSTime
                            ulong[] ul = new[] { CreateRational(gpsTimestamp.Hour), CreateRational(gpsTimestamp.Minute), CreateRational(gpsTimestamp.Second) };
                            metadata.SetQuery(query_GPSTime, ul);

                            // The date stamp is "yyyy:MM:dd" plus a terminating zero, 11
                            // characters in all. After ASCII encoding, the last byte is set to 0
                            // again.
                            string formattedGPSTimestamp = String.Format("{0:yyyy MM dd}", gpsTimestamp).Replace(' ', ':') + '\0';
                            byte[] dateStampBytes = Encoding.ASCII.GetBytes(formattedGPSTimestamp.ToCharArray(0, 11));
                            dateStampBytes[dateStampBytes.Length - 1] = 0;
                            // tag 0x1D Date Stamp ASCII
                            metadata.SetQuery(query_TrackRef, dateStampBytes);
                        }


                        #region MISB
                        // Extra attributes are gathered into one XML-like string of tag elements,
                        // each carrying its local-set tag number, a name and the value text. The
                        // string is stored under the query held in query_DateDigitized. An absent
                        // attribute adds no element.
                        string misbMetadata = "<misb_uas_datalink_local_set>";

                        // tag 6 is platform pitch angle
                        MetadataAttribute platformPitchAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_PLATFORM_PITCH_ANGLE, out platformPitchAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>6</ls_tag><ls_name>Platform Pitch Angle</ls_name><value>" + platformPitchAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 7 is platform roll angle
                        MetadataAttribute platformRollAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_PLATFORM_ROLL_ANGLE, out platformRollAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>7</ls_tag><ls_name>Platform Roll</ls_name><value>" + platformRollAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 10 is platform designation
                        MetadataAttribute platformDesAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_PLATFORM_DESIGNATION, out platformDesAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>10</ls_tag><ls_name>Platform Designation</ls_name><value>" + platformDesAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 11 is image source sensor
                        MetadataAttribute sensorTypeAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_IMAGE_SOURCE_SENSOR, out sensorTypeAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>11</ls_tag><ls_name>Image Source Sensor</ls_name><value>" + sensorTypeAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 16 is sensor horizontal field of view
                        if (sensorHfovAttrib != null && sensorHfovAttrib.Value != null)
                        {
                            misbMetadata += "<tag><ls_tag>16</ls_tag><ls_name>Sensor Horizontal Field of View</ls_name><value>" + sensorHfovAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 18 is sensor relative azimuth angle
                        MetadataAttribute sensorRelAziAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_RELATIVE_AZIMUTH_ANGLE, out sensorRelAziAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>18</ls_tag><ls_name>Sensor Relative Azimuth Angle</ls_name><value>" + sensorRelAziAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 19 is sensor relative elevation angle
                        MetadataAttribute sensorRelEleAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_RELATIVE_ELEVATION_ANGLE, out sensorRelEleAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>19</ls_tag><ls_name>Sensor Relative Elevation Angle</ls_name><value>" + sensorRelEleAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 20 is sensor relative roll angle
                        MetadataAttribute sensorRelRollAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_RELATIVE_ROLL_ANGLE, out sensorRelRollAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>20</ls_tag><ls_name>Sensor Relative Roll Angle</ls_name><value>" + sensorRelRollAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 21 is slant range
                        MetadataAttribute slantRangeAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SLANT_RANGE, out slantRangeAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>21</ls_tag><ls_name>Slant Range</ls_name><value>" + slantRangeAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 23 is frame center latitude
                        MetadataAttribute frameCenterLatAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_FRAME_CENTER_LATITUDE, out frameCenterLatAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>23</ls_tag><ls_name>Frame Center Latitude</ls_name><value>" + frameCenterLatAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 24 is frame center longitude
                        MetadataAttribute frameCenterLonAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_FRAME_CENTER_LONGITUDE, out frameCenterLonAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>24</ls_tag><ls_name>Frame Center Longitude</ls_name><value>" + frameCenterLonAttrib.Value.ToString() + "</value></tag>";
                        }

                        // tag 25 is frame center elevation
                        MetadataAttribute frameCenterEleAttrib;
                        if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_FRAME_CENTER_ELEVATION, out frameCenterEleAttrib))
                        {
                            misbMetadata += "<tag><ls_tag>25</ls_tag><ls_name>Frame Center Elevation</ls_name><value>" + frameCenterEleAttrib.Value.ToString() + "</value></tag>";
                        }

                        misbMetadata += "</misb_uas_datalink_local_set>";
                        metadata.SetQuery(query_DateDigitized, misbMetadata);
                        #endregion

                        // The new frame reuses the decoded pixels, thumbnail and color contexts,
                        // together with the edited metadata.
                        var frame = BitmapFrame.Create(decoder.Frames[0], decoder.Frames[0].Thumbnail, metadata,
                                                    decoder.Frames[0].ColorContexts);

                        encoder.Frames.Add(frame);

                        using (var stream1 = File.Open(tempFilePath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            encoder.Save(stream1);
                        }
                        // The source stream is released before File.Copy overwrites the same path,
                        // because the original file is still open for read/write at this point.
                        stream.Dispose();
                        File.Copy(tempFilePath, imagePath, true);
                        File.Delete(tempFilePath);
                    }
                }
            }
        }

        /// <summary>
        /// Packs a value into a 64-bit rational: the denominator 1000 in the high 32 bits, and the
        /// value times 1000, truncated to uint, in the low 32 bits. For 12.3456 the numerator is
        /// 12345, so the result is (1000 &lt;&lt; 32) | 12345; precision beyond three decimals is
        /// lost.
        /// </summary>
        private ulong CreateRational(double a)
        {
            const uint denominator = 1000;
            uint numerator = (uint)(a * denominator);

            ulong ret = (ulong)denominator << 32;
            ret |= numerator;
            return ret;
        }

        /// <summary>
        /// Checks if the given path is a supported image file.
        /// </summary>
        /// <param name="path">image path</param>
        /// <returns>TRUE if the file is the supported image file, otherwise FALSE</returns>
        private bool IsValidExifImageFile(string path)
        {
            // The extension is compared case-insensitively, so ".JPG" and ".Tif" both pass. A path
            // with no extension yields an empty string and fails.
            string fileExtension = Path.GetExtension(path);
            var validExtensions = new List<string>{".jpg", ".jpeg", ".tif",".tiff"};
            bool exists = false;
            if (validExtensions.Any(imageFileExtension => imageFileExtension.Equals(fileExtension, StringComparison.CurrentCultureIgnoreCase)))
            {
                exists = true;
            }
            return exists;
        }

        /// <summary>
        /// Chooses frame offsets so that consecutive chosen footprints overlap by about
        /// minimumOverlap, given as a fraction. Each frame's center is where its diagonals cross,
        /// and the distance and direction between consecutive centers are recorded. Frame 0 is
        /// always chosen. After that, a frame is chosen once center travel since the last choice
        /// exceeds the footprint length along the travel direction times (1 - minimumOverlap). At
        /// least two frames are needed, because lat[0] and the first travel direction are read at
        /// index 0.
        /// </summary>
        private static void OverlapStudy(List<double> lon, List<double> lat, double minimumOverlap, List<TimeSpan> frameTimes, ref List<TimeSpan> selectedFrameTimes)
        {
            List<double> centXArr = new List<double>();
            List<double> centYArr = new List<double>();
            List<double> centAzimArr = new List<double>();
            List<double> centEllipseArr = new List<double>();
            List<double> distToCentArr = new List<double>();

            double[] x = new double[4];
            double[] y = new double[4];
            bool intersect = false;
            double xIntersect = 0;
            double yIntersect = 0;

            // One meters-per-degree pair, taken at lat[0], is used for every frame. The longitude
            // scale shrinks by the cosine of that latitude, so at 60 degrees it is half the
            // latitude scale.
            var centerRadians = lat[0] * Math.PI / 180;
            var metersPerDegLat = 111195;
            var metersPerDegLon = metersPerDegLat * Math.Cos(centerRadians);

            var numberOfFrames = lon.Count / 4;
            for ( var t = 0; t < numberOfFrames; t++)
            {
                // Corners 0 and 2 form the first segment and corners 1 and 3 the second, so
                // TestIntersect returns where the diagonals cross, which serves as the frame
                // center. The point is stored even when intersect comes back false.
                x[0] = lon[t * 4] * metersPerDegLon;
                y[0] = lat[t * 4] * metersPerDegLat;
                x[1] = lon[t * 4 + 2] * metersPerDegLon;
                y[1] = lat[t * 4 + 2] * metersPerDegLat;
                x[2] = lon[t * 4 + 1] * metersPerDegLon;
                y[2] = lat[t * 4 + 1] * metersPerDegLat;
                x[3] = lon[t * 4 + 3] * metersPerDegLon;
                y[3] = lat[t * 4 + 3] * metersPerDegLat;

                TestIntersect(x, y, out xIntersect, out yIntersect, out intersect);

                centXArr.Add(xIntersect);
                centYArr.Add(yIntersect);

                // centEllipseArr[t-1] is the center-to-center distance from frame t-1 to frame t,
                // and centAzimArr[t-1] is its direction in radians from atan2. distToCentArr holds
                // that direction as 90 minus the angle in degrees.
                if (t > 0)
                {
                    var difX = centXArr[t] - centXArr[t - 1];
                    var difY = centYArr[t] - centYArr[t - 1];

                    centEllipseArr.Add(Math.Sqrt(difX * difX + difY * difY));
                    centAzimArr.Add(Math.Atan2(difY, difX));
                    distToCentArr.Add(90 - Math.Atan2(difY, difX) * 180 / Math.PI);
                }
            }

            // Worked example: a footprint 200 long along the travel direction with minimumOverlap
            // 0.6 gives ovlp = 200 * 0.4 = 80. The next frame is taken once accumulated center
            // travel passes 80.
            var distance = FindDistance(lon, lat, centXArr[0], centYArr[0], centAzimArr[0], 0, metersPerDegLat, metersPerDegLon);
            var ovlp = distance * (1 - minimumOverlap);

            selectedFrameTimes.Add(new TimeSpan(0));
            var distSinceLast = 0d;

            // Step t adds the travel from frame t to frame t+1. When the sum crosses the
            // threshold, frameTimes[t], the offset of frame t+1, is chosen. The running sum then
            // restarts at that step's length rather than at zero, and the threshold is recomputed
            // from frame t's footprint and direction.
            for (var t = 0; t < numberOfFrames - 1; t++)
            {
                distSinceLast += centEllipseArr[t];
                if (distSinceLast > ovlp)
                {
                    selectedFrameTimes.Add(frameTimes[t]);
                    distSinceLast = centEllipseArr[t]; // have moved forward in time this amount - so need to check for overlap...
                    distance = FindDistance(lon, lat, centXArr[t], centYArr[t], centAzimArr[t], t, metersPerDegLat, metersPerDegLon);
                    ovlp = distance * (1 - minimumOverlap);
                }
            }
        }

        /// <summary>
        /// Measures the footprint of frame index along the direction centerAzim. Two segments run
        /// 10000 units from the center, one forward and one backward, and each is tested against
        /// the four polygon edges 0-1, 1-2, 2-3 and 3-0. The last edge each segment hits gives its
        /// end point, and the distance between the two end points is returned. A segment that hits
        /// no edge leaves its end point at (0, 0).
        /// </summary>
        private static double FindDistance(List<double> lon, List<double> lat, double centerX, double centerY, double centerAzim, int index, double mPerDegLat, double mPerDegLon)
        {
            //Returns the distance between intersections of a perpendicular line with the centers azimuth and the fourcorners polygon.
            // Determine points of line perpendicular to center
            // Will use at least 10,000m so that regardless of altitude of frame it is likely to intercept each side of the polygon

            double[] xln = new double[4];
            double[] yln = new double[4];
            double[] xIntArr = new double[2];
            double[] yIntArr = new double[2];
            double intX = 0;
            double intY = 0;
            bool intersect = false;

            for (var Line = 0; Line < 2; Line++)
            {
                double fovDist = Line == 0 ? 10000 : -10000;
                xln[0] = centerX;
                yln[0] = centerY;
                xln[1] = centerX + fovDist * Math.Cos(centerAzim);
                yln[1] = centerY + fovDist * Math.Sin(centerAzim);

                // index selects the frame's four-entry block in lon and lat. The modulo wraps the
                // last edge back to corner 0 of the same block.
                var t = index * 4;       //time slice
                for (var p = 0; p < 4; p++)
                {
                    xln[2] = lon[t + p] * mPerDegLon;
                    yln[2] = lat[t + p] * mPerDegLat;
                    xln[3] = lon[t + (p + 1)%4] * mPerDegLon;
                    yln[3] = lat[t + (p + 1)%4] * mPerDegLat;

                    TestIntersect(xln, yln, out intX, out intY, out intersect);
                    if (intersect)
                    {
                        xIntArr[Line] = intX;
                        yIntArr[Line] = intY;
                    }
                }
            }

            // Calculate distance between two intersection points
            double difX = xIntArr[1] - xIntArr[0];
            double difY = yIntArr[1] - yIntArr[0];
            return Math.Sqrt(difX * difX + difY * difY);
        }


        /// <summary>
        /// Returns intersection over union for two four-corner polygons. FindOverlapAreas supplies
        /// both areas and the overlap area, and the ratio is overlap / (area1 + area2 - overlap).
        /// Areas of 100, 100 and 50 give 50 / 150, about 0.33. A polygon without exactly four
        /// points gives 0.
        /// </summary>
        private static double CalculatePolygonOverlap(List<Tuple<double, double>> polygon1, List<Tuple<double, double>> polygon2)
        {
            if (polygon1.Count != 4 || polygon2.Count != 4)
            {
                return 0;
            }
            double[] x1 = new double[8];
            double[] y1 = new double[8];
            for (var i = 0; i < 4; i++)
            {
                x1[i] = polygon1[i].Item1;
                y1[i] = polygon1[i].Item2;
                x1[i + 4] = polygon2[i].Item1;
                y1[i + 4] = polygon2[i].Item2;
            }
            double area1 = 0;
            double area2 = 0;
            double area3 = 0;
            double[] polyOverlapX = new double[4];
            double[] polyOverlapY = new double[4];

            FindOverlapAreas(x1, y1, out area1, out area2, out area3, ref polyOverlapX, ref polyOverlapY);

            var unionArea = area1 + area2 - area3;
            var overlapRatio = area3 / unionArea;
            return overlapRatio;
        }

        /// <summary>
        /// x1 and y1 hold polygon 1 in slots 0-3 and polygon 2 in slots 4-7. The overlap shape is
        /// filled from two kinds of points. Vertices of either polygon lying inside the other go to
        /// slots 0 and 2, and crossings between polygon 1's edges and polygon 2's edges go to slots
        /// 1 and 3. The first find of each kind fills its first slot and later finds overwrite the
        /// second. Slots never filled keep their incoming values.
        /// </summary>
        private static void FindOverlapAreas(double[] x1, double[] y1, out double area1, out double area2, out double area3, ref double[] polyOverlapX, ref double[] polyOverlapY)
        {
            double[] x = new double[4];
            double[] y = new double[4];
            double[] xin1 = new double[4];
            double[] yin1 = new double[4];
            double[] xin2 = new double[4];
            double[] yin2 = new double[4];

            for (var p = 0; p < 4; p++)
            {
                xin1[p] = x1[p];
                yin1[p] = y1[p];
                xin2[p] = x1[p + 4];
                yin2[p] = y1[p + 4];
            }

            bool foundFirstPoint = false;
            bool foundSecondPoint = false;

            for (var p = 0; p < 4; p++)
            {
                x[0] = x1[p];
                y[0] = y1[p];
                x[1] = x1[(p + 1) % 4];
                y[1] = y1[(p + 1) % 4];

                if (PointInPolygon(x1[p], y1[p], xin2, yin2, 4))
                {
                    if (foundFirstPoint)
                    {
                        polyOverlapX[2] = x1[p];
                        polyOverlapY[2] = y1[p];
                    }
                    else
                    {
                        polyOverlapX[0] = x1[p];
                        polyOverlapY[0] = y1[p];
                        foundFirstPoint = true;
                    }
                }

                if (PointInPolygon(x1[p + 4], y1[p + 4], xin1, yin1, 4))
                {
                    if (foundFirstPoint)
                    {
                        polyOverlapX[2] = x1[p + 4];
                        polyOverlapY[2] = y1[p + 4];
                    }
                    else
                    {
                        polyOverlapX[0] = x1[p + 4];
                        polyOverlapY[0] = y1[p + 4];
                        foundFirstPoint = true;
                    }
                }

                for (var pp = 0; pp < 4; pp++)
                {
                    x[2] = x1[4 + pp];
                    y[2] = y1[4 + pp];
                    x[3] = x1[4 + (pp + 1) % 4];
                    y[3] = y1[4 + (pp + 1) % 4];

                    var intersect = false;
                    double xInt = 0;
                    double yInt = 0;

                    TestIntersect(x, y, out xInt, out yInt, out intersect);
                    if (intersect)
                    {
                        if (foundSecondPoint)
                        {
                            polyOverlapX[3] = xInt;
                            polyOverlapY[3] = yInt;
                        }
                        else
                        {
                            polyOverlapX[1] = xInt;
                            polyOverlapY[1] = yInt;
                            foundSecondPoint = true;
                        }
                    }
                }
            }
            CalcArea(xin1, yin1, out area1);
            CalcArea(xin2, yin2, out area2);
            CalcArea(polyOverlapX, polyOverlapY, out area3);
        }

        /// <summary>
        /// Casts a horizontal segment 1000 units to the right of the point and counts the polygon
        /// edges it crosses, as reported by TestIntersect. An odd count means the point is treated
        /// as inside. Edges beyond the segment's end are not counted.
        /// </summary>
        private static bool PointInPolygon(double x, double y, double[] polyX, double[] polyY, int numPolyPts)
        {
            double[] xln = new double[4];
            double[] yln = new double[4];
            double xInt = 0;
            double yInt = 0;
            bool intersect = false;

            int intersections = 0;
            xln[0] = x;
            yln[0] = y;

            xln[1] = x + 1000;
            yln[1] = y;

            for (var p = 0; p < numPolyPts; p++)
            {
                xln[2] = polyX[p];
                yln[2] = polyY[p];
                xln[3] = polyX[(p + 1) % numPolyPts];
                yln[3] = polyY[(p + 1) % numPolyPts];

                intersect = false;

                TestIntersect(xln, yln, out xInt, out yInt, out intersect);
                if (intersect)
                {
                    intersections++;
                }

            }

            return ((intersections % 2) == 1);
        }

        /// <summary>
        /// Computes a quadrilateral's area as its bounding box minus four corner triangles, each
        /// cut off between an extreme-x corner and an extreme-y corner. Coordinates are first
        /// scaled as degrees: y by 111194, and x by 111194 times the cosine of y[0] in degrees.
        /// Worked example before scaling: corners (0,1), (1,2), (2,1), (1,0) give a 2-by-2 box of
        /// area 4, minus four triangles of 0.5 each, so the area is 2.
        /// </summary>
        private static void CalcArea(double[] x, double[] y, out double totalArea)
        {
            double[] xCorners = new double[4];
            double[] yCorners = new double[4];
            double[] dif = new double[5];


            const double metersPerDegreeLat = 111194;
            var metersPerDegreeLon = Math.Cos(y[0] * Math.PI / 180);
            var maxX = -1E+08;
            var minX = 1E+08;
            var minY = 1E+08;
            var maxY = -1E+08;
            var minXIndex = 0;
            var maxXIndex = 2;
            var minYIndex = 3;
            var maxYIndex = 1;
            for (var i = 0; i < 4; i++)
            {
                xCorners[i] = x[i] * metersPerDegreeLat * metersPerDegreeLon;
                yCorners[i] = y[i] * metersPerDegreeLat;

                minX = Math.Min(minX, xCorners[i]);
                maxX = Math.Max(maxX, xCorners[i]);
                minY = Math.Min(minY, yCorners[i]);
                maxY = Math.Max(maxY, yCorners[i]);
            }

            // Every extreme matches at least one corner, so each starting index is overwritten.
            // When several corners share an extreme, the last matching index wins.
            for (var i = 0; i < 4; i++)
            {
                if (xCorners[i] == minX)
                {
                    minXIndex = i;
                }
                if (xCorners[i] == maxX)
                {
                    maxXIndex = i;
                }
                if (yCorners[i] == minY)
                {
                    minYIndex = i;
                }
                if (yCorners[i] == maxY)
                {
                    maxYIndex = i;
                }
            }


            var enclosingWidthX = maxX - minX;
            var enclosingHeightY = maxY - minY;
            var distCornOffLeft = yCorners[minXIndex] - minY;
            var distCornOffRight = maxY - yCorners[minXIndex];
            var distCornOffTop = maxY - yCorners[maxXIndex];
            var distCornOffBottom = yCorners[maxXIndex] - minY;

            var widthOffTop = maxX - xCorners[maxYIndex];
            var widthOffBottom = maxX - xCorners[minYIndex];

            var heightOffLeft = xCorners[maxYIndex] - minX;
            var heightOffRight = xCorners[minYIndex] - minX;

            dif[0] = enclosingWidthX * enclosingHeightY;
            dif[1] = (distCornOffLeft * heightOffRight) / 2;
            dif[2] = (distCornOffRight * heightOffLeft) / 2;
            dif[3] = (distCornOffTop * widthOffTop) / 2;
            dif[4] = (distCornOffBottom * widthOffBottom) / 2;

            totalArea = dif[0];

            for (var i = 0; i < 4; i++)
            {
                totalArea = totalArea - dif[i + 1];
            }
        }

        /// <summary>
        /// Tests segment 0-1 against segment 2-3 using slope-intercept lines. Parallel or vertical
        /// segments report no intersection at (0, 0). Otherwise the crossing of the two lines is
        /// computed, and intersect is true only if its x lies within both segments' x ranges.
        /// Example: (0,0)-(2,2) and (0,2)-(2,0) have slopes 1 and -1 and intercepts 0 and 2, so x =
        /// 2 / 2 = 1 and y = 1, inside both ranges.
        /// </summary>
        private static void TestIntersect(double[] x, double[] y, out double xInt, out double yInt, out bool intersect)
        {
            //Default Intersect to false
            intersect = false;
            //Default xInt to 0
            xInt = 0;
            //Default yInt to 0
            yInt = 0;

            //Initial and final vertex of first line segment
            var v1 = 0;
            // Ordering each segment's endpoints by x lets xMin1 and xMax1, and later x[v1] and
            // x[v2], serve directly as the ranges for the final check.
            var v2 = 1;
            //Sort the points on the line by x
            if (x[v2] < x[v1])
            {
                v1 = 1;
                v2 = 0;
            }

            //X Min of first line segment
            var xMin1 = x[v1];
            //X Max of first line segment	
            var xMax1 = x[v2];
            //Delta X of first line segment
            var deltaX1 = x[v2] - x[v1];
            //Flag indicating whether first line segment rises/drops vertically
            var isVertical1 = deltaX1 == 0;
            //Delta Y of first line segment
            var deltaY1 = y[v2] - y[v1];
            //Slope of first line segment
            var m1 = deltaY1 / deltaX1;
            //Y Intercept of first line segment
            var b1 = y[v1] - x[v1] * m1;

            //Initial and final vertex of second line segment
            v1 = 2;
            v2 = 3;

            //Sort the points on the line by x
            if (x[v2] < x[v1])
            {
                v1 = 3;
                v2 = 2;
            }

            //Delta X of second line segment
            deltaX1 = x[v2] - x[v1];
            //Flag indicating whether second line segment rises/drops vertically
            var isVertical2 = deltaX1 == 0;
            //Delta Y of second line segment
            deltaY1 = y[v2] - y[v1];
            //Slope of second line segment
            var m2 = deltaY1 / deltaX1;
            //Y Intercept of second line segment
            var b2 = y[v1] - x[v1] * m2;

            //Determine the intersection point
            if (m1 == m2)
            {
                return;
            }
            if (isVertical1 || isVertical2)
            {
                return;
            }
            //If not vertical, xInt calculation will be OK
            //If not vertical, yInt calculation will be OK
            else
            {
                xInt = (b2 - b1) / (m1 - m2);
                yInt = m1 * ((b2 - b1) / (m1 - m2)) + b1;
            }

            //Determine if the intersection point is part of both line segments
            var onLine1 = (xInt >= xMin1) & (xInt <= xMax1);
            // Comparing only x ranges is enough here. The point already lies on both non-vertical
            // lines, and on such a line the x range alone decides whether the point falls within
            // the segment.
            var onLine2 = (xInt >= x[v1]) & (xInt <= x[v2]);
            intersect = onLine1 && onLine2;
        }

        #endregion
    }
}
