using ESRI.ArcGIS.EngineCore;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Interface to Video Digitizing Controller to manager digitizing sketches.
    /// </summary>
    public interface IVideoDigitizingController
    {
        /// <summary>
        /// Gets a value indicating whether it is digitizing.
        /// </summary>
        bool IsEditing { get; }

        /// <summary>
        /// Gets or sets a value indicating whether feature scanning is enabled to check for intersecting geometry displayed on the video image.
        /// </summary>
        bool IsFeatureScanEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to automatically clear scanned geometry after recording image or live stream packet.
        /// </summary>
        bool IsFeatureScanAutoClearEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether marking is enabled to interactively create output points to display on the map.
        /// </summary>
        bool IsMarkingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether measure distance is enabled when digitizing geometry on map and displaying on video.
        /// </summary>
        bool IsMeasureDistanceOnVideoEnabled { get; set; }

        /// <summary>
        /// Gets or sets the IGraphicTracker from the map which will track the graphic elements drawn on-screen on the Map
        /// </summary>
        IGraphicTracker GraphicTracker { get; set; }

        /// <summary>
        /// Clears all geometry displayed on the map.
        /// </summary>
        void ClearMarksFromMap();

        /// <summary>
        /// Clears all geometry displayed on the image.
        /// </summary>
        void ClearMarksFromVideo();

        /// <summary>
        /// Clears all graphics that include map and video marks.
        /// </summary>
        void ClearAllGraphics();

        /// <summary>
        /// Completes the editing sketch geometry on the map or video.
        /// </summary>
        void FinishEditSketch();

        /// <summary>
        /// Deletes tracked geometry from the map and marks from the video.
        /// </summary>
        void DeleteEditSketch();

        /// <summary>
        /// Display geometry on the map based on the longitude and latitude of the platform.
        /// </summary>
        /// <param name="longitudeX">Longitude to locate the platform</param>
        /// <param name="latitudeY">Latitude to locate the platform</param>
        void DisplayMapGeometryOnVideo(double longitudeX, double latitudeY);

        /// <summary>
        /// Display geometry on the video based on the map measure result.
        /// </summary>
        /// <param name="screenCoordinate">Point to anchor the measured text</param>
        void DisplayVideoGeometryOnMap(System.Windows.Point screenCoordinate);

        /// <summary>
        /// Finds and display polygon, polyline and points that intersect bounds of the video frame on the image.
        /// </summary>
        void ShowIntersectingMapGeometryOnVideo();

        /// <summary>
        /// Finds and display marks interactive digitized from the video that intersect bounds of the video frame on the image.
        /// </summary>
        void ShowIntersectingMarksOnVideo();

        /// <summary>
        /// Gets geometry type using the current feature template selected in the Arcmap EditorTargetTool.
        /// </summary>
        /// <returns>Digitizing type</returns>
        DigitizingType GetGeometryTypeFromCurrentFeatureTemplate();
    }
}
