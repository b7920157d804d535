using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.EngineCore;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.GraphicInfo;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Interface to Video Graphics Controller to manager graphic infos and marks
    /// </summary>
    public interface IVideoGraphicsController
    {
        /// <summary>
        /// Gets a value indicating whether there is a graphic refresh pending
        /// </summary>
        bool IsRefreshPending { get; }

        /// <summary>
        /// Gets the graphic information marks collection
        /// </summary>
        List<GraphicInfoMark> GraphicInfoMarks { get; }

        /// <summary>
        /// Gets or sets the MapControl IGraphicTracker to manipulate the geometry collection displayed on the Map
        /// </summary>
        IGraphicTracker GraphicTracker { get; set; }

        /// <summary> 
        /// Gets or sets the ISpatialReference of the Map
        /// </summary>
        ISpatialReference MapSpatialReference { get; set; }

        /// <summary>
        /// Gets or sets the IVideoGraphic for creation and refreshing of various types of graphics.
        /// </summary>
        IVideoGraphicsInfo VideoGraphicsInfo { get; set; }

        /// <summary>
        /// Clear all symbols, lines and shapes from the Field of View type of GraphicInfoProperty
        /// </summary>
        void ClearGraphicInfoFieldOfView();

        /// <summary>
        /// Clears all symbols, lines and shapes from the Platform Trail type of graphic info
        /// </summary>
        void ClearGraphicInfoPlatformTrail();

        /// <summary>
        /// Disables following of platform, frame center and frame outline
        /// </summary>
        void DisableFollow();

        /// <summary>
        /// Displays the graphic on the map
        /// </summary>
        /// <param name="point">Geometry point to display on map</param>
        void DisplayMarkOnMap(IPoint point);

        /// <summary>
        /// Disposes any resources used
        /// </summary>
        void Dispose();

        /// <summary>
        /// Enables following of platform, frame center and frame outline
        /// </summary>
        void EnableFollow();

        /// <summary>
        /// Enables the tool on the Map that displays a map point on the video
        /// </summary>
        void EnabledDisplayMapPointOnVideoTool();

        /// <summary>
        /// Hides all graphics
        /// </summary>
        void HideGraphics();

        /// <summary>
        /// Display all graphics
        /// </summary>
        void ShowGraphics();

        /// <summary>
        /// Refreshes graphics if not already pending refresh
        /// </summary>
        void RefreshGraphics();

        /// <summary>
        /// Removes all graphic infos
        /// </summary>
        void RemoveAllGraphicInfos();

        /// <summary>
        /// Removes all Marks associated with this particular video
        /// </summary>
        void RemoveAllMarks();

        /// <summary>
        /// Saves marks to output feature class if it exists
        /// </summary>
        void SaveMarksToFeatureClass();

        /// <summary>
        /// Updates GraphicInfo symbol colors
        /// </summary>
        /// <remarks>Must re-enable graphics to see changes</remarks>
        void UpdateSymbolColors();

        /// <summary>
        /// Zooms in to the visible extent with the specified xRatio and yRatio
        /// </summary>
        /// <param name="xRatio">X Ratio</param>
        /// <param name="yRatio">Y Ratio</param>
        void ZoomToVisibleExtent(double xRatio, double yRatio);

        /// <summary>
        /// Zooms in to the visible extent with the specified xRatio and yRatio and GraphicInfoTypes
        /// </summary>
        /// <param name="xRatio">X Ratio</param>
        /// <param name="yRatio">Y Ratio</param>
        /// <param name="graphicInfoTypes">GraphicInfoTypes used to calculate the extend</param>
        void ZoomToVisibleExtent(double xRatio, double yRatio, List<GraphicInfoType> graphicInfoTypes = null);

        /// <summary>
        /// Calculates the Visible Extent of the shapes based on the filtered IVideoGraphics objects
        /// </summary>
        /// <param name="mustBeVisible">if true only include Visible Properties</param>
        /// <param name="mustBeFollowed">If true only include Follow IVideoGraphicsInfo</param>
        /// <returns>Envelope of the visible extent</returns>
        IEnvelope CalculateVisibleExtent(bool mustBeVisible, bool mustBeFollowed);

        /// <summary>
        /// Retrieves the shape points of the associated GraphicInfo type
        /// </summary>
        /// <param name="mustBeVisible">if true only include Visible Properties</param>
        /// <param name="mustBeFollowed">If true only include Follow IVideoGraphicsInfo</param>
        /// <returns>List of Geometry Points</returns>
        IEnumerable<WKSPoint> GetGraphicVertexes(bool mustBeVisible, bool mustBeFollowed);

        /// <summary>
        ///  Event used to zoom to visible extent of graphics for a particular video
        /// </summary>
        event EventHandler<OnZoomToVisibleExtentEventArgs> OnZoomToVisibleExtentEvent;
    }
}
