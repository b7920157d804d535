/*
 * Opens a local video file in an AvDLL player that has no metadata or state receivers, registering
 * itself only as the video receiver. Dispose stops and destroys the player.
 */
using System;
using System.Runtime.ExceptionServices;

using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    public class GvParLightVideoPlayer : global::AvDLL.IVideoReceiver2, IDisposable
    {
        private static readonly log4net.ILog log =
            ApplicationLog.GetLog(typeof(GvParLightVideoPlayer));
        private global::AvDLL.Player _player;
        private global::AvDLL.Player.License _license;

        public GvParLightVideoPlayer(Uri source)
        {
            _license = new global::AvDLL.Player.License(global::ESRI.ArcGIS.Video.GvPar.Properties.Resources.ESRI1_GV2F);
            // The player gets this object as its only receiver, and the null argument leaves it
            // without a data receiver.
            _player = new global::AvDLL.Player(_license,
                this as global::AvDLL.IVideoReceiver2,
                null);
            // The load result is not checked here. A failed load leaves a constructed but unloaded
            // player.
            LoadSourceUri(source);
        }
        public global::AvDLL.Player VideoPlayer { get => this._player; }

        /// <summary>
        /// The attribute lets the catch block also receive corrupted-state exceptions thrown from
        /// the native player, so they are logged and turned into false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private bool LoadSourceUri(Uri uri, bool recreatePlayer = false)
        {
            if (_player == null)
                return false;
            try
            {
                bool isLoaded = false;

                // Uri.LocalPath gives the file-system path of a file URI.
                isLoaded = _player.Load(uri.LocalPath, false, false, 5000);
                return isLoaded;
            }
            catch (Exception e)
            {
                log.Error(e.Message, e);
                return false;
            }
        }

        public void FrameReady()
        {
        }

        #region IDisposable Members

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls, including the finalizer after an explicit
            // Dispose, do nothing.
            if (this.disposed) return;

            // Release unmanaged resources.
            if (_player != null)
            {
                _player.Stop();
                _player.Destroy();
                _player = null;
            }

            disposed = true;
        }

        ~GvParLightVideoPlayer()
        {
            Dispose(false);
        }

        
        #endregion IDisposable Members
    }
}
