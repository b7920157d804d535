namespace ESRI.ArcGIS.Video.Tests
{
    using System.IO;
    using Xunit;

    /// <summary>Rules that several tools share.</summary>
    public class ToolValidationTests
    {
        /// <summary>
        /// Times need the day part, d.hh:mm:ss, so "1:00" and "00:02:00" are refused. Equal times
        /// put an error on both fields.
        /// </summary>
        [Theory]
        [InlineData("ExtractMetadataFromVideo", 2, "0.00:01:00", "0.00:02:30", "", "")]
        [InlineData("ExtractVideoExtent", 2, "1:00", "", "ERROR Start Time is not in the correct format. (d.hh:mm:ss)", "")]
        [InlineData("MosaicVideo", 4, "0.00:01:00", "00:02:00", "", "ERROR End Time is not in the correct format. (d.hh:mm:ss)")]
        [InlineData("ExtractMetadataFromVideo", 2, "0.00:02:00", "0.00:02:00", "ERROR Start Time must be less than end time.", "ERROR End Time must be greater than start time.")]
        [InlineData("ExtractVideoExtent", 2, "0.00:03:00", "0.00:02:00", "ERROR Start Time must be less than end time.", "ERROR End Time must be greater than start time.")]
        public void StartAndEndTimesNeedTheDayFormatAndAnOrder(string tool, int startIndex, string start, string end, string startMessage, string endMessage)
        {
            // startIndex is where each tool keeps its start time, and the end time is always the
            // next parameter.
            string[] values = GpHost.With(GpHost.With(GpHost.Required(tool, GpHost.Folder()), startIndex, start), startIndex + 1, end);
            var messages = GpHost.Validate(GpHost.Tool(tool), GpHost.Parameters(GpHost.Tool(tool), values));
            Assert.Equal(startMessage, messages[startIndex]);
            Assert.Equal(endMessage, messages[startIndex + 1]);
        }

        /// <summary>
        /// Floors differ by tool. ExtractMetadataFromVideo lifts a rate of -3 and an interval of 0
        /// to 1, while ExtractVideoExtent keeps a rate of 0.
        /// </summary>
        [Theory]
        [InlineData("ExtractMetadataFromVideo", "-3", "0", "1", "1")]
        [InlineData("ExtractVideoExtent", "0", "7", "0", "7")]
        public void PlaybackRateAndExtractionRateAreRaisedToTheirFloor(string tool, string rate, string interval, string shownRate, string shownInterval)
        {
            var parameters = GpHost.Parameters(GpHost.Tool(tool), GpHost.With(GpHost.With(GpHost.Required(tool, GpHost.Folder()), 4, rate), 5, interval));
            GpHost.Validate(GpHost.Tool(tool), parameters);
            Assert.Equal(shownRate, GpHost.Text(parameters, 4));
            Assert.Equal(shownInterval, GpHost.Text(parameters, 5));
        }

        /// <summary>
        /// An .avi is refused at Execute. The last tool's wording names the path instead of the
        /// video.
        /// </summary>
        [Theory]
        [InlineData("MosaicVideo", " is not a supported video file type.  Please check the video and try again.")]
        [InlineData("ExtractVideoExtent", " is not a supported video file type.  Please check the video and try again.")]
        [InlineData("VideoMultiplexer", " is not a supported video file type.  Please check the video and try again.")]
        [InlineData("ExtractVideoFramesForOrthomosaic", " is not a supported video file type.  Please check the path and try again.")]
        public void AVideoOfAnotherTypeIsTurnedAwayBeforeTheEngineIsStarted(string tool, string message)
        {
            string folder = GpHost.Folder();
            string video = GpHost.File(folder, "clip.avi");
            var messages = GpHost.Execute(GpHost.Tool(tool), GpHost.Parameters(GpHost.Tool(tool), GpHost.With(GpHost.Required(tool, folder), 0, video)));
            // The second message ends with the full path, and nothing follows it, so the run stops
            // there.
            Assert.EndsWith(video + message, messages[1]);
            Assert.Equal(2, messages.Count);
        }

        [Fact]
        public void ARequiredValueLeftEmptyIsAnErrorAndTheToolsOwnChecksWait()
        {
            var tool = GpHost.Tool("MosaicVideo");
            // The empty parameter 3 gets the host's required-value error. The malformed "5:00" at
            // 4 gets no message while a required value is missing.
            var messages = GpHost.Validate(tool, GpHost.Parameters(tool, GpHost.With(GpHost.With(GpHost.Required("MosaicVideo", GpHost.Folder()), 3, ""), 4, "5:00")));
            Assert.Equal("ERROR Output Image Type: Value is required", messages[3]);
            Assert.Equal("", messages[4]);
        }
    }
}
