using System;
using ESRI.ArcGIS.Video.Common.Binary;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class ByteWrapperTests
    {
        [Fact]
        public void HexStringRoundTripsThroughTheScopedWindow()
        {
            // Offset 1 with length 3 covers 12 34 FF only, so the bytes on either side must not
            // show in the hex text.
            var wrapper = new ByteWrapper(new byte[] { 0xAA, 0x12, 0x34, 0xFF, 0xBB }, 1, 3);

            Assert.Equal("1234FF", wrapper.HexString);
            // Equality and the hash code go by the window's bytes, not by the backing array or the
            // offset.
            Assert.Equal(wrapper, ByteWrapper.FromHexString(wrapper.HexString));
            Assert.Equal(wrapper.GetHashCode(), ByteWrapper.FromHexString("1234FF").GetHashCode());
            Assert.NotEqual(wrapper, ByteWrapper.FromHexString("1234"));
        }

        [Fact]
        public void ConversionsReadTheWindowBigEndian()
        {
            byte[] raw = { 0x00, 0x40, 0x09, 0x21, 0xFB, 0x54, 0x44, 0x2D, 0x18, 0x99 };

            // Bytes 1 to 8 are 40 09 21 FB 54 44 2D 18, which are the big-endian bits of Math.PI.
            Assert.Equal(Math.PI, Convert.ToDouble(new ByteWrapper(raw, 1, 8)));
            // An 8-byte window converted to int uses only its first four bytes.
            Assert.Equal(0x400921FB, Convert.ToInt32(new ByteWrapper(raw, 1, 8)));
            Assert.Equal((ushort)0x4009, Convert.ToUInt16(new ByteWrapper(raw, 1, 2)));
            Assert.Equal(0x4009, Convert.ToInt32(new ByteWrapper(raw, 1, 2)));
            Assert.Equal(2.1426990f, Convert.ToSingle(new ByteWrapper(raw, 1, 4)), 5);
            Assert.Equal("@", Convert.ToString(new ByteWrapper(raw, 1, 1)));
        }

        [Fact]
        public void EmptyWrapperRefusesConversions()
        {
            Assert.Throws<InvalidCastException>(() => Convert.ToInt32(new ByteWrapper()));
            Assert.Throws<InvalidCastException>(() => Convert.ToDouble(new ByteWrapper()));
        }

        [Theory]
        [InlineData(4, 0)]
        [InlineData(-1, 1)]
        [InlineData(0, 4)]
        [InlineData(2, 2)]
        public void WindowOutsideTheArrayIsRejected(int startOffset, int length)
        {
            // Each case runs past the end of the 3-byte array: the offset 4, the offset -1, 0+4
            // and 2+2.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ByteWrapper(new byte[3], startOffset, length));
        }

        [Theory]
        [InlineData("123", typeof(ArgumentException))]
        [InlineData("12G4", typeof(FormatException))]
        public void MalformedHexIsRejected(string hex, Type exception)
        {
            Assert.Throws(exception, () => ByteWrapper.FromHexString(hex));
        }
    }
}
