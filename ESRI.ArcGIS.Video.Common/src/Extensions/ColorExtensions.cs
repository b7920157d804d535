using System.Windows.Media;
using ESRI.ArcGIS.Display;

namespace ESRI.ArcGIS.Video.Common.Extensions
{
    public static class ColorExtensions
    {
        public static IRgbColor AsIRgbColor(this Color color)
        {
            // Copies the alpha channel unchanged into the transparency byte.
            return new RgbColorClass
            {
                Red = color.R,
                Green = color.G,
                Blue = color.B,
                Transparency = color.A
            };
        }
    }
}
