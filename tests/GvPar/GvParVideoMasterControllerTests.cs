using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using AvDLL;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.GvPar.Controller;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// The controller's constructor starts the engine with the licence bytes, which are not made,
    /// so the tests build it without running the constructor and make the calls the engine would
    /// make.
    /// </summary>
    public class GvParVideoMasterControllerTests
    {
        class Controller : GvParVideoMasterController
        {
            static bool loaded;
            Controller() : base(null, ref loaded) { }
            /// <summary>
            /// Create skips every constructor and field initialiser, so the private constructor,
            /// which would start the engine, never runs.
            /// </summary>
            public static Controller Create() { return (Controller)FormatterServices.GetUninitializedObject(typeof(Controller)); }
            public void State(PlaybackState state) { ReceiveState(state); }
        }

        readonly Controller controller = Controller.Create();
        readonly List<VideoState> reported = new List<VideoState>();

        public GvParVideoMasterControllerTests()
        {
            controller.VideoStateChanged += (s, e) => reported.Add(e.VideoState);
        }

        [Fact]
        public void WithoutItsLicenceBytesNoPlayerIsMade()
        {
            Assert.Throws<LicenseException>(() => new GvParLightVideoPlayer(new Uri("file:///video.ts")));
        }

        /// <summary>
        /// The engine state is a set of flags and the first match wins: PLAYING beats EOM,
        /// BUFFERING beats READY, and INACTIVE counts as Playing.
        /// </summary>
        [Theory]
        [InlineData(PlaybackState.PLAYBACK_PLAYING, VideoState.Playing)]
        [InlineData(PlaybackState.PLAYBACK_PLAYING | PlaybackState.PLAYBACK_EOM, VideoState.Playing)]
        [InlineData(PlaybackState.PLAYBACK_INACTIVE, VideoState.Playing)]
        [InlineData(PlaybackState.PLAYBACK_BUFFERING | PlaybackState.PLAYBACK_READY, VideoState.Buffering)]
        [InlineData(PlaybackState.PLAYBACK_READY, VideoState.Ready)]
        [InlineData(PlaybackState.PLAYBACK_BUFFER_LOW, VideoState.Slow)]
        [InlineData(PlaybackState.PLAYBACK_EOM, VideoState.Stopped)]
        [InlineData(PlaybackState.PLAYBACK_UNLOADED, VideoState.Stopped)]
        public void AnEngineStateBecomesTheFirstMatchingVideoState(PlaybackState state, VideoState expected)
        {
            controller.State(state);
            Assert.Equal(expected, controller.VideoState);
            // Assert.Single shows one state change raises exactly one VideoStateChanged.
            Assert.Equal(expected, Assert.Single(reported));
        }

        [Fact]
        public void AnEngineStateWithNoMatchKeepsThePreviousVideoStateAndStillReportsIt()
        {
            controller.State(PlaybackState.PLAYBACK_BUFFER_LOW);
            // PAUSED matches no video state, so Slow is kept but the event is still raised a
            // second time.
            controller.State(PlaybackState.PLAYBACK_PAUSED);
            Assert.Equal(new[] { VideoState.Slow, VideoState.Slow }, reported.ToArray());
        }

        [WpfFact]
        public void TheEngineStateCallbackIsHandledOnTheDispatcher()
        {
            // IStateReceiver.Receive is the engine's callback, unlike the State helper, which
            // calls ReceiveState directly.
            Wpf.Run(() => ((IStateReceiver)controller).Receive(PlaybackState.PLAYBACK_EOM));
            Assert.Equal(VideoState.Stopped, Assert.Single(reported));
        }

        [WpfTheory]
        [InlineData(true, 2)]
        [InlineData(false, 0)]
        public void EachReadyFrameIsPaintedOnTheDispatcherWhileImagesAreEnabled(bool enabled, int painted)
        {
            int count = 0;
            controller.ReceivedImage2 += (s, e) => count++;
            // With images disabled, FrameReady raises no ReceivedImage2. With them enabled, each
            // of the two calls raises one.
            controller.IsReceiveBitmapImagesEnabled = enabled;
            Wpf.Run(() => { controller.FrameReady(); controller.FrameReady(); });
            Assert.Equal(painted, count);
        }
    }
}
