/*
 * Captures still frames from the shared player to image files. SaveCurrentFrameToFile(FileInfo)
 * snaps to a path the caller chooses. Snap builds a file name from the video's short name, the
 * current playback time in seconds and the selected extension, trims the name to keep the path
 * length within 260, snaps to that path and returns it. Setting the output directory or the image
 * extension raises a property-change notification.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Controller;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Threading;

namespace ESRI.ArcGIS.Video.GvParGeoprocessing.Controller
{
    public class GvParVideoImageryController : AbstractNotifyPropertyChanged, IVideoImageryController
    {
        private readonly AvDLL.Player _player;
        private readonly IVideoItem _videoItem;
        private DirectoryInfo _imageOutputDirectory;
        private ImageExtension _selectedImageExtension;
        private Lazy<TaskFactory> taskFactory;
        private Lazy<TaskScheduler> taskScheduler;

        public GvParVideoImageryController(AvDLL.Player player, IVideoItem videoItem)
        {
            _player = player;
            _videoItem = videoItem;
            // Both values are lazy, and the factory's delegate reads the TaskScheduler property,
            // so the first access to either one creates the scheduler.
            taskScheduler = new Lazy<TaskScheduler>(() => new SingleThreadTaskSchedulerFactory().Create());
            taskFactory = new Lazy<TaskFactory>(() => new TaskFactory(TaskScheduler));
        }

        public ImageExtension SelectedImageExtension
        {
            get { return _selectedImageExtension; }
            set
            {
                _selectedImageExtension = value;
                OnPropertyChanged("SelectedImageExtension");
            }
        }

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

        public IMetadataProducer MetadataProducer { get; set; }

        public void SaveCurrentFrameToFile(FileInfo fileInfo)
        {
            // When the target directory does not exist, nothing is written and no error is raised.
            if (fileInfo.Directory.Exists)
            {
                _player.Snap(fileInfo.FullName);
            }
        }

        public string Snap()
        {
            return SaveCurrentFrameToFile();
        }

        private TaskFactory TaskFactory { get { return taskFactory.Value; } }

        private TaskScheduler TaskScheduler
        {
            get
            {
                return taskScheduler.Value;
            }
            set
            {
                // Replacing the Lazy only changes the scheduler if the factory has not been
                // created yet, because the factory takes the scheduler once, when it is first
                // built.
                taskScheduler = new Lazy<TaskScheduler>(() => value);
            }
        }

        /// <summary>
        /// Snaps an image to the supplied output directory and also appends the position, name and extension to it. 
        /// </summary>
        private string SaveCurrentFrameToFile()
        {
            // The current position is converted to a TimeSpan by dividing it by 100 to get ticks.
            var attributes = _player.PositionInfo.CurrentTimeSpan();
            
            var videoName = string.Empty;
            if (_videoItem.VideoItemInfo.IsLiveStream)
            {
                // Live streams get no name prefix, so their file name is just the time followed by
                // the extension.
                videoName = "";
            }
            else
            {
                videoName = _videoItem.VideoItemInfo.ShortName.RemoveInvalidFileNameChars() + ".";
            }
            
            // Two decimal places plus a trailing dot: 12.345 seconds gives "12.35." in a culture
            // that uses a period as its decimal separator.
            var attributeString = string.Format("{0:0.00}.", attributes.TotalSeconds);

            // The estimate adds the directory, name and time lengths plus 4 reserved characters
            // and compares the total with the classic Windows path limit of 260.
            var filePathSize = ImageOutputDirectory.FullName.Count() + videoName.Count() + attributeString.Count() + 4;
            if (filePathSize > 260)
            {
                // Example: a size of 300 gives an excess of 40, so the name is cut by 40
                // characters.
                var extra = filePathSize - 260;
                // Math.Max stops the length from going below zero; if the excess is larger than
                // the name, the path can still be longer than 260.
                videoName = videoName.Truncate(Math.Max(0, videoName.Length - extra));
            }

            // The extension value goes into the name through its ToString text.
            var filename = string.Concat(videoName, attributeString, _selectedImageExtension);
            var filepath = Path.Combine(ImageOutputDirectory.FullName, filename);
            var fileinfo = new FileInfo(filepath);
            _player.Snap(fileinfo.FullName);
            return fileinfo.FullName;
        }

    }
}
