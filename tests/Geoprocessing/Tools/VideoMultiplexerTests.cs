namespace ESRI.ArcGIS.Video.Tests
{
    using System.IO;
    using System.Linq;
    using ESRI.ArcGIS.Video.Geoprocessing;
    using Xunit;

    public class VideoMultiplexerTests
    {
        [Fact]
        public void AValidRunReachesTheEngineWhoseRefusalComesBackAsAnError()
        {
            string folder = GpHost.Folder();
            var tool = GpHost.Tool("VideoMultiplexer");
            string[] values = GpHost.Required("VideoMultiplexer", folder);
            var parameters = GpHost.Parameters(tool, values);

            Assert.All(GpHost.Validate(tool, parameters), m => Assert.Equal("", m));
            var messages = GpHost.Execute(tool, parameters);

            Assert.Equal("ERROR Execute(): License  specifies an invalid or missing license!", messages.Last());
            // The refused run writes no output file.
            Assert.False(File.Exists(values[2]));
        }

        /// <summary>
        /// Parameter 2 must carry a video extension, so .avi fails and .mpg passes. Calculating
        /// corners (parameter 4) needs the elevation at 5.
        /// </summary>
        [Theory]
        [InlineData(2, "out.avi", "", "ERROR Invalid file extension.")]
        [InlineData(5, "out.mpg", "true", "ERROR Enter the average elevation if calculating corner coordinates.")]
        [InlineData(5, "out.mpg", "false", "")]
        public void TheOutputNeedsAVideoExtensionAndCornersNeedAnElevation(int index, string output, string calculateCorners, string message)
        {
            string folder = GpHost.Folder();
            var tool = GpHost.Tool("VideoMultiplexer");
            string[] values = GpHost.With(GpHost.With(GpHost.Required("VideoMultiplexer", folder), 2, Path.Combine(folder, output)), 4, calculateCorners);
            Assert.Equal(message, GpHost.Validate(tool, GpHost.Parameters(tool, values))[index]);
        }

        [Fact]
        public void CornersWithoutAnElevationStopTheRunBeforeTheEngine()
        {
            var tool = GpHost.Tool("VideoMultiplexer");
            var messages = GpHost.Execute(tool, GpHost.Parameters(tool, GpHost.With(GpHost.Required("VideoMultiplexer", GpHost.Folder()), 4, "true")));
            // Execute repeats the elevation check and stops with its own message.
            Assert.Equal("Average elevation must be specified if Calculate Coordinates is selected!", messages.Last());
        }

        /// <summary>
        /// The header line is skipped. Observations (10 s, 2.5) and (20 s, 4.5) fit 0.5 + 0.2·t,
        /// which comes back negated as -0.5 and -0.2. One observation gives a constant with slope
        /// 0, and none gives zeros.
        /// </summary>
        [Theory]
        [InlineData("time,shift\n0:10,2.5\n0:20,4.5\n", -0.5, -0.2)]
        [InlineData("1.00:00:30,3\n", -3.0, 0.0)]
        [InlineData("no observations\n", 0.0, 0.0)]
        public void TimeShiftIsFittedFromTheFirstAndLastObservation(string observations, double additive, double slope)
        {
            // The 9.0 starting values show that both outputs are overwritten even when no line
            // parses.
            object[] args = { GpHost.File(GpHost.Folder(), "shift.csv", observations), 9.0, 9.0 };
            GpHost.Call(new VideoMultiplexerFunction(), "CalculateTimeShiftValues", args);
            Assert.Equal(additive, (double)args[1], 9);
            Assert.Equal(slope, (double)args[2], 9);
        }
    }
}
