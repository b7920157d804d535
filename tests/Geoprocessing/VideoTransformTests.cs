using System;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Functions;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class VideoTransformTests
    {
        private readonly VideoXformUtils utils = new VideoXformUtils();

        /// <summary>
        /// The cases cover both hemispheres each way, the antimeridian and a latitude near the
        /// pole.
        /// </summary>
        [Theory]
        [InlineData(-117.0, 34.0, 1000.0)]
        [InlineData(170.0, -45.0, 0.0)]
        [InlineData(-179.5, 89.0, 20000.0)]
        public void EcefConversionRoundTripsInEveryQuadrant(double lon, double lat, double elev)
        {
            double x = 0, y = 0, z = 0, outLon = 0, outLat = 0, outElev = 0;
            utils.convertLonLatToECEF(lon, lat, elev, ref x, ref y, ref z);
            utils.convertECEFtoLonLat(x, y, z, ref outLon, ref outLat, ref outElev);

            Assert.Equal(lon, outLon, 9);
            Assert.Equal(lat, outLat, 9);
            // Elevation is compared to 4 places and the angles to 9.
            Assert.Equal(elev, outElev, 4);
        }

        /// <summary>
        /// From 179 with a bearing of 90 the path crosses the antimeridian, so lon2 must wrap back
        /// into -180..180.
        /// </summary>
        [Theory]
        [InlineData(10.0, 20.0, 270.0, 5.0)]
        [InlineData(-60.0, -10.0, 45.0, 2.0)]
        [InlineData(179.0, 0.0, 90.0, 3.0)]
        public void SecondPointLiesAtTheBearingAndDistanceItWasFoundFrom(double lon, double lat, double bearing, double distance)
        {
            double lon2 = 0, lat2 = 0, backBearing = 0, backDistance = 0;
            utils.FindSecondPoint(lon, lat, bearing, distance, ref lon2, ref lat2);
            utils.DistanceDirection(lon, lat, lon2, lat2, ref backBearing, ref backDistance);

            Assert.InRange(lon2, -180.0, 180.0);
            Assert.Equal(bearing, backBearing, 6);
            Assert.Equal(distance, backDistance, 6);
        }

        [Fact]
        public void EllipsoidRadiusIsSymmetricAndZeroOutsideTheValidLatitudes()
        {
            Assert.Equal(utils.ellipsoidRadius(30), utils.ellipsoidRadius(-30));
            // Latitudes beyond ±90 give 0 rather than an error.
            Assert.Equal(0.0, utils.ellipsoidRadius(90.5));
            Assert.Equal(0.0, utils.ellipsoidRadius(-91));
        }

        /// <summary>
        /// A 640 by 480 frame with a 10 degree horizontal view. A relElevation of -90 points
        /// straight down.
        /// </summary>
        private static UXForm NadirCamera(double heading, double relElevation)
        {
            var xform = new UXForm();
            xform.setVideoProperties(640, 480, 0, 0);
            xform.HorizontalFOV = 10;
            xform.setPlatform(-117, 34, 1000, heading, 0, 0, 0, relElevation, 0);
            return xform;
        }

        [Fact]
        public void HorizontalFieldOfViewSetsTheVerticalOneFromTheFrameShape()
        {
            // 10 × 480 / 640 = 7.5 degrees.
            Assert.Equal(7.5, NadirCamera(0, -90).VerticalFOV, 9);
        }

        [Fact]
        public void TheDefaultFieldOfViewSpreadsThePixelsOverTheGround()
        {
            // No field of view is set here, yet the right edge still lands east of the centre.
            var xform = new UXForm();
            xform.setVideoProperties(640, 480, 0, 0);
            xform.setPlatform(-117, 34, 1000, 0, 0, 0, 0, -90, 0);
            double centerLon = 0, centerLat = 0, lon = 0, lat = 0, elev = 0;
            // 319.5, 239.5 is the middle of columns 0..639 and rows 0..479.
            xform.transformForward(319.5, 239.5, ref centerLon, ref centerLat, ref elev);

            Assert.Equal(0, xform.transformForward(639, 239.5, ref lon, ref lat, ref elev));
            Assert.True(lon > centerLon);
        }

        [Fact]
        public void TransformsRefuseUntilTheFrameAndPlatformAreSet()
        {
            var xform = new UXForm();
            double lon = 0, lat = 0, elev = 0, col = 5, row = 5;
            // A return of 1 is a refusal. The inverse also resets col and row from 5 to 0.
            Assert.Equal(1, xform.transformForward(1, 1, ref lon, ref lat, ref elev));
            Assert.Equal(1, xform.transformInverse(1, 1, 1, ref col, ref row));
            Assert.Equal(0.0, col);
            Assert.Equal(0.0, row);
        }

        [Theory]
        [InlineData(319.5, 239.5)]
        [InlineData(0.0, 0.0)]
        [InlineData(639.0, 479.0)]
        [InlineData(100.0, 400.0)]
        public void PixelsLandOnTheGroundAndMapBackToThemselves(double col, double row)
        {
            UXForm xform = NadirCamera(0, -90);
            double lon = 0, lat = 0, elev = 0, outCol = 0, outRow = 0;

            double centerLon = 0, centerLat = 0;
            xform.transformForward(319.5, 239.5, ref centerLon, ref centerLat, ref elev);

            Assert.Equal(0, xform.transformForward(col, row, ref lon, ref lat, ref elev));
            Assert.Equal(0, xform.transformInverse(lon, lat, elev, ref outCol, ref outRow));

            Assert.Equal(0.0, elev, 6);
            Assert.Equal(col, outCol, 3);
            Assert.Equal(row, outRow, 3);
            // Heading north: columns grow eastward, rows southward.
            Assert.Equal(Math.Sign(col - 319.5), Math.Sign(Math.Round(lon - centerLon, 9)));
            Assert.Equal(Math.Sign(row - 239.5), Math.Sign(Math.Round(centerLat - lat, 9)));
        }

        [Fact]
        public void ACameraLookingDownFortyFiveDegreesSeesTheGroundAtItsHeightAhead()
        {
            UXForm xform = NadirCamera(90, -45);
            double lon = 0, lat = 0, elev = 0, bearing = 0, distance = 0;
            Assert.Equal(0, xform.transformForward(319.5, 239.5, ref lon, ref lat, ref elev));
            utils.DistanceDirection(-117, 34, lon, lat, ref bearing, ref distance);

            Assert.Equal(90.0, xform.lookAz0, 6);
            Assert.Equal(-45.0, xform.lookElev0, 6);
            Assert.Equal(90.0, bearing, 0);
            // The distance is taken as degrees and turned into metres at 111319.5 per degree. A
            // 1000 m height seen 45 degrees down lands about 1000 m ahead, within 10 m.
            Assert.InRange(distance * 111319.5, 990.0, 1010.0);
        }
    }
}
