using System.Windows.Controls.Primitives;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// The toggle button the tool bars and property pages place; it adds nothing to ToggleButton.
    /// </summary>
    public class ToggleButtonControl : ToggleButton
    {
    }
}
