using System.IO;
using System.Windows.Controls;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Interface to Imagery Controller to snap or save individual images
    /// </summary>
    public interface IVideoImageryController
    {
        /// <summary>
        /// Gets or sets a value indicating whether to add image to the map after snapping
        /// </summary>
        bool AddImageToMapAfterSnap { get; set; }

        /// <summary>
        /// Gets or sets the selected image output directory
        /// </summary>
        DirectoryInfo ImageOutputDirectory { get; set; }

        /// <summary>
        /// Gets or sets the selected image extension
        /// </summary>
        ImageExtension SelectedImageExtension { get; set; }

        /// <summary>
        /// Takes a snapshot of the current frame being displayed and creates a new raster layer in the table of contents
        /// </summary>
        void Snap();

        /// <summary>
        /// Snaps the frame and saves it to the filepath specified
        /// </summary>
        /// <param name="path">Path to where the snapped image will be saved</param>
        void SnapFrameToFile(string path);

        /// <summary>
        /// Snaps current video frame control and saves image to file
        /// </summary>
        /// <param name="image">Image from video frame control</param>
        void SnapImageControl(Image image);
    }
}
