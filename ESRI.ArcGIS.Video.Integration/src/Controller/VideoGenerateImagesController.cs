/*
 * Saves still frames from a video as JPEG files, one per user-set span of playback time, each
 * beside a same-named CSV file with a header row and one row of flight and sensor metadata. The
 * constructor picks an output folder under the default geodatabase's folder, or the temp path if
 * that lookup throws, and subscribes to player calls so a seek resets the timing.
 * StartGeneratingImages makes sure the folder exists and then subscribes to metadata changes. Each
 * metadata event compares the player's elapsed time with the time of the last capture; a capture
 * starts a task that snaps the frame and builds the CSV text, and a continuation writes that text.
 * StopGeneratingImages and Dispose remove the subscriptions.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Input;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Logging;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    public class VideoGenerateImagesController : AbstractNotifyPropertyChanged, IVideoGenerateImagesController, IDisposable
    {
        #region Variables
        private static readonly ILog log = ApplicationLog.GetLog(typeof(VideoGenerateImagesController));

        /// <summary>
        /// Folder of the default geodatabase, or the temp path; the output folder name is appended
        /// to it with a backslash.
        /// </summary>
        private string _defaultDirectory = string.Empty;
        private bool _isGenerateImagesEnabled;
        private TimeSpan _imageCaptureInterval;
        /// <summary>
        /// Player elapsed time at the last capture, seek or rewind; the capture interval is
        /// measured from this baseline.
        /// </summary>
        private TimeSpan _elapsedTime = new TimeSpan(0);
        /// <summary>
        /// When true, the next metadata event with four frame corners is captured whatever the
        /// interval; Start, a seek and a rewind set it.
        /// </summary>
        private bool _captureNextFrame = true;
        private readonly TimeSpan _defaultImageCaptureInterval = new TimeSpan(0, 0, 0, 1); // 1 sec = 1000 milliseconds. 30 fps should be .033
        private IVideoItem _videoItem;
        private DirectoryInfo _imageOutputDirectory;

        #endregion

        #region Constructor

        /// <summary>
        /// The seek handler is attached here rather than in Start, so seeks reset the baseline even
        /// while images are not being generated; Dispose detaches it.
        /// </summary>
        public VideoGenerateImagesController(IVideoItem videoItem)
        {
            this._videoItem = videoItem;

            this.IsGenerateImagesEnabled = false;
            this.ImageCaptureInterval = this._defaultImageCaptureInterval;
            this._videoItem.VideoMasterController.VideoPlayerController.PlayerFunctionCalled += new EventHandler<VideoPlayerFunctionEventArgs>(this.VideoPlayerController_PlayerFunctionCalled);
            // Any exception while reading the default geodatabase path falls back to the system
            // temp folder.
            try
            {
                var gxCatalogDefaultDatabase = GeneralArcObjectsFunctions.GetGxCatalogDefaultDatabase();
                var directoryName = Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);
                this._defaultDirectory = directoryName;
            }
            catch (Exception)
            {
                this._defaultDirectory = Path.GetTempPath();
            }

            // Live streams drop the extension from ShortName and file items keep it, so "clip.mp4"
            // gives folder "clip" or "clip.mp4". The folder is not created here;
            // StartGeneratingImages creates it.
            if (videoItem.VideoItemInfo.IsLiveStream)
            {
                this.ImageOutputDirectory = new DirectoryInfo(this._defaultDirectory + "\\" + Path.GetFileNameWithoutExtension(this._videoItem.VideoItemInfo.ShortName));
            }
            else
            {
                this.ImageOutputDirectory = new DirectoryInfo(this._defaultDirectory + "\\" + this._videoItem.VideoItemInfo.ShortName);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the image path as prefix + time part + extension. With a metadata timestamp the
        /// time part is that timestamp formatted and passed through RemoveInvalidFileNameChars with
        /// spaces removed. Without one, a live stream uses the local clock and a file item uses
        /// elapsed seconds to two decimals, so 12.345 s gives "12.35.". The file-item branch reads
        /// elapsedSeconds.Value, so callers must pass a value.
        /// </summary>
        private FileInfo CreateImageFileInfo(TimeSpan? elapsedSeconds, DateTime? metadataInfoTimeStamp, DirectoryInfo imageDirectory, IVideoItem videoItem, ImageExtension imageExtension = ImageExtension.jpg)
        {
            string terminateName = string.Empty;
            // The format ends in a dot so the extension can be appended directly.
            string dateTimeFormat = "MM.dd.yyyy_H.mm.ss.ff.";

            if (this._videoItem.VideoItemInfo.IsLiveStream)
            {
                if (metadataInfoTimeStamp.HasValue)
                {
                    terminateName = metadataInfoTimeStamp.Value.ToString(dateTimeFormat).RemoveInvalidFileNameChars().RemoveChars(new HashSet<char>() { ' ' });
                }
                else
                {
                    DateTime dateTNow = DateTime.Now;
                    terminateName = dateTNow.ToString(dateTimeFormat);
                }
            }
            else
            {
                if (metadataInfoTimeStamp.HasValue)
                {
                    terminateName = metadataInfoTimeStamp.Value.ToString(dateTimeFormat).RemoveInvalidFileNameChars().RemoveChars(new HashSet<char>() { ' ' });
                }
                else
                {
                    terminateName = string.Format("{0:0.00}.", elapsedSeconds.Value.TotalSeconds);
                }
            }

            string prefix = string.Empty;
            if (videoItem.VideoItemInfo.IsLiveStream)
            {
                prefix = "";
            }
            else
            {
                prefix = (videoItem.VideoItemInfo.ShortName.RemoveInvalidFileNameChars() + "."); 
            }

            // Compute the extra characters we're adding so we can avoid the Path too long exception.
            
            int extraCharLength = imageDirectory.FullName.Count() + prefix.Count() + terminateName.Count() + 4;
            // Only the prefix is shortened, by the excess and never below zero length: a total of
            // 270 with a 30-character prefix leaves a 20-character prefix. The time part is never
            // shortened.
            if (extraCharLength > 260)
            {
                int excess = extraCharLength - 260;
                prefix = prefix.Truncate(Math.Max(0, prefix.Length - excess));
            }

            // Concatenating the enum uses its name, so prefix "clip.mp4." and time part "12.35."
            // give "clip.mp4.12.35.jpg".
            string file = file = prefix + terminateName + imageExtension;

            var filePath = Path.Combine(imageDirectory.FullName, file);
            var newFile = new FileInfo(filePath);
            return newFile;
        }

        /// <summary>
        /// Runs on each metadata change while generating. Example with a 1 s interval and a
        /// baseline of 5.0 s: an event at 5.6 s gives 0.6 s and is skipped; one at 6.1 s gives 1.1
        /// s, is captured, and moves the baseline to 6.1 s. If player time drops below the
        /// baseline, as after a rewind, the baseline resets and a capture is armed, so the
        /// difference is never negative.
        /// </summary>
        private void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            try
            {
                //it's possible elapsed time will be less than our last elapsed time if the player was rewound
                if (this._videoItem.VideoMasterController.VideoPlayerController.ElapsedTime < this._elapsedTime)
                {
                    this._elapsedTime = this._videoItem.VideoMasterController.VideoPlayerController.ElapsedTime;
                    this._captureNextFrame = true;
                }

                //determine if it's time to snap another frame based on the imageCaptureInterval defined by the user
                TimeSpan totalElapsedTime = this._videoItem.VideoMasterController.VideoPlayerController.ElapsedTime - this._elapsedTime;
                
                if (this._isGenerateImagesEnabled)
                {
                    // A pending first capture also snaps, so the first metadata after Start, a seek or a
                    // rewind reset is captured at once instead of waiting a full interval.
                    if (this._captureNextFrame || totalElapsedTime >= this.ImageCaptureInterval)
                    {
                        this._captureNextFrame = false;

                        // The baseline moves and the pending flag clears before the corner check,
                        // so an event without exactly four corners uses up that interval and no
                        // image is written for it.
                        this._elapsedTime = this._videoItem.VideoMasterController.VideoPlayerController.ElapsedTime;

                        if (e.MetadataInfo2.FrameCorners != null && e.MetadataInfo2.FrameCorners.Count() == 4)
                        {
                            // The task reads the player's elapsed time and the baseline field when
                            // it runs rather than when the event fired, so the file name and the
                            // CSV row reflect those later values.
                            Task.Factory.StartNew(() =>
                                {
                                    string strCSVData = string.Empty;
                                FileInfo fileInfo = CreateImageFileInfo(this._videoItem.VideoMasterController.VideoPlayerController.ElapsedTime, e.MetadataInfo2.Timestamp, this._imageOutputDirectory, this._videoItem, ImageExtension.jpg);
                                this._videoItem.VideoMasterController.VideoImageryController.SnapFrameToFile(fileInfo.FullName);

                                // Header of 25 columns: ImageName, the 23 fields from
                                // GetMetadataValuesAsString when there are four corners, and Video
                                // Source, in matching order.
                                strCSVData = "ImageName, Frame Center Latitude, Frame Center Longitude, Sensor Altitude, Sensor Latitude, Sensor Longitude, Platform Heading, Platform Pitch, Platform Roll, Sensor Relative Azimuth, Sensor Relative Elevation, Sensor Relative Roll, Precision Time Stamp Esri, Precision Time Stamp, Elapsed Video Time, Sensor Horizontal Field Of View, Offset Corner Latitude Point 1, Offset Corner Longitude Point 1, Offset Corner Latitude Point 2, Offset Corner Longitude Point 2, Offset Corner Latitude Point 3, Offset Corner Longitude Point 3, Offset Corner Latitude Point 4, Offset Corner Longitude Point 4, Video Source" + '\n';

                                strCSVData += fileInfo.Name +", " + GetMetadataValuesAsString(e.MetadataInfo2, this._elapsedTime) + ", " + this._videoItem.VideoItemInfo.FormattedSourceUri;

                                return new Tuple<string, string>(fileInfo.FullName, strCSVData); }).ContinueWith((prevTask) => {

                                    //Write out metadata data.
                                    if (prevTask.Result.Item2 != null)
                                       
                                    {
                                        // The CSV takes the image's folder and base name, so
                                        // "C:\out\clip.mp4.12.35.jpg" gives
                                        // "C:\out\clip.mp4.12.35.csv"; FileMode.Create overwrites
                                        // a file of that name.
                                        var directoryPath = Path.GetDirectoryName(prevTask.Result.Item1) + "\\"  + Path.GetFileNameWithoutExtension(prevTask.Result.Item1) + ".csv";
                                        byte[] encodedText = Encoding.UTF8.GetBytes(prevTask.Result.Item2);

                                        // The UTF-8 bytes are written in one call, and
                                        // FileShare.None keeps other handles off the file until it
                                        // closes.
                                        using (var sourceStream = new FileStream(directoryPath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 1028, useAsync: true))
                                        {
                                            sourceStream.Write(encodedText, 0, encodedText.Length);
                                        }
                                    }
                                });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only errors raised synchronously in this handler are logged here; the snapshot
                // and CSV tasks run after the handler returns.
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the metadata fields in the CSV header's order, between ImageName and Video
        /// Source. A missing attribute adds an empty field, so later values keep their column.
        /// </summary>
        private string GetMetadataValuesAsString(MetadataInfo2 metadataInfo, TimeSpan elapsedTime)
        {
            #region rPTS-based metadata

            // Starts as null; C# string concatenation treats null as empty, so the first append
            // yields just the value and its separator.
            string clipboardText = null;

            //frame center latitude
            MetadataAttribute attribute;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_FRAME_CENTER_LATITUDE, out attribute))
            {
                clipboardText += attribute.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            //frame center longitude
            MetadataAttribute attribute2;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_FRAME_CENTER_LONGITUDE, out attribute2))
            {
                clipboardText += attribute2.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            //altitude
            MetadataAttribute attribute3;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_TRUE_ALTITUDE, out attribute3))
            {
                clipboardText += attribute3.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            //sensor latitude
            MetadataAttribute attribute4;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_LATITUDE, out attribute4))
            {
                clipboardText += attribute4.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            //sensor longitude
            MetadataAttribute attribute5;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_LONGITUDE, out attribute5))
            {
                clipboardText += attribute5.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            //platform heading
            MetadataAttribute attribute6;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_PLATFORM_HEADING_ANGLE, out attribute6))
            {
                clipboardText += attribute6.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            //platform pitch
            MetadataAttribute attribute7;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_PLATFORM_PITCH_ANGLE, out attribute7))
            {
                clipboardText += attribute7.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            //platform roll
            MetadataAttribute attribute8;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_PLATFORM_ROLL_ANGLE, out attribute8))
            {
                clipboardText += attribute8.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            //sensor relative azimuth
            MetadataAttribute attribute9;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_RELATIVE_AZIMUTH_ANGLE, out attribute9))
            {
                clipboardText += attribute9.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            //sensor relative elevation
            MetadataAttribute attribute10;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_RELATIVE_ELEVATION_ANGLE, out attribute10))
            {
                clipboardText += attribute10.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            //sensor relative roll
            MetadataAttribute attribute11;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_RELATIVE_ROLL_ANGLE, out attribute11))
            {
                clipboardText += attribute11.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            // The timestamp is written twice, in two formats, or as two empty fields. The elapsed
            // video time that follows uses days.hours:minutes:seconds.milliseconds, so 65.25 s
            // gives "00.00:01:05.250".
            if (metadataInfo.Timestamp != null)
            {
                clipboardText += metadataInfo.Timestamp.Value.ToString("MM-dd-yyyy HH:mm:ss")+", ";
                clipboardText += metadataInfo.Timestamp.Value.ToString("yyyy/MM/dd H:mm:ss.fff")+", ";
            }
            else
            {
                clipboardText += ", , ";
            }

            //video time
            clipboardText += elapsedTime.ToString(@"dd\.hh\:mm\:ss\.fff")+", ";

            //sensor fov
            MetadataAttribute attribute15;
            if (metadataInfo.MetadataAttributes.TryGetValue(MetaDataUID.UID_SENSOR_HORIZONTAL_FIELD_OF_VIEW, out attribute15))
            {
                clipboardText += attribute15.Value.ToString() + ", ";
            }
            else
            {
                clipboardText += ", ";
            }

            // Each corner adds Y then X, matching the latitude-then-longitude header order; four
            // corners give eight fields.
            if (metadataInfo.FrameCorners != null)
            {

                for (int i = 0; i < metadataInfo.FrameCorners.Count(); i++)
                {
                    clipboardText += metadataInfo.FrameCorners[i].Y.ToString() + ", " + metadataInfo.FrameCorners[i].X.ToString() + ", ";
                }
            }

            // Trim drops the trailing space and TrimEnd the final comma, so "1.5, 2.5, " becomes
            // "1.5, 2.5" before the caller appends ", " and the source.
            if (clipboardText != null)
            {
                clipboardText = clipboardText.Trim();
                clipboardText = clipboardText.TrimEnd(',');
            }

            #endregion

            return clipboardText;
        }

        /// <summary>
        /// Returns the metadata timestamp formatted for a file name, or a substitute if no metadata timestamp exists.
        /// </summary>
        public static string GetFormattedMetadataInfoTimestamp(IVideoItem videoItem, MetadataInfo2 metadataInfo, string dateTimeStringFormat = "MM/dd/yyyy H:mm:ss.ff")
        {
            string dateTimeReplacement = string.Empty;

            if (videoItem.VideoItemInfo.IsLiveStream)
            {
                if (metadataInfo.Timestamp != null)
                {
                    dateTimeReplacement = metadataInfo.Timestamp.Value.ToString(dateTimeStringFormat).RemoveInvalidFileNameChars().RemoveChars(new HashSet<char>() { ' ' });
                }
                else
                {
                    dateTimeReplacement = DateTime.Now.ToString(dateTimeStringFormat);
                }
            }
            else
            {
                if (metadataInfo.Timestamp != null)
                {
                    dateTimeReplacement = metadataInfo.Timestamp.Value.ToString(dateTimeStringFormat).RemoveInvalidFileNameChars().RemoveChars(new HashSet<char>() { ' ' });
                }
                else
                {
                     dateTimeReplacement = String.Format("{0:0.00}.", videoItem.VideoMasterController.VideoPlayerController.ElapsedTime.TotalSeconds);
                }
            }

            return dateTimeReplacement;
        }

        #endregion

        #region Event Handlers.
        /// <summary>
        /// A seek moves the baseline to the new player position, so the next interval is measured
        /// from the seek point and not from the last capture.
        /// </summary>
        private void VideoPlayerController_PlayerFunctionCalled(object sender, VideoPlayerFunctionEventArgs e)
        {
            try
            {
                if (e.PlayerFunction == PlayerFunctions.Seek)
                {
                    this._elapsedTime = this._videoItem.VideoMasterController.VideoPlayerController.ElapsedTime;
                    this._captureNextFrame = true;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set only by the constructor, Start and Stop; each change raises PropertyChanged for
        /// binding.
        /// </summary>
        public bool IsGenerateImagesEnabled
        {
            get { return this._isGenerateImagesEnabled; }
            private set
            {
                this._isGenerateImagesEnabled = value;
                OnPropertyChanged("IsGenerateImagesEnabled");
            }
        }

        /// <summary>
        /// Read on every metadata event, so a change applies at once. No validation: a zero or
        /// negative interval captures every event that has four corners.
        /// </summary>
        public TimeSpan ImageCaptureInterval
        {
            get { return this._imageCaptureInterval; }
            set
            {
                this._imageCaptureInterval = value;
                OnPropertyChanged("ImageCaptureInterval");
            }
        }

        /// <summary>
        /// Start creates this folder if it does not exist; a folder set from outside replaces the
        /// one chosen in the constructor.
        /// </summary>
        public DirectoryInfo ImageOutputDirectory
        {
            get { return this._imageOutputDirectory; }
            set
            {
                this._imageOutputDirectory = value;
                OnPropertyChanged("ImageOutputDirectory");
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Ensures the output folder exists before subscribing to metadata. A null folder is
        /// rebuilt from the full ShortName for both live streams and files. Refresh reloads the
        /// cached Exists value, which the check below relies on after Create.
        /// </summary>
        public void StartGeneratingImages()
        {
            try
            {
                //if the OutputImageDirectory has been deleted since it was originally created, create it again
                if (this.ImageOutputDirectory == null || (this.ImageOutputDirectory != null && this.ImageOutputDirectory.FullName == null))
                {
                    this.ImageOutputDirectory = new DirectoryInfo(this._defaultDirectory + "\\" + this._videoItem.VideoItemInfo.ShortName);
                    this.ImageOutputDirectory.Create();
                }
                else if (this.ImageOutputDirectory != null && this.ImageOutputDirectory.FullName != null && !this.ImageOutputDirectory.Exists)
                {
                    this.ImageOutputDirectory.Create();
                }

                this.ImageOutputDirectory.Refresh();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }


            // If the folder is still missing, for example because Create failed and was logged,
            // generation stays off, a message box is shown and no subscription is made.
            if (this.ImageOutputDirectory == null || !this.ImageOutputDirectory.Exists)
            {
                this.IsGenerateImagesEnabled = false;
                MessageBox.Show("The image output directory could not be found. Please check to make sure it exists and that you have permissions.", "Generate Images", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Arms an immediate capture before subscribing, so the first metadata event after
            // Start yields an image. The toggle command calls Start only while disabled, so each
            // Start adds one subscription.
            this._captureNextFrame = true;
            this._videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged += new EventHandler<VideoMetadataEventArgs>(this.MetadataProducer_VideoMetadataChanged);
            this.IsGenerateImagesEnabled = true;
        }

        /// <summary>
        /// Removing a delegate made from the same method and instance detaches the Start
        /// subscription; removing one that is not attached does nothing. Tasks already started
        /// still finish writing.
        /// </summary>
        public void StopGeneratingImages()
        {
            this._videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= new EventHandler<VideoMetadataEventArgs>(this.MetadataProducer_VideoMetadataChanged);
            this.IsGenerateImagesEnabled = false;
        }

        /// <summary>
        /// Creates one RelayCommand on first access and caches it. It calls Stop when generating
        /// and Start otherwise, and logs any exception.
        /// </summary>
        public ICommand StartStopGeneratingImagesCommand
        {
            get
            {
                if (this.startStopGeneratingImagesCommand == null)
                {
                    this.startStopGeneratingImagesCommand = new RelayCommand(() =>
                    {
                        try
                        {
                            if (this._isGenerateImagesEnabled)
                            {
                                StopGeneratingImages();
                            }
                            else
                            {
                                StartGeneratingImages();
                            }

                        }
                        catch (Exception ex)
                        {
                            log.Error(ex.Message, ex);
                        }

                    }, () => CanStartStopGeneratingImages());
                }

                return this.startStopGeneratingImagesCommand;
            }

        }
        #endregion

        private ICommand startStopGeneratingImagesCommand;

        /// <summary>
        /// Always returns true, so the toggle command is always enabled.
        /// </summary>
        private bool CanStartStopGeneratingImages()
        {
            return true;
        }

        #region IDisposable Members

        /// <summary>
        /// Makes repeated Dispose calls do nothing after the first.
        /// </summary>
        bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer is not needed, so the runtime skips it.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose detaches the metadata and seek handlers; the finalizer path
        /// sets the flag and touches no other object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                this._videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= new EventHandler<VideoMetadataEventArgs>(this.MetadataProducer_VideoMetadataChanged);

                this._videoItem.VideoMasterController.VideoPlayerController.PlayerFunctionCalled -= new EventHandler<VideoPlayerFunctionEventArgs>(this.VideoPlayerController_PlayerFunctionCalled);
            }

            disposed = true;
        }

        /// <summary>
        /// Calls Dispose(false), which only marks the instance disposed.
        /// </summary>
        ~VideoGenerateImagesController()
        {
            Dispose(false);
        }
        #endregion
    }
}
