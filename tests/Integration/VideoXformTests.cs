using System;
using System.Reflection;
using System.Runtime.Serialization;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Video.Integration.Controller;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class VideoXformTests
    {
        /// <summary>
        /// The constructor asks the host's spatial reference factory for WGS84 by ProgID, which
        /// Mono cannot activate; that reference is read only for DEM lookups, so the transform is
        /// made without it and given the state the constructor sets.
        /// </summary>
        static VideoXform Xform()
        {
            var xform = (VideoXform)FormatterServices.GetUninitializedObject(typeof(VideoXform));
            // Fields are found by their private names, so renaming one makes GetField return null
            // and this helper fail at run time.
            Action<string, object> set = (name, value) => typeof(VideoXform).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(xform, value);
            set("videoXformUtilities", new VideoXformUtils());
            set("degreesToRadians", Math.PI / 180);
            set("radialDistortion", 1.0);
            return xform;
        }

        /// <summary>A 640 x 480 camera 1000 m above (-117, 34), heading 30, looking 20 right of it and 45 down.</summary>
        static VideoXform ObliqueCamera(double roll = 0, double pitch = 0)
        {
            var xform = Xform();
            xform.SetVideoProperties(640, 480, 0, 0);
            // 10 by 7.5 degrees keeps the 4:3 shape of 640 x 480.
            xform.SetFieldOfView(10, 7.5);
            xform.SetPlatform(-117, 34, 1000, 30, roll, pitch, 20, -45, false, 0, 0, 0);
            return xform;
        }

        /// <summary>
        /// The rows cover the corner pixel (0, 0), a pixel near the bottom edge, and rolled and
        /// pitched cameras. A round trip must agree to one decimal place.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 0, 0)]
        [InlineData(600, 100, 5, 10)]
        [InlineData(319.5, 470, -3, 2)]
        [InlineData(319.5, 400, 0, 0)]
        public void AGroundPointFoundForAPixelMapsBackToThatPixel(double column, double row, double roll, double pitch)
        {
            var xform = ObliqueCamera(roll, pitch);
            double lon = 0, lat = 0, elevation = 0, backColumn = 0, backRow = 0;

            Assert.Equal(0, xform.TransformForward(column, row, ref lon, ref lat, ref elevation));
            Assert.Equal(0, xform.TransformInverse(lon, lat, elevation, ref backColumn, ref backRow));

            Assert.Equal(column, backColumn, 1);
            Assert.Equal(row, backRow, 1);
        }

        [Fact]
        public void TheFrameCentreLiesAlongTheHeadingPlusTheCameraAzimuth()
        {
            double lon = 0, lat = 0, elevation = 0, bearing = 0, distance = 0;
            // 319.5, 239.5 is the centre of a 640 x 480 frame. Its ground point should bear 30 +
            // 20 = 50 degrees from the platform.
            ObliqueCamera().TransformForward(319.5, 239.5, ref lon, ref lat, ref elevation);

            new VideoXformUtils().DistanceDirection(-117, 34, lon, lat, ref bearing, ref distance);

            // Within half a degree: the look angles are taken in the sensor's local frame.
            Assert.InRange(bearing, 49.5, 50.5);
        }

        [Fact]
        public void ARadialDistortionOfTwoHalvesThePixelOffsetFromTheCentre()
        {
            var xform = ObliqueCamera();
            double lon = 0, lat = 0, elevation = 0, column = 0, row = 0;
            xform.TransformForward(600, 100, ref lon, ref lat, ref elevation);

            xform.SetRadialDistortion(2);
            xform.TransformInverse(lon, lat, elevation, ref column, ref row);

            // With distortion 2 the offsets from the centre halve: column 600 gives 319.5 + 140.25
            // = 459.75, and row 100 gives 239.5 - 69.75 = 169.75.
            Assert.Equal(319.5 + (600 - 319.5) / 2, column, 2);
            Assert.Equal(239.5 + (100 - 239.5) / 2, row, 2);
        }

        [Fact]
        public void WithoutTheVideoAndPlatformSetBothTransformsRefuseAndTheInverseZeroesItsPixel()
        {
            var xform = Xform();
            // The non-zero starting values show that a refused forward call leaves its outputs
            // untouched, while a refused inverse call zeroes its pixel.
            double lon = 5, lat = 6, elevation = 7, column = 8, row = 9;

            Assert.Equal(1, xform.TransformForward(1, 2, ref lon, ref lat, ref elevation));
            Assert.Equal(1, xform.TransformInverse(-117, 34, 0, ref column, ref row));

            Assert.Equal(new[] { 5.0, 6, 7, 0, 0 }, new[] { lon, lat, elevation, column, row });
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(135, 30)]
        [InlineData(250, -60)]
        public void APolarVectorPointsAlongItsBearingAndElevation(double azimuth, double elevation)
        {
            var utils = new VideoXformUtils();
            var vector = new WKSPointZ();
            double mathAngle = 0, backElevation = 0;

            utils.VectorFromPolar(azimuth, elevation, ref vector);
            utils.VectorDirections(vector, ref mathAngle, ref backElevation);

            // Directions come back as the angle from +X counter-clockwise, 90 less the bearing.
            Assert.Equal(0, Math.IEEERemainder(90 - azimuth - mathAngle, 360), 9);
            Assert.Equal(elevation, backElevation, 9);
        }

        [Fact]
        public void RotationsTurnTheAxesIntoEachOther()
        {
            var utils = new VideoXformUtils();
            var y = new WKSPointZ { Y = 1 };
            var x = new WKSPointZ { X = 1 };

            // Positive 90-degree turns take Y to Z about X and X to Y about Z. Rounding to 12
            // places clears the tiny residue of cos 90 degrees.
            utils.RotateAboutX(ref y, 90);
            utils.RotateAboutZ(ref x, 90);

            Assert.Equal(new[] { 0.0, 0, 1 }, new[] { Math.Round(y.X, 12), Math.Round(y.Y, 12), Math.Round(y.Z, 12) });
            Assert.Equal(new[] { 0.0, 1, 0 }, new[] { Math.Round(x.X, 12), Math.Round(x.Y, 12), Math.Round(x.Z, 12) });
        }
    }
}
