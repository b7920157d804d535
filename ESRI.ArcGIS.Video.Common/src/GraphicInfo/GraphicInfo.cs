using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Common.GraphicInfo
{
    /// <summary>
    /// A Graphical Object to draw on the map plus associated display timestamp properties
    /// </summary>
    public class GraphicInfo
    {
        private GraphicInfoType _graphicInfoType;  // allows us to differentiate between graphic's types

        /// <summary>
        /// Starts empty, not null.
        /// </summary>
        private List<WKSPointZ> vertexes = new List<WKSPointZ>();

        /// <summary>
        /// -1 marks Id and Orientation as unset. A new graphic starts clean and not yet valid.
        /// </summary>
        public GraphicInfo()
        {
            Id = -1;
            IsDirty = false;
            IsValid = false;
            Orientation = -1;
        }

        /// <summary>
        /// Unique graphic ID.
        /// </summary>
        public Int32 Id { get; set; }

        /// <summary>
        /// Graphic needs to be updated.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// The graphic is valid.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// The geometry type.  See <see cref="ESRI.ArcGIS.Geometry.esriGeometryType"/>.
        /// </summary>
        public esriGeometryType GeometryType { get; set; }

        /// <summary>
        /// Type of the graphic.  See <see cref="ESRI.ArcGIS.Video.Common.Enums.GraphicInfoType"/>.
        /// </summary>
        public GraphicInfoType GraphicInfoType
        {
            get { return _graphicInfoType; }
            set { _graphicInfoType = value; }
        }

        /// <summary>
        /// The <see cref="ESRI.ArcGIS.esriSystem.WKSPointZ"/> vertexes of the graphic.
        /// </summary>
        public List<WKSPointZ> Vertexes
        {
            get { return vertexes; }
            // Only replacing the whole list sets IsDirty. Adding to or removing from the returned
            // list does not.
            set
            {
                vertexes = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// The <see cref="ESRI.ArcGIS.Geometry.IGeometry"/> object.
        /// </summary>
        public IGeometry Geometry { get; set; }

        /// <summary>
        /// The orientation of the graphic.
        /// </summary>
        public double Orientation { get; set; }

        /// <summary>
        /// Determines whether or not the graphic is to be displayed in TempGraphics
        /// </summary>
        public Func<bool> IsDisplayEnabled { get; set; }

        /// <summary>
        /// In Follow Mode scenario, sets whether or not the graphic in Temp Graphics should be moved to the mark's X,Y location
        /// </summary>
        public Func<bool> IsFollowEnabled { get; set; }
    }
}
