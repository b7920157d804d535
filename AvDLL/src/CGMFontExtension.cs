/*
 * Maps a Font to a 1-based position in a caller-supplied list of family names, then emits that
 * position as a VDC element with signature 5, 10.
 */
using System;
using System.Drawing;

namespace AvDLL
{
    internal static class CGMFontExtension
    {
        /// <summary>
        /// Underscores become spaces and each candidate is built at the given font's size and
        /// compared with Equals; with {"Arial_Black","Times"} and a matching Times font the result
        /// is 2. A name that fails to construct is logged and skipped, and no match falls back to
        /// 1.
        /// </summary>
        public static int Index(this Font font, string[] index)
        {
            for (int x = 0; x < index.Length; x++)
            {
                Font f = null;
                try
                {
                    f = new Font(new FontFamily(index[x].Replace("_", " ")), font.Size);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }

                if (f != null && f.Equals(font))
                {
                    return x + 1;
                }
            }

            return 1;
        }

        public static Byte[] Data(this Font font, String[] index)
        {
            int fontNum = Index(font, index);
            return Annotation.EmitVDC(5, 10, fontNum);
        }
    }
}
