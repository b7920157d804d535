using System;
using System.Drawing;
namespace AvDLL
{
    /// <summary>
    /// Selects which metafile commands a stroke emits; the value is used as an index into the sig
    /// table in CGMLineStyleExtension, so order matters.
    /// </summary>
    internal enum StrokeType
    {
        LINE,
        EDGE,
    }

    internal static class StrokeTypeExtension
    {
        /// <summary>
        /// Emits width first, then line type, then colour, under the edge or line colour command
        /// that matches the stroke type.
        /// </summary>
        public static byte[] Data(this StrokeType st, CGMLineStyle style, int strokeWidth, Color color)
        {
            Byte[] xx = style.Data(st);
            Byte[] yy = color.Data(st == StrokeType.EDGE ? CGMColorExtension.CGMColorType.EDGE : CGMColorExtension.CGMColorType.LINE);
            Byte[] zz = null;
            if(st == StrokeType.EDGE)
            {
                // Edge strokes use element 28 for width, line strokes use element 3.
                zz = Annotation.EmitVDC(5, 28, (int)strokeWidth);
            }
            else
            {
                zz = Annotation.EmitVDC(5, 3, (int)strokeWidth);
            }
            return Annotation.EmitConcatenated(zz, xx, yy);
        }
    }
}
