using System;
using System.Runtime.InteropServices;

namespace AlteZo
{
    public enum VideoCodecType
    {
        H264
    }

    public enum MediaPixelFormat
    {
        YUV_420_PLANAR
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VideoEncodingFormat_C_s
    {
        public VideoCodecType codec;
        public MediaPixelFormat pixel_format;
        public float aspect_ratio;
        public int frame_width;
        public int frame_height;
        public int bit_rate;
        public float frame_rate;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct KLVEncodingFormat_C_s
    {
        public int track_num;
        public int synchronous;
    }

    /// <summary>
    /// How the multiplexer encodes its video track: codec, pixel format, pixel aspect ratio, frame
    /// size, bit rate in bits per second and frames per second.
    /// </summary>
    public class VideoEncodingFormat
    {
        public VideoCodecType codec;
        public MediaPixelFormat pixel_format;
        public float aspect_ratio;
        public int frame_width;
        public int frame_height;
        public int bit_rate;
        public float frame_rate;

        public VideoEncodingFormat(VideoCodecType codec, MediaPixelFormat pixel_format, float aspect_ratio,
            int frame_width, int frame_height, int bit_rate, float frame_rate)
        {
            this.codec = codec;
            this.pixel_format = pixel_format;
            this.aspect_ratio = aspect_ratio;
            this.frame_width = frame_width;
            this.frame_height = frame_height;
            this.bit_rate = bit_rate;
            this.frame_rate = frame_rate;
        }

        public void toC(ref VideoEncodingFormat_C_s c)
        {
            c.codec = codec;
            c.pixel_format = pixel_format;
            c.aspect_ratio = aspect_ratio;
            c.frame_width = frame_width;
            c.frame_height = frame_height;
            c.bit_rate = bit_rate;
            c.frame_rate = frame_rate;
        }
    }

    /// <summary>
    /// How the multiplexer writes its KLV track: the track's number and whether each packet is
    /// tied to a frame time (synchronous) rather than sent on its own.
    /// </summary>
    public class KLVEncodingFormat
    {
        public int track_num;
        public bool synchronous;

        public KLVEncodingFormat(int track_num, bool synchronous)
        {
            this.track_num = track_num;
            this.synchronous = synchronous;
        }

        public void toC(ref KLVEncodingFormat_C_s c)
        {
            c.track_num = track_num;
            c.synchronous = synchronous ? 1 : 0;
        }
    }
}
