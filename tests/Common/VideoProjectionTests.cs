using System;
using System.Windows;
using ESRI.ArcGIS.Video.Common.CoordinateConversion;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class VideoProjectionTests
    {
        private static readonly Point[] VideoCorners = { new Point(0, 0), new Point(640, 0), new Point(640, 480), new Point(0, 480) };
        /// <summary>
        /// P0+P2 and P1+P3 differ, so these corners are not a parallelogram, and no affine map
        /// fitted to three corners could hit the fourth.
        /// </summary>
        private static readonly Point[] MapCorners = { new Point(-117.20, 34.10), new Point(-117.10, 34.12), new Point(-117.12, 34.02), new Point(-117.19, 34.00) };

        [Fact]
        public void MapsFrameCornersBothWaysAndRoundTrips()
        {
            var projection = new VideoProjection(VideoCorners, MapCorners);

            for (int i = 0; i < 4; i++)
            {
                Point map = projection.VideoToMapPoint(VideoCorners[i]);
                Assert.Equal(MapCorners[i].X, map.X, 6);
                Assert.Equal(MapCorners[i].Y, map.Y, 6);

                Point video = projection.MapToVideoPoint(new ESRI.ArcGIS.Geometry.PointClass { X = MapCorners[i].X, Y = MapCorners[i].Y });
                Assert.Equal(VideoCorners[i].X, video.X, 3);
                Assert.Equal(VideoCorners[i].Y, video.Y, 3);
            }

            // The centre is not a corner, so this round trip checks an inner point as well.
            Point center = projection.VideoToMapPoint(new Point(320, 240));
            Point back = projection.MapToVideoPoint(center.X, center.Y);
            Assert.Equal(320, back.X, 3);
            Assert.Equal(240, back.Y, 3);
        }

        [Fact]
        public void NeedsFourPointsOnEachSide()
        {
            // Assert.Throws wants the exact type, so a null array gives ArgumentException, not
            // ArgumentNullException.
            Assert.Throws<ArgumentException>(() => new VideoProjection(new Point[3], MapCorners));
            Assert.Throws<ArgumentException>(() => new VideoProjection(VideoCorners, null));
        }
    }
}
