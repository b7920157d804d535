using System;
using System.Runtime.InteropServices;

namespace AlteZo
{
    /// <summary>
    /// Kind of a track as the native library reports it.
    /// </summary>
    public enum MediaFormatType
    {
        MEDIA_FORMAT_TYPE_UNKNOWN,
        MEDIA_FORMAT_TYPE_VIDEO,
        MEDIA_FORMAT_TYPE_KLV
    }

    /// <summary>
    /// The fields every native track description begins with.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MediaFormat_C_s
    {
        public MediaFormatType format_type;
        public int track_num;
    }

    /// <summary>
    /// A native video track description: the common fields, then the frame size and aspect ratio.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VideoMediaFormat_C_s
    {
        public MediaFormat_C_s common;
        public int frame_width;
        public int frame_height;
        public float aspect_ratio;
    }

    /// <summary>
    /// One track of a media source: its kind and its number, which the set...Consumer calls take.
    /// </summary>
    public class MediaFormat
    {
        /// <summary>
        /// Same values as the native MediaFormatType, in the same order.
        /// </summary>
        public enum MediaFormatType
        {
            UNKNOWN,
            VIDEO,
            KLV
        }

        public MediaFormatType format_type;
        public int track_num;

        public MediaFormat(MediaFormat_C_s cf)
        {
            format_type = (MediaFormatType)cf.format_type;
            track_num = cf.track_num;
        }

        protected void toC(ref MediaFormat_C_s cf)
        {
            cf.format_type = (AlteZo.MediaFormatType)format_type;
            cf.track_num = track_num;
        }
    }

    /// <summary>
    /// A video track: the frame size in pixels and the pixel aspect ratio (1 for square pixels).
    /// </summary>
    public class VideoMediaFormat : MediaFormat
    {
        public int frame_width;
        public int frame_height;
        public float aspect_ratio;

        public VideoMediaFormat(VideoMediaFormat_C_s cvf)
            : base(cvf.common)
        {
            frame_width = cvf.frame_width;
            frame_height = cvf.frame_height;
            aspect_ratio = cvf.aspect_ratio;
        }

        public void toC(ref VideoMediaFormat_C_s cvf)
        {
            toC(ref cvf.common);
            cvf.frame_width = frame_width;
            cvf.frame_height = frame_height;
            cvf.aspect_ratio = aspect_ratio;
        }
    }
}
