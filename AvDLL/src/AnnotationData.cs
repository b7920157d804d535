using System;

namespace AvDLL
{
    /// <summary>
    /// One annotation of an annotation event: the engine's handle for it, a copy of its CGM bytes
    /// (null for deletions and empty annotations) and its position on the frame.
    /// </summary>
    public class AnnotationData
    {
        public AnnotationData(IntPtr handle, byte[] data, int x, int y)
        {
            Handle = handle;
            Data = data;
            X = x;
            Y = y;
        }

        public IntPtr Handle { get; private set; }
        public byte[] Data { get; private set; }
        public int X { get; private set; }
        public int Y { get; private set; }
    }
}
