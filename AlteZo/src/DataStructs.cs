using System;
using System.Runtime.InteropServices;

namespace AlteZo
{
    /// <summary>
    /// One decoded video frame: the pixel buffer, its size in bytes, the frame size and its time
    /// on the media's timeline. Field order mirrors the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VideoFrameData_s
    {
        public IntPtr data;
        public int data_len;
        public int width;
        public int height;
        public Int64 timestamp_millis;
    }

    /// <summary>
    /// One KLV packet: the 16-byte universal key, the value and its length, and the packet's time
    /// on the media's timeline. Field order mirrors the native struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KLVData_s
    {
        public IntPtr key;
        public IntPtr value;
        public int length;
        public int timestamp_millis;
    }

    /// <summary>
    /// One closed-caption block that carries ESD metadata text. Field order mirrors the native
    /// struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ESDClosedCaptionData_s
    {
        public IntPtr data;
        public int length;
    }
}
