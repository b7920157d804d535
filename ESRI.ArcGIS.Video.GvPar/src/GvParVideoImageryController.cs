using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.CoordinateConversion.Conversion;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.GvPar.Properties;
using log4net;
using Point = System.Windows.Point;

// ReSharper disable once CheckNamespace
namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    /// <summary>
    /// Implementation of the IVideoImageryController interface for a Global Video MPEG-2 file
    /// </summary>
    // ReSharper disable once InheritdocConsiderUsage
    public class GvParVideoImageryController : AbstractNotifyPropertyChanged, IVideoImageryController, IDisposable
    {
        #region Private Methods

        /// <summary>
        /// Creates an file name for a snapped frame based on the parameters set
        /// on the video item playback controls
        /// </summary>
        /// <returns>String representing the file name</returns>
        private FileInfo CreateImageFileInfo()
        {
            string shortName;
            // The trailing dot ends every timestamp so that the extension can follow directly.
            // With no metadata time, the stamp is the playback position instead, e.g. 12.5 s gives
            // "12.50.", so a clip named Clip yields "Clip_12.50.png".
            const string defaultFormat = "MM.dd.yyyy_H.mm.ss.ff.";

            // Live streams have no file short name, so the name starts with the timestamp. The
            // underscore otherwise separates the short name from the timestamp.
            if (videoItem.VideoItemInfo.IsLiveStream)
            {
                shortName = "";
            }
            else
            {
                shortName = videoItem.VideoItemInfo.ShortName.RemoveInvalidFileNameChars() + "_";
            }

            FileInfo imageFileInfo = null;

            string imagetTimeStampStr = string.Empty;
            if (videoItem.VideoItemInfo.IsLiveStream)
            {
                if (metadataInfoTimestamp.HasValue)
                {
                    var date = metadataInfoTimestamp.Value;
                    imagetTimeStampStr = date.ToString(defaultFormat).RemoveInvalidFileNameChars().RemoveChars(new HashSet<char>(new[] { ' ' }));
                }
                else
                {
                    // A live stream has no playback position to fall back on, so the local clock
                    // is used when the metadata carries no time.
                    DateTime nowTime = DateTime.Now;
                    imagetTimeStampStr = nowTime.ToString(defaultFormat);
                }
            }
            else
            {
                if (metadataInfoTimestamp.HasValue)
                {
                    imagetTimeStampStr =
                        metadataInfoTimestamp.Value.ToString(defaultFormat).RemoveInvalidFileNameChars()
                            .RemoveChars(new HashSet<char>(new[] { ' ' }));
                }
                else
                {
                    // The position is read from the primary player, while frames are snapped from
                    // the current player.
                    imagetTimeStampStr = $"{GetPrimaryPlayer().PositionInfo.CurrentTimeSpan().TotalSeconds:0.00}.";
                }
            }

            // The 4 extra characters cover the path separator and a three-letter extension.
            int totalPathLength = ImageOutputDirectory.FullName.Count() + shortName.Count() + imagetTimeStampStr.Count() + 4;

            // 260 is the Windows path limit. Only the short name is shortened: a total of 270
            // trims 10 characters from it. If that is not enough, it shrinks to empty and the
            // directory plus timestamp may still exceed the limit.
            if (totalPathLength > 260)
            {
                var problemChars = totalPathLength - 260;
                shortName = shortName.Truncate(Math.Max(0, shortName.Length - problemChars));
            }

            var name = $"{shortName}{imagetTimeStampStr}{_selectedImageExtension}";
            var fullPath = Path.Combine(ImageOutputDirectory.FullName, name);
            imageFileInfo = new FileInfo(fullPath);

            return imageFileInfo;
        }

        /// <summary>
        /// Finds the local corners of the area of interest in the frame
        /// </summary>
        /// <param name="frameCorners">Metadata frame array of corners</param>
        /// <param name="roiRectangle">The area of interest of the video frame window</param>
        /// <param name="outSize">Out size.</param>
        /// <param name="localCorners">The local corners of frame</param>
        private void FindLocalCorners(
            WKSPointZ[] frameCorners,
            System.Drawing.Rectangle roiRectangle,
            System.Drawing.Size outSize,
            ref WKSPointZ[] localCorners)
        {
            // All four corners are copied first so that each Z value is kept. Only X and Y are
            // replaced below. Both arrays need at least four entries.
            var cornersMap = new List<Point>();
            for (int i = 0; i < 4; i++)
            {
                cornersMap.Add(new Point(frameCorners[i].X, frameCorners[i].Y));
                localCorners[i] = frameCorners[i];
            }

            // The projection maps pixel positions in a frame of outSize onto the four ground
            // corners of the full frame.
            var videoProj = VideoCoordinateConversion.CreateNewVideoProjection(
                outSize.Width,
                outSize.Height,
                cornersMap
                );

            var left = roiRectangle.X;
            var right = left + roiRectangle.Width;
            var top = roiRectangle.Y;
            var bottom = top + roiRectangle.Height;
            var cornersActual = new System.Windows.Point[4];
            var mapCorners = new Point[4];

            // The rectangle corners run clockwise from top-left. That order has to match
            // frameCorners, because the results take their place as the corners of the saved
            // image.
            cornersActual[0] = new System.Windows.Point(left, top);
            cornersActual[1] = new System.Windows.Point(right, top);
            cornersActual[2] = new System.Windows.Point(right, bottom);
            cornersActual[3] = new System.Windows.Point(left, bottom);

            for (int i = 0; i < 4; i++)
            {
                mapCorners[i] = videoProj.VideoToMapPoint(cornersActual[i]);
                localCorners[i].X = mapCorners[i].X;
                localCorners[i].Y = mapCorners[i].Y;
            }
        }

        private AvDLL.Player GetPrimaryPlayer()
        {
            // The cast fails unless the item's master controller is a GvParVideoMasterController.
            var localVMC = (GvParVideoMasterController)videoItem.VideoMasterController;
            return localVMC.PrimaryPlayer;
        }

        private AvDLL.Player GetCurrentPlayer()
        {
            var localVMC = (GvParVideoMasterController)videoItem.VideoMasterController;
            return localVMC.CurrentPlayer;
        }

        /// <summary>
        /// Save the current video frame to the ImageOutputDirectory
        /// </summary>
        private void SaveCurrentFrameToFileAndApplyProjectiveXForm()
        {
            if (Directory.Exists(ImageOutputDirectory.FullName) == false)
            {
                MessageBox.Show("The output directory does not exist." + Environment.NewLine + ImageOutputDirectory.FullName, "Save Video Frame", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var imageFileInfo = CreateImageFileInfo();

            // Without four ground corners the frame cannot be georeferenced. It is saved as a
            // plain image, and no unique name is sought.
            if (frameCorners == null || frameCorners.Count() != 4)
            {
                if ((_selectedImageExtension == ImageExtension.ntf) || (_selectedImageExtension == ImageExtension.pgw) ||
                    (_selectedImageExtension == ImageExtension.tfw))
                {
                    // Setting the field keeps png for later snaps too, and raises no property
                    // change.
                    _selectedImageExtension = ImageExtension.png;
                    imageFileInfo = new FileInfo(imageFileInfo.DirectoryName + @"\"
                        + Path.GetFileNameWithoutExtension(imageFileInfo.FullName)
                        + "." + ImageExtension.png);
                }

                // An existing file of that name is left untouched and nothing is written.
                if (File.Exists(imageFileInfo.FullName) == false)
                {
                    GetCurrentPlayer().Snap(imageFileInfo.FullName);
                }
            }
            else
            {
                //If a file with the desired name already exists, append an _1 to the name.
                if (File.Exists(imageFileInfo.FullName) == true)
                {
                    var name = Path.GetFileNameWithoutExtension(imageFileInfo.Name);
                    var folder = Path.GetDirectoryName(imageFileInfo.FullName);
                    var newName = string.Empty;
                    // Tries _1, _2 and so on, taking the first free name: "Clip_12.50.png" becomes
                    // "Clip_12.50_1.png" if the plain name is taken.
                    for (int i = 0; i < int.MaxValue; i++)
                    {
                        newName = name + "_" + (i + 1);
                        if (File.Exists(folder + @"\" + newName + imageFileInfo.Extension) == false)
                        {
                            imageFileInfo = new FileInfo(folder + @"\" + newName + imageFileInfo.Extension);
                            break;
                        }
                    }
                }

                // These formats are georeferenced in place from the snapped file itself.
                if ((_selectedImageExtension == ImageExtension.jpg) || (_selectedImageExtension == ImageExtension.ntf) ||
                    (_selectedImageExtension == ImageExtension.png))
                {
                    if (!File.Exists(imageFileInfo.FullName))
                        GetCurrentPlayer().Snap(imageFileInfo.FullName);

                    GeneralArcObjectsFunctions.ProjectImage(
                        imageFileInfo,
                        frameCorners,
                        AddImageToMapAfterSnap);
                }
                else
                {
                    //World file formats need a png of the frame to refer to
                    FileInfo image = new FileInfo(imageFileInfo.DirectoryName + @"\"
                            + Path.GetFileNameWithoutExtension(imageFileInfo.Name)
                            + "." + ImageExtension.png);
                    // isTemp is true only when this call created the png. A png already on disk is
                    // passed as not temporary.
                    var isTemp = false;
                    if (!File.Exists(image.FullName))
                    {
                        GetCurrentPlayer().Snap(image.FullName);
                        isTemp = true;
                    }

                    GeneralArcObjectsFunctions.ProjectImage(
                        image,
                        imageFileInfo,
                        frameCorners,
                        AddImageToMapAfterSnap,
                        isTemp);
                }
            }
        }

        #endregion Private Methods

        #region Event Handling

        private void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            try
            {
                if (e.MetadataInfo2.FrameCorners != null)
                {
                    // A new array is built on each update. Updates without corners keep the
                    // previous corners.
                    frameCorners = new WKSPointZ[4];
                    // More than four incoming corners overruns the array. The resulting exception
                    // is caught below.
                    for (int i = 0; i < e.MetadataInfo2.FrameCorners.Count(); i++)
                    {
                        frameCorners[i] = e.MetadataInfo2.FrameCorners[i];
                    }
                }
                // The timestamp is cleared on every update, so a later update without a time never
                // reuses an old one.
                metadataInfoTimestamp = null;
                if (e.MetadataInfo2.Timestamp != null)
                {
                    metadataInfoTimestamp = e.MetadataInfo2.Timestamp;
                }

            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown back into the metadata producer.
                Log.Error(ex.Message, ex);
            }
        }

        #endregion Event Handling

        #region Private properties

        private static readonly ILog Log = ApplicationLog.GetLog(typeof(GvParVideoImageryController));
        private WKSPointZ[] frameCorners;
        private IVideoItem videoItem;
        private bool addImageToMapAfterSnap;
        private DirectoryInfo _imageOutputDirectory;
        private ImageExtension _selectedImageExtension;

        /// <summary>
        /// True once the object has been disposed.
        /// </summary>
        private bool disposed;

        private DateTime? metadataInfoTimestamp = null;

        #endregion Private properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GvParVideoImageryController class.
        /// </summary>
        /// <param name="videoItem">Video item.</param>
        /// <param name="defaultSnapImageExtension">Default snap image extension.</param>
        public GvParVideoImageryController(IVideoItem videoItem, ImageExtension defaultSnapImageExtension)
        {
            this.videoItem = videoItem;
            // Dispose(true) removes this subscription. Until then the producer keeps this
            // controller reachable.
            videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged +=
                MetadataProducer_VideoMetadataChanged;

            DirectoryInfo dInfo;
            try
            {
                //Retrieves the active ArcCatalog if there is one
                var catDef = GeneralArcObjectsFunctions.GetGxCatalogDefaultDatabase();
                // The default folder is the one holding the catalog's default database.
                var dir = Path.GetDirectoryName(catDef.DefaultDatabaseNameNoValidate.PathName);
                dInfo = new DirectoryInfo(dir);
            }
            catch (Exception)
            {
                // Any failure to reach the catalog falls back to the user's Pictures folder.
                var dir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                dInfo = new DirectoryInfo(dir);
            }
            ImageOutputDirectory = dInfo;

            SelectedImageExtension = defaultSnapImageExtension;
            // New controllers add snapped images to the map by default.
            AddImageToMapAfterSnap = true;
        }

        #endregion Constructors

        #region IVideoImagery Controller Members

        /// <summary>
        /// True to add snapped image to an open map, false otherwise.
        /// </summary>
        public bool AddImageToMapAfterSnap
        {
            get
            {
                return addImageToMapAfterSnap;
            }
            set
            {
                addImageToMapAfterSnap = value;
                OnPropertyChanged("AddImageToMapAfterSnap");
            }
        }

        /// <summary>
        /// Get or Set the Output directory where images will be snapped.
        /// </summary>
        public DirectoryInfo ImageOutputDirectory
        {
            get
            {
                return _imageOutputDirectory;
            }
            set
            {
                _imageOutputDirectory = value;
                OnPropertyChanged("ImageOutputDirectory");
            }
        }

        /// <summary>
        /// Get or Set the image extension type
        /// </summary>
        public ImageExtension SelectedImageExtension
        {
            get
            {
                return _selectedImageExtension;
            }
            set
            {
                _selectedImageExtension = value;
                OnPropertyChanged("SelectedImageExtension");
            }
        }

        /// <summary>
        /// Snaps a frame and saves it to disk. This method overload provides automatic support for unique naming and world file creation.
        /// </summary>
        public void Snap()
        {
            SaveCurrentFrameToFileAndApplyProjectiveXForm();
        }

        /// <summary>Snaps a frame and saves it to disk. This method overload does not provide support for unique naming or world file creation.</summary>
        /// <param name="path">The file system file name into which the frame will be snapped.</param>
        public void SnapFrameToFile(string path)
        {
            var dir = Path.GetDirectoryName(path);
            // When the folder is missing, nothing is written and no message is shown.
            if (Directory.Exists(dir))
            {
                GetCurrentPlayer().Snap(path);
            }
        }

        /// <summary>
        /// Saves the current frame in a passed image control to file.
        /// </summary>
        ///<param name="image">The visual presentation of the video item to save as an image file.</param>
        public void SnapImageControl(Image image)
        {
            // The image comes from the displayed control, which may be zoomed or panned, so ntf is
            // refused here. The other formats still go through georeferencing below.
            if (SelectedImageExtension == ImageExtension.ntf)
            {
                MessageBox.Show(".ntf files are not supported while the video is panned or zoomed. Zoom out to the full extent of the video to capture ntf files.", "Save Video Frame", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var imageFileInfo = CreateImageFileInfo();

            //If a file with the desired name already exists, append an _1 to the name.
            if (File.Exists(imageFileInfo.FullName) == true)
            {
                var fileName = Path.GetFileNameWithoutExtension(imageFileInfo.Name);
                var folder = Path.GetDirectoryName(imageFileInfo.FullName);
                var newName = string.Empty;
                // Same unique naming as for full-frame snaps: _1, _2 and so on.
                for (int i = 0; i < int.MaxValue; i++)
                {
                    newName = fileName + "_" + (i + 1);
                    if (!File.Exists(folder + @"\" + newName + imageFileInfo.Extension))
                    {
                        imageFileInfo = new FileInfo(folder + @"\" + newName + imageFileInfo.Extension);
                        break;
                    }
                }
            }

            string currentFrameFileName = string.Empty;
            var isTemp = false;
            switch (SelectedImageExtension)
            {
                case ImageExtension.jpg:
                    {
                        currentFrameFileName = Path.ChangeExtension(imageFileInfo.FullName, "." + ImageExtension.jpg);
                        if (!File.Exists(currentFrameFileName))
                        {
                            GeneralFunctions.SaveImageToJPG(image, currentFrameFileName);
                        }
                    }
                    break;
                case ImageExtension.png:
                    {
                        currentFrameFileName = Path.ChangeExtension(imageFileInfo.FullName, "." + ImageExtension.png);
                        if (!File.Exists(currentFrameFileName))
                        {
                            GeneralFunctions.SaveImageToPNG(image, currentFrameFileName);
                        }
                    }
                    break;
                // World file formats need a png of the frame to refer to. It gets a "_temp"
                // suffix, unlike the full-frame path.
                default:
                    {
                        //Start out by creating the same image name as a png, the world file needs this
                        currentFrameFileName = imageFileInfo.DirectoryName + @"\" + Path.GetFileNameWithoutExtension(imageFileInfo.FullName)
                            + "_temp." + ImageExtension.png;

                        if (!File.Exists(currentFrameFileName))
                        {
                            isTemp = true;
                            GeneralFunctions.SaveImageToPNG(image, currentFrameFileName);
                        }
                    }
                    break;
            }

            System.Drawing.Size outSize = default(System.Drawing.Size);
            System.Drawing.Rectangle roiRectangle = default(System.Drawing.Rectangle);
            // Reads the visible region of the frame and the frame's output size. Corners are then
            // recomputed for that region, so the georeference covers only what is on screen.
            GetCurrentPlayer().GetFrameWindow(out roiRectangle, out outSize);
            var corners = new WKSPointZ[4];
            // Without four corners from metadata the saved image is left unprojected.
            if (frameCorners == null || frameCorners.Count() != 4)
            {
                return;
            }
            FindLocalCorners(frameCorners, roiRectangle, outSize, ref corners);
            var image1 = new FileInfo(currentFrameFileName);
            if (SelectedImageExtension == ImageExtension.jpg || SelectedImageExtension == ImageExtension.png)
            {
                GeneralArcObjectsFunctions.ProjectImage(
                    image1,
                    corners,
                    AddImageToMapAfterSnap);
            }
            else if (SelectedImageExtension == ImageExtension.pgw || SelectedImageExtension == ImageExtension.tfw || SelectedImageExtension == ImageExtension.ntf)
            {
                // ntf was refused above, so only pgw and tfw reach this call.
                GeneralArcObjectsFunctions.ProjectImage(
                    image1,
                    imageFileInfo,
                    corners,
                    AddImageToMapAfterSnap,
                    isTemp);
            }
        }

        /// <summary>
        /// Performs tasks associated with freeing, releasing, or resetting managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Perform additional custom clean-up while disposing of managed resources
        /// </summary>
        /// <param name="disposing">True when called from Dispose(), false when called from finalize (to avoid unintentionally
        /// resurrecting the object). </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // The event is detached only on explicit disposal. The finalizer path does not touch
            // other managed objects.
            if (disposing)
            {
                videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= MetadataProducer_VideoMetadataChanged;
            }

            disposed = true;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="GvParVideoImageryController"/> class. 
        /// </summary>
        ~GvParVideoImageryController()
        {
            Dispose(false);
        }

        #endregion IVideoImagery Controller Members
    }
}
