using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using AvDLL;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// Starts behind the licence check: the player's engine callback is fed the native entry lists
    /// that the engine would deliver, built here in unmanaged memory.
    /// </summary>
    public class PlayerMetadataTests : IDisposable, IMetadataReceiver, IParsedReceiver
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly Type Entry = typeof(Player).GetNestedType("KLVDataListEntry", BindingFlags.NonPublic);
        static readonly Type Payload = typeof(Player).GetNestedType("MetaDataPayload", BindingFlags.NonPublic);
        readonly List<IntPtr> memory = new List<IntPtr>();
        /// <summary>
        /// Made without its constructor, so no engine or licence is involved. Only the fields a
        /// test sets are present.
        /// </summary>
        readonly Player player = (Player)FormatterServices.GetUninitializedObject(typeof(Player));
        MetaData[] metadata;
        MetadataSourceType sourceType;
        object sourceData;
        KLVData[] klv;

        void IMetadataReceiver.Receive(MetaData[] entries, MetadataSourceType srcType, object metadataSource)
        {
            metadata = entries; sourceType = srcType; sourceData = metadataSource;
        }
        void IParsedReceiver.Receive(KLVData[] entries) { klv = entries; }
        void IDataReceiver.Receive(byte[] bytes) { }

        /// <summary>
        /// Frees every block, including the strings from StringToHGlobalAnsi, which are added to
        /// the same list.
        /// </summary>
        public void Dispose() { memory.ForEach(Marshal.FreeHGlobal); }

        IntPtr Alloc(int size) { IntPtr p = Marshal.AllocHGlobal(size); memory.Add(p); return p; }
        static int Off(Type t, string field) { return (int)Marshal.OffsetOf(t, field); }

        /// <summary>
        /// Builds a list node; types are 0 int, 1 long int, 2 double, 3 string. value holds the
        /// number's bits, or the string for type 3.
        /// </summary>
        IntPtr Node(MetaDataUID uid, int type, object value, IntPtr next)
        {
            // Sized and written by Marshal.OffsetOf, so the node follows the nested struct's
            // declared layout.
            IntPtr e = Alloc(Marshal.SizeOf(Entry));
            IntPtr name = Marshal.StringToHGlobalAnsi(uid.ToString()); memory.Add(name);
            IntPtr key = Alloc(16);
            Marshal.Copy(Enumerable.Repeat((byte)uid, 16).ToArray(), 0, key, 16);
            Marshal.WriteIntPtr(e, Off(Entry, "p_name"), name);
            Marshal.WriteIntPtr(e, Off(Entry, "p_uid"), key);
            Marshal.WriteInt32(e, Off(Entry, "ui_uid_len"), 16);
            Marshal.WriteInt32(e, Off(Entry, "uid"), (int)uid);
            Marshal.WriteInt32(e, Off(Entry, "type"), type);
            if (value is string s)
            {
                IntPtr str = Marshal.StringToHGlobalAnsi(s); memory.Add(str);
                Marshal.WriteIntPtr(e, Off(Entry, "data"), str);
            }
            else
                Marshal.WriteInt64(e, Off(Entry, "data"), value is double d ? BitConverter.DoubleToInt64Bits(d) : Convert.ToInt64(value));
            Marshal.WriteInt32(e, Off(Entry, "ui_size_opt"), 0);
            // IntPtr.Zero ends the list.
            Marshal.WriteIntPtr(e, Off(Entry, "p_next"), next);
            return e;
        }

        void Deliver(int callType, IntPtr frame)
        {
            MethodInfo callback = typeof(Player).GetMethod("Callback", Private);
            Type callTypes = typeof(Player).GetNestedType("AvCallTypes", BindingFlags.NonPublic);
            // Callback is private, so it is called by reflection, with the call type cast to the
            // player's own enum.
            callback.Invoke(player, new object[] { Enum.ToObject(callTypes, callType), frame, 0 });
        }

        IntPtr Entries()
        {
            IntPtr mission = Node(MetaDataUID.UID_MISSION_ID, 3, "M1", IntPtr.Zero);
            IntPtr latitude = Node(MetaDataUID.UID_SENSOR_LATITUDE, 2, 34.05, mission);
            // 1e15 microseconds after the Unix epoch is 1e9 seconds, which is 2001-09-09 01:46:40.
            return Node(MetaDataUID.UID_UNIX_TIME_STAMP, 1, 1000000000000000L, latitude);
        }

        [Theory]
        [InlineData(MetadataSourceType.SOURCE_KLV, "int32")]
        [InlineData(MetadataSourceType.SOURCE_ESD, "ISO 646")]
        public void MetadataEntriesDecodeIntoMetaData(MetadataSourceType source, string latitudeFormat)
        {
            // Only "meta" is set, so only the metadata receiver can be reached.
            typeof(Player).GetField("meta", Private).SetValue(player, this);
            IntPtr payload = Alloc(Marshal.SizeOf(Payload));
            IntPtr raw = Alloc(3);
            Marshal.Copy(new byte[] { 6, 14, 43 }, 0, raw, 3);
            Marshal.WriteInt32(payload, Off(Payload, "sourceType"), (int)source);
            Marshal.WriteIntPtr(payload, Off(Payload, "sourceData"), raw);
            Marshal.WriteInt32(payload, Off(Payload, "sourceDataLength"), 3);
            Marshal.WriteIntPtr(payload, Off(Payload, "entries"), Entries());

            Deliver(6, payload);

            Assert.Equal(source, sourceType);
            // The source bytes arrive copied into a managed array.
            Assert.Equal(new byte[] { 6, 14, 43 }, sourceData);
            Assert.Equal(new[] { MetaDataUID.UID_UNIX_TIME_STAMP, MetaDataUID.UID_SENSOR_LATITUDE, MetaDataUID.UID_MISSION_ID },
                metadata.Select(m => m.Identifier).ToArray());
            Assert.Equal(new DateTime(2001, 9, 9, 1, 46, 40), metadata[0].Value);
            MetaData latitude = metadata[1];
            Assert.Equal("UID_SENSOR_LATITUDE", latitude.Description);
            Assert.Equal(34.05, latitude.Value);
            // The format depends on the source alone: the same double reads "int32" from KLV and
            // "ISO 646" from ESD.
            Assert.Equal(latitudeFormat, latitude.Format);
            Assert.Equal(typeof(double), latitude.SystemType);
            // Neither Tag nor ShortName is written into the node, so both come from the player's
            // own lookup by uid.
            Assert.Equal("13", latitude.Tag);
            Assert.Equal("sen_y", latitude.ShortName);
            Assert.Equal("M1", metadata[2].Value);
        }

        [Theory]
        [InlineData(1000000000000000L, "2001-09-09T01:46:40")]
        [InlineData(300000000000000000L, "0951-08-31T05:20:00")]
        public void ParsedKLVEntriesDecodeIntoKLVData(long timestamp, string expected)
        {
            typeof(Player).GetField("klv", Private).SetValue(player, this);
            IntPtr latitude = Node(MetaDataUID.UID_SENSOR_LATITUDE, 2, -12.5, IntPtr.Zero);

            Deliver(3, Node(MetaDataUID.UID_UNIX_TIME_STAMP, 1, timestamp, latitude));

            Assert.Equal(2, klv.Length);
            Assert.Equal(expected, ((DateTime)klv[0].Value).ToString("s"));
            Assert.Equal(typeof(DateTime), klv[0].SystemType);
            Assert.Equal(Enumerable.Repeat((byte)MetaDataUID.UID_SENSOR_LATITUDE, 16).ToArray(), klv[1].Key);
            Assert.Equal(-12.5, klv[1].Value);
        }
    }
}
