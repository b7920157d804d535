/*
 * Hatch styles and their encoding as a VDC element with signature 5, 24 holding the enum ordinal.
 */
using System;

namespace AvDLL
{
    public enum CGMHatchStyle
    {
        NONE,
        HORIZONTAL,
        VERTICAL,
        POSITIVE_SLOPE,
        NEGATIVE_SLOPE,
        HORIZONTAL_VERTICAL_CROSS,
        HATCH_DIAGONAL_CROSS
    }

    internal static class CGMHatchStyleExtension
    {
        private static int[] sig = new int[]{ 5, 24 };
        public static byte[] Data(this CGMHatchStyle hatch)
        {
            // NONE produces an empty array, so HORIZONTAL (1) through HATCH_DIAGONAL_CROSS (6) are
            // the only values emitted.
            if( hatch != CGMHatchStyle.NONE)
                return Annotation.EmitVDC(sig[0], sig[1], (int)hatch);
            return new Byte[0];
        }
    }
}
