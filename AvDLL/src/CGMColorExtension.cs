using System;
using System.Drawing;

namespace AvDLL
{
    internal static class CGMColorExtension
    {
        /// <summary>
        /// Mapping of CGM Color types to their classes and IDs
        /// If any new color type is added, it should be added to this list.
        /// </summary>
        private static int[][] sigs = new int[][]{
            new int[]{ 3, 3 },
            new int[]{ 5, 29 }, 
            new int[]{ 5, 23 },
            new int[]{ 5, 4 }, 
            new int[]{ 5, 14 }, 
        };

        /// <summary>
        /// CGMColor Types Enum
        /// </summary>
        public enum CGMColorType
        {
            /// <summary>
            /// Order must match the rows of sigs, since the enum value indexes that table.
            /// </summary>
            AUXILIARY,
            EDGE,
            FILL,
            LINE,
            TEXT
        };

        public static byte[] AuxiliaryData(this Color aux)
        {
            // Transparent means no auxiliary colour, giving an empty array.
            if (aux != Color.Transparent)
            {
                // Writes element 4 with value 0, then the colour as R, G, B and a zero pad byte.
                Byte[][] abc = new byte[2][]{
                    Annotation.EmitVDC(3, 4, 0),
                    Annotation.EmitConcatenated(
                        Annotation.EmitSignature(3, 3, 3),
                        new byte[] { aux.R, aux.G, aux.B, 0 })
                };


                return Annotation.EmitConcatenated(abc);
            }
            return new byte[0];
        }
        

        /// <summary>
        /// Emits the data as a byte array for a given color based on the type.
        /// </summary>
        public static byte[] Data(this Color color, CGMColorType type )
        {
            // Two signature bytes plus four colour bytes; red 255, green 0, blue 10 gives sig,
            // sig, 255, 0, 10, 0.
            Byte[] form = new Byte[ 6 ];
            Byte[] sig = Annotation.EmitSignature(sigs[(int)type][0], sigs[(int)type][1], 3);
            // The signature is assumed to be two bytes, because the colour is copied starting at
            // offset 2.
            Array.Copy(sig, form, sig.Length );
            Byte[] right;

            right = new Byte[] { color.R, color.G, color.B, 0 };
            Array.Copy(right, 0, form, 2, 4);
            return form;
        }
    }
}
