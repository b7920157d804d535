/*
 * Stroke kinds and their encoding as width, style and color elements concatenated in that order.
 */
using System;
using System.Drawing;
namespace AvDLL
{
    internal enum StrokeType
    {
        LINE,
        EDGE,
    }

    internal static class StrokeTypeExtension
    {
        /// <summary>
        /// The width signature is 5, 28 for EDGE and 5, 3 for LINE, and the style signature comes
        /// from CGMLineStyleExtension by stroke type. The color is encoded with the EDGE color type
        /// for both stroke types.
        /// </summary>
        public static byte[] Data(this StrokeType st, CGMLineStyle style, int strokeWidth, Color color)
        {
            Byte[] xx = style.Data(st);
            Byte[] yy = color.Data(CGMColorExtension.CGMColorType.EDGE);
            Byte[] zz = null;
            if(st == StrokeType.EDGE)
            {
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
