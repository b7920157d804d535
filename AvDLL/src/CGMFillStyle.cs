/*
 * Fill styles and their encoding as one VDC element with signature 5, 22, carrying the enum's
 * integer value.
 */
namespace AvDLL
{
    public enum CGMFillStyle
    {
        NONE = 0,
        SOLID = 1,
        PATTERN = 2,
        HATCH = 3,
        EMPTY = 4,
        GEOMETRIC_PATTERN = 5,
        FILL_INTERPOLATED = 6
    }
    internal static class CGMFillStyleExtension
    {
        private static int[] sig = new int[]{ 5, 22 };
        public static byte[] Data(this CGMFillStyle fill)
        {
            // NONE is still emitted, as value 0, since there is no empty-array case here.
            return Annotation.EmitVDC(sig[0], sig[1], (int)fill);
        }
    }
}
