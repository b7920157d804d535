using System;
using System.Runtime.Serialization;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Video.GvPar.Controller;
using ESRI.ArcGIS.Video.Integration.Controller;
using ESRI.ArcGIS.Video.Integration.Model;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// ArcMap.Application is static and every test here replaces it, so tests sharing this
    /// collection must not run at the same time.
    /// </summary>
    [CollectionDefinition("Host application", DisableParallelization = true)]
    public class HostApplicationCollection
    {
    }

    /// <summary>
    /// The controller moves the map's time window with the video's metadata time. Its master
    /// controller is made without its constructor, which would start the engine with the licence
    /// bytes; the time sync reads nothing from it when it has no metadata producer.
    /// </summary>
    [Collection("Host application")]
    public class VideoTimeSyncControllerTests
    {
        readonly ITimeDisplay display;
        readonly VideoTimeSyncInfo info = new VideoTimeSyncInfo(1);
        readonly VideoTimeSyncController controller;

        public VideoTimeSyncControllerTests()
        {
            var document = new MxDocumentClass();
            ArcMap.Application = new ApplicationClass { Document = document };
            display = (ITimeDisplay)document.ActiveView.ScreenDisplay;
            var item = new VideoItem(new VideoItemInfo())
            {
                VideoMasterController = (GvParVideoMasterController)FormatterServices.GetUninitializedObject(typeof(GvParVideoMasterController))
            };
            controller = new VideoTimeSyncController(item, info);
        }

        DateTime Start { get { return ((TimeClass)((ITimeExtent)display.TimeValue).StartTime).Value; } }

        DateTime End { get { return ((TimeClass)((ITimeExtent)display.TimeValue).EndTime).Value; } }

        /// <summary>
        /// The 750 ms are dropped, not rounded. The sign of a buffer is ignored: -3 hours still
        /// starts three hours back and -30 seconds still ends 30 s ahead. One year back lands 365
        /// days earlier. "weeks" and the capitalised "Minutes" are not recognised units and add
        /// nothing.
        /// </summary>
        [Theory]
        [InlineData(5, "seconds", 2, "minutes", "11:59:55", "12:02:00")]
        [InlineData(-3, "hours", 1, "days", "09:00:00", "12:00:00 +1")]
        [InlineData(1, "years", -30, "seconds", "12:00:00 -365", "12:00:30")]
        [InlineData(10, "weeks", 10, "Minutes", "12:00:00", "12:00:00")]
        public void TheWindowRunsFromTheBackwardToTheForwardBufferAroundTheVideoTime(int backward, string backwardUnits, int forward, string forwardUnits, string start, string end)
        {
            info.TimeBackwardBuffer = backward;
            info.TimeBackwardBufferUnits = backwardUnits;
            info.TimeForwardBuffer = forward;
            info.TimeForwardBufferUnits = forwardUnits;

            // The 750 ms part shows that the window edges fall on whole seconds.
            controller.SetTimeExtent(new DateTime(2015, 6, 1, 12, 0, 0, 750));

            Assert.Equal(At(start), Start);
            Assert.Equal(At(end), End);
        }

        [Fact]
        public void ResettingRemovesTheTimeFromTheDisplay()
        {
            info.TimeBackwardBufferUnits = "minutes";
            info.TimeForwardBufferUnits = "minutes";
            controller.SetTimeExtent(new DateTime(2015, 6, 1, 12, 0, 0));

            // Reset runs through the command, as the UI would run it, not through a method call.
            controller.ResetTimeExtentCommand.Execute(null);

            Assert.Null(display.TimeValue);
        }

        /// <summary>"hh:mm:ss" on 1 June 2015, with an optional day offset such as "+1".</summary>
        static DateTime At(string time)
        {
            var parts = time.Split(' ');
            // A day offset such as "-365" moves the date before the time of day is added.
            var day = new DateTime(2015, 6, 1).AddDays(parts.Length > 1 ? int.Parse(parts[1]) : 0);
            return day.Add(TimeSpan.Parse(parts[0]));
        }
    }
}
