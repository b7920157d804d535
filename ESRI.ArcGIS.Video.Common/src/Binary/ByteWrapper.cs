using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ESRI.ArcGIS.Video.Common.Binary
{
    /// <summary>
    /// Build on top of simple byte array to give it a better ownership. It includes enumeration support
    /// along with a ton of converter methods. The point of this class is to manage binary data that
    /// consumes just about every primitive type, so we need a class that had rebound support for
    /// different types, instead of type casting (which is brittle).
    /// </summary>
    public class ByteWrapper : IConvertible, IEnumerable<byte>, IEquatable<ByteWrapper>
    {
        /// <summary>
        /// Sharable instance of an empty byte array to reduce pressure on the GC
        /// </summary>
        public static readonly byte[] EmptyArray = new byte[0];

        /// <summary>
        /// Parse a string that has been converted to hex (and should be parsed in two digits
        /// at a time. So the string "12ff" would be translate to {0x12, 0xFF}.
        /// </summary>
        /// <param name="hex">hex string sized in increments of two</param>
        /// <returns>byte wrapper for whatever size hex was</returns>
        public static ByteWrapper FromHexString(string hex)
        {
            try
            {
                // Two characters are read at each even index. With an odd length the last
                // Substring runs past the end. A non-hex character raises FormatException, which
                // is not wrapped.
                var values = Enumerable.Range(0, hex.Length).Where(x => 0 == x % 2).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
                return new ByteWrapper(values);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new ArgumentException("Hex substring expression was out of range.", e);
            }
        }

        /// <summary>
        /// Create an empty byte wrapper
        /// </summary>
        public ByteWrapper() : this(EmptyArray, 0, 0)
        {   
        }

        /// <summary>
        /// Create a byte wrapper of an array of source bytes
        /// </summary>
        /// <param name="source">byte array</param>
        public ByteWrapper(params byte[] source) : this(source, 0, source.Length)
        {
        }

        /// <summary>
        /// Create a byte wrapper from an existing array, link scoping it to a subset of values
        /// </summary>
        /// <param name="source">byte array</param>
        /// <param name="startOffset">index in array where the valid data begins</param>
        /// <param name="length">number of bytes in the array valid for the scoped data</param>
        public ByteWrapper(byte[] source, int startOffset, int length)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source bytes cannot be null");
            }
            // startOffset may equal source.Length only with a length of 0, which gives an empty
            // view at the end of the array.
            if (startOffset > source.Length || startOffset < 0)
            {
                throw new ArgumentOutOfRangeException("Start offset is invalid.", "startOffset");
            }
            if (length > source.Length || length < 0)
            {
                throw new ArgumentOutOfRangeException("Length is invalid.", "length");
            }
            if (startOffset + length > source.Length)
            {
                throw new ArgumentOutOfRangeException("The combination of startOffset and length would result in an array bounds exception.", "length");
            }

            // The array is kept, not copied, so later writes to source show through the wrapper.
            RawBytes = source;
            StartOffset = startOffset;
            Length = length;
        }

        /// <summary>
        /// OAdjust the scope of the byte array by moving the start postion in the buffer
        /// </summary>
        public int StartOffset { get; set; }

        /// <summary>
        /// Adjust the scope of the byte array by defining the content length from the start offet
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Raw byte array - sometimes this array is larger than the valid content of the Byte Wrapper.
        /// Generally, that doesn't matter because of value/type conversion.
        /// </summary>
        public byte[] RawBytes { get; set; }

        /// <summary>
        /// Access bytes through array operator
        /// </summary>
        public byte this[int index]
        {
            // The index is relative to StartOffset and is checked only against the bounds of
            // RawBytes, not against Length.
            get { return RawBytes[StartOffset + index]; }
            private set
            {
                // Zero marks the cached hash as stale, so the next GetHashCode call recomputes it.
                hashcode = 0; // invalidate it.
                RawBytes[StartOffset + index] = value;
            }
        }

        /// <summary>
        /// Fetch the scoped byte array
        /// </summary>
        public byte[] ExactBytes
        {
            get
            {
                // When the view spans the whole array, RawBytes itself is returned and writes to
                // the result reach the wrapper. Otherwise the result is a copy.
                if (RawBytes.Length == Length)
                {
                    return RawBytes;
                }

                byte[] result = new byte[Length];
                Array.Copy( RawBytes, StartOffset, result, 0, Length );
                return result;
            }
        }

        /// <summary>
        /// render this ByteWrapper as a hex string using Base16
        /// </summary>
        public string HexString 
        {
            get { return ByteToHexString(ExactBytes, string.Empty); }
        }

        /// <summary>
        /// Convert a byte array of an unknown size to hex. The caller can
        /// define the separator to use between each hex value in the output.
        /// </summary>
        /// <param name="data">byte data</param>
        /// <param name="separator">string to inject between bytes</param>
        /// <returns>hex string</returns>
        public static string ByteToHexString(byte[] data, string separator)
        {
            return ByteToHexString(data, data.Length, separator);
        }

        /// <summary>
        /// Convert a byte array of an unknown size to hex. The caller can
        /// define the separator to use between each hex value in the output.
        /// This version constrains the output to the define length. This lets
        /// the user constrain the output.
        /// </summary>
        /// <param name="data">byte data</param>
        /// <param name="length">number of bytes to render</param>
        /// <param name="separator">string to inject between bytes</param>
        /// <returns>hex string</returns>
        public static string ByteToHexString( byte[] data, int length, string separator )
        {
            // Output is upper-case with two digits per byte, so {0x12, 0xFF} with "-" gives
            // "12-FF". A length beyond the data renders every byte.
            return string.Join(separator, data.Take(length).Select(b => b.ToString("X2")).ToArray());
        }

        #region Enumeration
        /// <summary>
        /// Make this class IEnumerable so it's easy to iterate through the domain.
        /// </summary>
        public IEnumerator<byte> GetEnumerator()
        {
            // Only the scoped window is enumerated, and RawBytes is read lazily.
            return RawBytes.Skip(StartOffset)
                .Take(Length)
                .GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
        #region Byte support
        private int ToInt32(int length)
        {
            // Bytes are accumulated big-endian over at most length bytes, so {0x12, 0x34} gives
            // 0x1234 = 4660. Shorter content gives a smaller value, empty content gives 0, and
            // bits shifted past 32 are lost.
            return this.Take(length).Aggregate(0, (current, b) => (current << 8) + b);
        }

        private long ToInt64(int length)
        {
            return this.Take(length).Aggregate(0L, (current, b) => (current << 8) + b);
        }
        #endregion
        #region IConvertible Members

        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            return this[0] != 0;
        }

        public byte ToByte(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            return this[0];
        }

        public char ToChar(IFormatProvider provider)
        {
            // There is no length guard here, so empty content gives '\0'.
            return (char)ToInt32(2);
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            throw new NotImplementedException();
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            throw new NotImplementedException();
        }

        public double ToDouble(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            // Content is read as big-endian on a little-endian host. All scoped bytes are
            // reversed, then BitConverter takes the first eight, which are the original last
            // eight. Fewer than eight bytes throws ArgumentException.
            return BitConverter.ToDouble(this.Reverse().ToArray(), 0);
        }

        public short ToInt16(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            // The first two bytes are used, and the cast keeps the low 16 bits.
            return (short)ToInt32(2);
        }

        public int ToInt32(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            return ToInt32(4);
        }

        public long ToInt64(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            return ToInt64(8);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            return (sbyte)this[0];
        }

        public float ToSingle(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            return BitConverter.ToSingle(this.Reverse().ToArray(), 0);
        }

        public string ToString(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            // Only the scoped range is decoded as UTF-8.
            return Encoding.UTF8.GetString(RawBytes, StartOffset, Length);
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            throw new NotImplementedException();
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            return (ushort)ToInt32(2);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            return (uint)ToInt32(4);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            if (Length == 0) { throw new InvalidCastException("ByteWrapper has length 0"); }
            return (ulong)ToInt64(8);
        }
        #endregion
        #region Equality and Hashing

        public override bool Equals(object obj)
        {
            // An obj that is not a ByteWrapper becomes null here, and the typed overload then
            // returns false.
            var that = obj as ByteWrapper;
            if (obj == null) {
                return false;
            }
            else
            {
                return Equals(that);
            }
        }

        /// <summary>
        /// It's conceivable one would want to use these byte wrappers as keys for dictatories,
        /// so the hashcode is computed from the scoped contents of the wrapper. The hashcode
        /// is cached and recomputed only if the contents of the wrapper changes.
        /// </summary>
        public override int GetHashCode()
        {
            // Zero doubles as "not computed", so content whose bytes sum to zero is summed again
            // on every call.
            if (hashcode == 0)
            {
                // The hash is a plain byte sum and ignores order: {0x12, 0xFF} and {0xFF, 0x12}
                // both hash to 273. Equal content always gives an equal hash, as Equals requires.
                hashcode = this.Aggregate(0, (current, b) => current + b );
            }
            return hashcode;
        }

        private int hashcode;

        public bool Equals(ByteWrapper rhs)
        {
            if (ReferenceEquals(null, rhs)) { return false; }
            if (ReferenceEquals(this, rhs)) { return true; }
            // Only the scoped bytes are compared, so wrappers over different arrays or offsets are
            // equal when their windows match.
            if (this.Length != rhs.Length) { return false; }

            // Note: startOffset is only used to offset the position into the byte buffer,
            // which is really an equivalency operation. So they don't have to be the same
            // for equality.
            return this.SequenceEqual(rhs);
        }
        #endregion
    }
}
