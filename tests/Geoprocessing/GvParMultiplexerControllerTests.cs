using System;
using System.IO;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Video.GvParGeoprocessing.Controller;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    [CollectionDefinition("Media engine initialised", DisableParallelization = true)]
    public class MediaEngineInitialisedCollection { }

    /// <summary>
    /// Starts behind the media engine's licence check by marking the library as initialised, and
    /// puts the mark back afterwards. The stand-in engine then refuses to open any video.
    /// </summary>
    [Collection("Media engine initialised")]
    public class GvParMultiplexerControllerTests : IDisposable
    {
        private readonly bool wasInitialized = AlteZoInitLibraryInit._isAlteZoInitLibraryInitialized;
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mux-" + Guid.NewGuid().ToString("N"))).FullName;

        public GvParMultiplexerControllerTests()
        {
            AlteZoInitLibraryInit._isAlteZoInitLibraryInitialized = true;
        }

        public void Dispose()
        {
            AlteZoInitLibraryInit._isAlteZoInitLibraryInitialized = wasInitialized;
            Directory.Delete(folder, true);
        }

        private string Multiplex(string csv, bool calculateCoordinates, string fieldMap = null, bool expected = false)
        {
            string csvPath = Path.Combine(folder, "log.csv");
            File.WriteAllText(csvPath, csv);
            string mapPath = Path.Combine(folder, "map.csv");
            if (fieldMap != null)
            {
                File.WriteAllText(mapPath, fieldMap);
            }
            var messages = new GPMessagesClass();
            var controller = new GvParMultiplexerController(Path.Combine(folder, "clip.ts"), csvPath, mapPath, calculateCoordinates,
                0, 1280, 720, 0, 0, 2000000, new CancelTrackerClass(), messages);
            string outMessages = string.Empty;

            Assert.Equal(expected, controller.Multiplex(Path.Combine(folder, "out.ts"), ref outMessages));
            // The output sink is made only once the engine has opened the video, and the log is
            // always let go of.
            Assert.False(File.Exists(Path.Combine(folder, "out.ts")));
            using (File.Open(csvPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            return outMessages;
        }

        [Fact]
        public void ALogWithoutATimestampColumnIsRefusedBeforeTheVideoIsOpened()
        {
            Assert.Equal("No unix timestamp field found", Multiplex("sensor latitude,sensor longitude\n34,-117\n", false));
        }

        [Theory]
        [InlineData("unix time,sensor latitude", false, false)]
        [InlineData("unix time,sensor latitude", true, true)]
        [InlineData("unix time stamp,sensor latitude,sensor longitude,sensor altitude,platform heading,platform roll,"
                    + "platform pitch,sensor relative azimuth,sensor relative elevation,horizontal field of view", true, false)]
        public void CoordinatesAreCalculatedOnlyWhenEveryCameraColumnIsThere(string header, bool calculate, bool warned)
        {
            string messages = Multiplex(header + "\n1000000,34\n", calculate);

            Assert.Equal(warned, messages.StartsWith("Calculate coordinates requested but not all required fields are present"));
            Assert.Contains("MediaException encountered!", messages);
        }

        [Fact]
        public void AFieldMapNamesTheTimestampColumn()
        {
            string messages = Multiplex("t,lat\n1000000,34\n", false, "2,Unix Time Stamp, T \n13,Sensor Latitude,lat\n");

            Assert.StartsWith("MediaException encountered!", messages);
        }

        [Fact]
        public void TheStreamSinkWritesTheLengthAskedForAndClosesItsStream()
        {
            var stream = new MemoryStream();
            var sink = new StreamMultiplexerDataSink(stream);

            Assert.Equal(3, sink.dataSinkWrite(new byte[] { 1, 2, 3, 4, 5 }, 3));
            Assert.Equal(new byte[] { 1, 2, 3 }, stream.ToArray());

            sink.Close();
            Assert.False(stream.CanWrite);
        }
    }
}
