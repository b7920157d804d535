/*
 * Encodes a Boolean as a VDC element with signature 5, 30 and value 1 when true, or as an empty
 * array when false.
 */
using System;

namespace AvDLL
{
    internal static class CGMEdgeExtension
    {
        public static byte[] Data(this Boolean item)
        {
            if(item)
                return Annotation.EmitVDC(5 ,30, 1);
            return new Byte[0];
        }
    }
}
