using System;
using System.Windows.Shapes;

namespace ESRI.ArcGIS.Video.Common.GraphicInfo
{
    /// <summary>
    /// Graphic rendered on a slider track at the mark's UNIX_Time_Stamp. X and Y properties are used to map media space (milliseconds) to
    /// stage space (pixels).
    /// </summary>
    public class GraphicInfoMark
    {
        public int ID { get; set; }
        /// <summary>
        /// X and Y are stage pixels derived from the mark's time in milliseconds.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
        public DateTime? UNIX_Time_Stamp { get; set; }
        public Ellipse Ellipse {get;set;}
    }
}
