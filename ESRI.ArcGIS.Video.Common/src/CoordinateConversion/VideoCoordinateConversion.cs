using System.Collections.Generic;
using Point = System.Windows.Point;

namespace ESRI.ArcGIS.Video.Common.CoordinateConversion.Conversion
{
    /// <summary>
    /// Builds projections between a video frame and the map.
    /// </summary>
    public static class VideoCoordinateConversion
    {
        /// <summary>
        /// Pairs the frame's corners, clockwise from top-left, with the four map corners given in
        /// the same order.
        /// </summary>
        public static VideoProjection CreateNewVideoProjection(int width, int height, ICollection<Point> mapCorners)
        {
            var videoCorners = new List<Point>
            {
                new Point(0, 0),
                new Point(width, 0),
                new Point(width, height),
                new Point(0, height)
            };
            return new VideoProjection(videoCorners, mapCorners);
        }
    }
}
