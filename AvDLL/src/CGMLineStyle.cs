/*
 * Line styles, encoded as a VDC element whose signature depends on the stroke type.
 */
namespace AvDLL
{
    public enum CGMLineStyle
    {
        NONE = 0,
        SOLID = 1,
        DASHED = 2,
        DOTTED = 3,
        DASH_DOT = 4,
        DASH_DOT_DOT = 5
    }

    internal static class CGMLineStyleExtension
    {
        /// <summary>
        /// Indexed by the StrokeType ordinal: LINE (0) selects 5, 2 and EDGE (1) selects 5, 27, so
        /// this table must follow StrokeType's member order.
        /// </summary>
        private static int[][] sig = new int[][]{
            new int[]{ 5, 2 }, 
            new int[]{ 5, 27 }, 
        };

        public static byte[] Data(this CGMLineStyle line, StrokeType st)
        {
            return Annotation.EmitVDC(sig[(int)st][0], sig[(int)st][1], (int)line);
        }
    }
}
