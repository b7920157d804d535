using System.ComponentModel;
using System.IO;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Contract for building a mosaic dataset from frames saved off a live stream or replay buffer.
    /// Frames are written to ImageOutputDirectory at most once per SaveFrameInterval milliseconds.
    /// CreateMosaicDataset must succeed before AddDataToMosaicDataset has a dataset to add to. An
    /// interval of zero sets no throttle, so every frame that arrives can be saved.
    /// </summary>
    public interface IVideoMosaicController
    {
        /// <summary>
        /// Gets or sets a value indicating whether to auto refresh the layer for the mosaic dataset after adding newly arrived images
        /// </summary>
        bool AutoRefreshMosaicDatasetLayer { get; set; }

        /// <summary>
        /// Gets or sets the value for enabling mosaic from live stream or replay buffer
        /// </summary>
        bool IsMosaickingEnabled { get; set; }

        /// <summary>
        /// Gets or sets the image output directory
        /// </summary>
        string OutputDirectory { get; set; }

        /// <summary>
        /// Gets or sets the Minimum Elapsed Time in milliseconds before a new file can be saved used to throttle the saving of new files
        /// </summary>
        int SaveFrameInterval { get; set; }

        /// <summary>
        /// Adds newly added data to a previously created mosaic dataset
        /// </summary>
        void AddDataToMosaicDataset();

        /// <summary>
        /// Creates an geodatabase, if it does not already exist
        /// Creates a mosaic dataset, if it does not already exist, in the specified or newly created geodatabase
        /// If no mosaic dataset layer exists, then creates a new mosaic dataset layer
        /// </summary>
        /// <returns>Returns true if both the mosaic dataset and layer were successfully created</returns>
        bool CreateMosaicDataset();

        /// <summary>
        /// Gets or sets the selected image output directory used to store images generated
        /// </summary>
        DirectoryInfo ImageOutputDirectory { get; set; }

        /// <summary>
        /// Gets or sets the MosaicDatasetImageFormat to support streaming video generated from either a live stream or a replay buffer
        /// </summary>
        MosaicDatasetImageFormat MosaicDatasetImageFormat { get; set; }

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
