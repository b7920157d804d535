using System.IO;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Controller
{
    /// <summary>
    /// Interface to Imagery Controller to snap or save individual images
    /// </summary>
    public interface IVideoImageryController
    {
        /// <summary>
        /// Gets or sets the selected image output directory
        /// </summary>
        DirectoryInfo ImageOutputDirectory { get; set; }

        /// <summary>
        /// Gets or sets the selected image extension
        /// </summary>
        ImageExtension SelectedImageExtension { get; set; }

        /// <summary>
        /// Snaps the current frame into the image output directory and returns the image's path
        /// </summary>
        string Snap();

        /// <summary>
        /// Saves the current frame to the file given
        /// </summary>
        void SaveCurrentFrameToFile(FileInfo fileInfo);
    }
}
