using System;
using System.ComponentModel;
using System.IO;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Interface to Video Generate Images Controller used to generate a series of images from live stream or replay buffer
    /// </summary>
    public interface IVideoGenerateImagesController
    {
        /// <summary>
        /// Gets the value for enabling generate images from live stream or replay buffer
        /// </summary>
        bool IsGenerateImagesEnabled { get; }

        /// <summary>
        /// Gets or sets the selected image output directory used to store images generated
        /// </summary>
        DirectoryInfo ImageOutputDirectory { get; set; }

        /// <summary>
        /// Gets or sets the image capture frequency for generating images
        /// </summary>
        TimeSpan ImageCaptureInterval { get; set; }

        /// <summary>
        /// Starts Generating Images from either the Live Stream or Replay Buffer
        /// </summary>
        void StartGeneratingImages();

        /// <summary>
        /// Stops Generating Images from either the Live Stream or Replay Buffer
        /// </summary>
        void StopGeneratingImages();

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
