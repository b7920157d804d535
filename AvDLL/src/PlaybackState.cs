/*
 * Playback state as bit flags, so several states can be combined and tested with bitwise
 * operations.
 */
using System;

namespace AvDLL
{
    [Flags]
    public enum PlaybackState
    {
        PLAYBACK_NONE = 0,
        PLAYBACK_UNLOADED = 1 << 0,
        PLAYBACK_STOPPED = 1 << 1,
        PLAYBACK_PAUSED = 1 << 2,
        PLAYBACK_PLAYING = 1 << 3,
        PLAYBACK_SCALED = 1 << 4,
        PLAYBACK_DISCONNECTED = 1 << 5,
        PLAYBACK_EOM = 1 << 6,
        PLAYBACK_SEEKING = 1 << 7,
        PLAYBACK_CUING = 1 << 8,
        /// <summary>
        /// INACTIVE shares its bit with SEEKING, and BUFFERING below shares its bit with CUING, so
        /// a bit test cannot tell either pair apart.
        /// </summary>
        PLAYBACK_INACTIVE = 1 << 7,
        PLAYBACK_BUFFERING = 1 << 8,
        PLAYBACK_READY = 1 << 9,
        PLAYBACK_BUFFER_LOW = 1 << 10,
    }
}
