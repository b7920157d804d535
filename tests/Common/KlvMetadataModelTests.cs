using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class KlvMetadataModelTests
    {
        // MetadataDefinition is internal and its table is only reachable by reflection.
        private static IEnumerable<KeyValuePair<MetaDataUID, string>> DefinitionDescriptions()
        {
            Type definition = typeof(MetadataAttribute).Assembly.GetType("ESRI.ArcGIS.Video.Base.Model.MetadataDefinition");
            var table = (IDictionary)definition.GetProperty("MetadataDictionary", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            FieldInfo description = definition.GetField("description");
            // The table values are definitions, and their description is read from the public
            // field "description".
            return table.Keys.Cast<MetaDataUID>().Select(k => new KeyValuePair<MetaDataUID, string>(k, (string)description.GetValue(table[k])));
        }

        [Fact]
        public void DefinitionTableCoversEveryDecodedElementWithADistinctDescription()
        {
            var descriptions = DefinitionDescriptions().ToList();

            // Every enum value except these three must have exactly one entry. The keys are sorted
            // because the table's order need not follow the enum's.
            var expected = Enum.GetValues(typeof(MetaDataUID)).Cast<MetaDataUID>()
                .Except(new[] { MetaDataUID.NO_VALUE, MetaDataUID.UID_RVT_LOCAL_DATASET, MetaDataUID.UID_VMTI_LOCAL_DATASET });
            Assert.Equal(expected.OrderBy(k => k), descriptions.Select(d => d.Key).OrderBy(k => k));

            // Each description names one shown column and one geodatabase field, so none may repeat.
            Assert.DoesNotContain(descriptions, d => string.IsNullOrEmpty(d.Value));
            // Case is ignored, so two descriptions that differ only in case also count as a
            // repeat.
            Assert.Equal(descriptions.Count, descriptions.Select(d => d.Value).Distinct(StringComparer.OrdinalIgnoreCase).Count());
        }

        [Theory]
        [InlineData(MetaDataUID.UID_PLATFORM_HEADING_ANGLE, "Platform Heading Angle")]
        [InlineData(MetaDataUID.UID_SENSOR_ROLL_ANGLE, "Sensor Roll Angle")]
        [InlineData(MetaDataUID.UID_START_DATE_TIME_UTC, "Start Date Time - UTC")]
        public void DefinitionDescriptionPrefersLdsThenUdsThenEsdName(MetaDataUID key, string description)
        {
            Assert.Equal(description, DefinitionDescriptions().Single(d => d.Key == key).Value);
        }

        /// <summary>
        /// The arguments alternate key and value, so an odd count would read past the end.
        /// </summary>
        private static MetadataInfo2 Decoded(params object[] keysAndValues)
        {
            var metadata = new MetadataInfo2();
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                // Only ReturnValue is set, and it is all TryPopulateSpecialValues needs.
                metadata[(MetaDataUID)keysAndValues[i]] = new MetadataAttribute { ReturnValue = keysAndValues[i + 1] };
            }
            return metadata;
        }

        [Fact]
        public void SpecialValuesComeFromDecodedAttributes()
        {
            var time = new DateTime(2020, 5, 1, 12, 0, 0);
            var metadata = Decoded(
                MetaDataUID.UID_UNIX_TIME_STAMP, time,
                MetaDataUID.UID_SENSOR_LONGITUDE, -117.2, MetaDataUID.UID_SENSOR_LATITUDE, 34.1, MetaDataUID.UID_SENSOR_TRUE_ALTITUDE, 1500.0,
                MetaDataUID.UID_FRAME_CENTER_LONGITUDE, -117.1, MetaDataUID.UID_FRAME_CENTER_LATITUDE, 34.0,
                MetaDataUID.UID_CORNER_LONGITUDE_POINT_1, 1.0, MetaDataUID.UID_CORNER_LATITUDE_POINT_1, 11.0,
                MetaDataUID.UID_CORNER_LONGITUDE_POINT_2, 2.0, MetaDataUID.UID_CORNER_LATITUDE_POINT_2, 12.0,
                MetaDataUID.UID_CORNER_LONGITUDE_POINT_3, 3.0, MetaDataUID.UID_CORNER_LATITUDE_POINT_3, 13.0,
                MetaDataUID.UID_CORNER_LONGITUDE_POINT_4, 4.0, MetaDataUID.UID_CORNER_LATITUDE_POINT_4, 14.0);

            // The special values are filled only by this call, not when entries are assigned.
            metadata.TryPopulateSpecialValues();

            Assert.Equal(time, metadata.Timestamp);
            // The camera point takes the true altitude as Z.
            Assert.Equal(new[] { -117.2, 34.1, 1500.0 }, new[] { metadata.CameraPoint.Value.X, metadata.CameraPoint.Value.Y, metadata.CameraPoint.Value.Z });
            // No frame-centre altitude was given, so Z stays 0.
            Assert.Equal(0.0, metadata.FrameCenterPoint.Value.Z);
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, metadata.FrameCorners.Select(p => p.X));
            Assert.Equal(new[] { 11.0, 12.0, 13.0, 14.0 }, metadata.FrameCorners.Select(p => p.Y));

            var outline = (IPointCollection)metadata.CreateFrameOutlinePolygonGeometry(false);
            // The outline is closed: the four corners plus the first corner repeated make 5
            // points.
            Assert.Equal(5, outline.PointCount);
            Assert.Equal(outline.get_Point(0).X, outline.get_Point(4).X);
            Assert.NotNull(((IGeometry)outline).SpatialReference);
        }

        [Fact]
        public void IncompleteDecodedValuesLeaveSpecialValuesUnset()
        {
            var metadata = Decoded(
                MetaDataUID.UID_SENSOR_LONGITUDE, -117.2,
                MetaDataUID.UID_CORNER_LONGITUDE_POINT_1, 1.0, MetaDataUID.UID_CORNER_LATITUDE_POINT_1, 11.0);

            metadata.TryPopulateSpecialValues();

            // Without the time stamp, the camera latitude and altitude, and all four corner pairs,
            // the matching values stay null, and so does the outline.
            Assert.Null(metadata.Timestamp);
            Assert.Null(metadata.CameraPoint);
            Assert.Null(metadata.FrameCorners);
            Assert.Null(metadata.CreateFrameOutlinePolygonGeometry(false));
            // The indexer throws for an absent key rather than returning null.
            Assert.Throws<KeyNotFoundException>(() => new MetadataInfo2()[MetaDataUID.UID_MISSION_ID]);
        }
    }
}
