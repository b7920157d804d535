using System.ComponentModel;
using System.Windows.Media;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Video.Base.Controller;

namespace ESRI.ArcGIS.Video.Base.Model
{
    /// <summary>
    /// Interface to the ViewModel for the Graphics Tab on the VideoMediaPanel
    /// </summary>
    public interface IVideoGraphicsInfo
    {
        /// <summary>
        /// Gets video id
        /// </summary>
        int VideoID { get; }

        /// <summary>
        /// Gets or sets video graphics controller
        /// </summary>
        IVideoGraphicsController VideoGraphicsController { get; set; }

        /// <summary>
        /// Gets or set the flag to show platform trail
        /// </summary>
        bool IsShowTrailEnabled { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of points to include in the platform trail
        /// </summary>
        int MaxTrailPoints { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether graphics are enabled
        /// </summary>
        bool IsGraphicsEnabled { get; set; }

        /// <summary>
        /// Gets or sets flag to always use primary graphic info color
        /// </summary>
        bool AlwaysUsePrimaryColor { get; set; }

        /// <summary>
        /// Gets or sets primary color used for all graphics
        /// </summary>
        Color PrimaryColor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to Follow the features to the Map
        /// </summary>
        bool IsFollowEnabled { get; set; }
        
        /// <summary>
        /// Gets if all IVideoGraphics should follow.
        /// </summary>
        bool ShouldFollow { get; }

        /// <summary>
        /// Gets or sets a value indicating whether to Show the Platform Position
        /// </summary>
        bool IsPlatformPositionEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to Show the Platform Heading
        /// </summary>
        bool IsPlatformHeadingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to Follow the Platform to the Map
        /// </summary>
        bool IsPlatformPositionFollowEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to Show the Frame Center
        /// </summary>
        bool IsFrameCenterEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to Follow the Frame Center to the Map
        /// </summary>
        bool IsFrameCenterFollowEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to Show the Frame Outline
        /// </summary>
        bool IsFrameOutlineEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to Show the Field of View
        /// </summary>
        bool IsFieldOfViewEnabled { get; set; }

        /// <summary>
        /// Gets or sets FieldOfViewLength
        /// </summary>
        int FieldOfViewLength { get; set; }

        /// <summary>
        /// Gets or sets FieldOfViewStyle
        /// </summary>
        esriSimpleLineStyle FieldOfViewStyle { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to Follow the Frame Outline to the Map
        /// </summary>
        bool IsFrameOutlineFollowEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the Sensor Orientation Lines
        /// </summary>
        bool IsSensorOrientationEnabled { get; set; }

        /// <summary>
        /// Offset of platform marker in video window.
        /// </summary>
        double PlatformXOffset { get; set; }

        /// <summary>
        /// Offset of platform marker in video window.
        /// </summary>
        double PlatformYOffset { get; set; }

        /// <summary>
        /// Gets or sets the size of the Platform Symbol.
        /// </summary>
        double PlatformSymbolSize { get; set; }

        /// <summary>
        /// Gets or sets the Frame Center Symbol Size.
        /// </summary>
        double FrameCenterSymbolSize { get; set; }

        /// <summary>
        /// Gets or sets the ISymbol for the Position geometry.
        /// </summary>
        ISymbol PlatformSymbol { get; set; }

        /// <summary>
        /// Gets or sets the ISymbol for the Frame Center geometry.
        /// </summary>
        ISymbol FrameCenterSymbol { get; set; }

        /// <summary>
        /// Gets or sets the ISymbol for the Frame Outline geometry.
        /// </summary>
        ISymbol FrameOutlineSymbol { get; set; }

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
