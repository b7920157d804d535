using System;
using System.Runtime.InteropServices;
using AlteZo;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class MediaMetadataTests
    {
        /// <summary>
        /// The item's value type follows the CLR type given: 34L is a long, 5 an int, 1.0 a double.
        /// Each is paired with an extractor for another type.
        /// </summary>
        public static TheoryData<Func<DecodedMetadataItem_s, object>, DecodedMetadataItem_s> WrongTypes =
            new TheoryData<Func<DecodedMetadataItem_s, object>, DecodedMetadataItem_s>
            {
                { v => MediaMetadataDecode.extractDouble(v), new DecodedMetadataItem_s(MetadataItemIDs.SENSOR_LATITUDE, 34L) },
                { v => MediaMetadataDecode.extractInt(v), new DecodedMetadataItem_s(MetadataItemIDs.ICINGDETECTED, 1.0) },
                { v => MediaMetadataDecode.extractLong(v), new DecodedMetadataItem_s(MetadataItemIDs.TIME_STAMP, 5) },
                { v => MediaMetadataDecode.extractString(v), new DecodedMetadataItem_s(MetadataItemIDs.MISSION_ID, 5) },
                { v => MediaMetadataDecode.extractRaw(v), new DecodedMetadataItem_s(MetadataItemIDs.MISSION_ID, 5L) },
            };

        [Theory]
        [MemberData(nameof(WrongTypes))]
        public void ExtractRefusesAnItemOfAnotherValueType(Func<DecodedMetadataItem_s, object> extract, DecodedMetadataItem_s item)
        {
            // Exactly ArgumentException, not InvalidCastException.
            Assert.Throws<ArgumentException>(() => extract(item));
        }

        [Fact]
        public void ItemsRoundTripThroughTheirExtractMethods()
        {
            // String and byte-array items put their bytes in unmanaged memory at raw, which the
            // finally block frees.
            DecodedMetadataItem_s text = new DecodedMetadataItem_s(MetadataItemIDs.MISSION_ID, "Mé 1");
            DecodedMetadataItem_s raw = new DecodedMetadataItem_s(MetadataItemIDs.GENERIC_FLAG_DATA, new byte[] { 9, 0, 7 });
            try
            {
                Assert.Equal(-1, MediaMetadataDecode.extractInt(new DecodedMetadataItem_s(MetadataItemIDs.ICINGDETECTED, -1)));
                // The value needs more than 32 bits, so this shows the long path keeps all 64.
                Assert.Equal(-5000000000L, MediaMetadataDecode.extractLong(new DecodedMetadataItem_s(MetadataItemIDs.TIME_STAMP, -5000000000L)));
                Assert.Equal(-34.0512, MediaMetadataDecode.extractDouble(new DecodedMetadataItem_s(MetadataItemIDs.SENSOR_LATITUDE, -34.0512)));
                // raw_len counts encoded bytes: 'é' takes two, so 4 characters give 5, with no
                // terminator counted.
                Assert.Equal(5, text.raw_len);
                Assert.Equal("Mé 1", MediaMetadataDecode.extractString(text));
                Assert.Equal(new byte[] { 9, 0, 7 }, MediaMetadataDecode.extractRaw(raw));
            }
            finally
            {
                Marshal.FreeHGlobal(text.raw);
                Marshal.FreeHGlobal(raw.raw);
            }
        }

        [Fact]
        public void EncodeKLVRefusesAKeyThatIsNotSixteenBytes()
        {
            // A 15-byte key is refused, because keys must be 16 bytes.
            Assert.Throws<MediaException>(() => MediaMetadataEncode.encodeKLV(new byte[15], new DecodedMetadataItem_s[0]));
        }
    }
}
