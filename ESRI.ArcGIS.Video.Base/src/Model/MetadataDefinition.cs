/*
 * Builds a lookup table that describes each KLV metadata element under several naming schemes at
 * once. Each `MetadataDefinition` holds an element's local-set tag number, its LDS name, a mapped
 * UDS key, its ESD abbreviation and name, its UDS key and name, units, wire format, CLR type and
 * short name. The constructor also derives a display `description` from the first non-null of the
 * LDS, UDS and ESD names. The private static `MetadataDictionary` property builds a new
 * `Dictionary` keyed by `MetaDataUID` on every read. The table holds 77 LDS elements, 22 security
 * elements and 4 UDS-only elements.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Model
{
    /// <summary>
    /// Metadata Definition class.
    /// <para></para>
    /// Defines the standard STANAG 4609 metadata elements and their UDS tags. Also defines the legacy LDS elements. <para></para>
    /// New and legacy UDS tag aliases are created to process disparate sources of metadata.
    /// </summary>
    internal class MetadataDefinition
    {
        /// <summary>
        /// Holds the element's number as text, for example "13" for sensor latitude and "1" for the
        /// checksum. Numbers restart in the security group, so "1" also belongs to security
        /// classification. A tag alone therefore does not identify an element without knowing its
        /// group. The four UDS-only entries at the end of the table pass null here. Because the
        /// value is a string, any numeric ordering or range check needs parsing first, and "10"
        /// sorts before "2" as text.
        /// </summary>
        public String tag; //STANAG 4609 standard LS tags for KLV metadata
        /// <summary>
        /// First choice when the constructor derives `description`. Every LDS and security entry in
        /// the table sets it. Only the four UDS-only entries leave it null, and those fall through
        /// to `udsName`. It can differ from the other names for the same element. Platform heading,
        /// for example, has the ESD name "UAV Heading (INS)" but the LDS name "Platform Heading
        /// Angle".
        /// </summary>
        public String ldsName; //KLV metadata tags for MISB / STANAG 4609 Edition 3
        /// <summary>
        /// Stored as a hex text string rather than bytes. For many entries it equals `uds`, for
        /// example both hold the same key for platform heading. For entries whose `uds` is null, it
        /// is the only key text the definition carries. Tags 21 and 22 hold the word
        /// "UseEG0104UDSKey" here instead of hex, while their real key sits in `uds`. Code that
        /// reads this field cannot assume it is always parseable hex. The security group and the
        /// UDS-only entries pass null.
        /// </summary>
        public String mappedUds; //Tags created to process legacy KLV metadata
        /// <summary>
        /// Short letter codes such as "Sa" for sensor latitude or "Ih" for platform heading. Null
        /// for every element that has no ESD counterpart in the table, including all of tags 40 to
        /// 55 except 56 onward where codes resume.
        /// </summary>
        public String esd; //ESD abbreviations
        /// <summary>
        /// Third and last choice for `description`. Only reached when both `ldsName` and `udsName`
        /// are null, which no entry in the table does. So this field only affects `description` for
        /// definitions built elsewhere.
        /// </summary>
        public String esdName; //ESD names
        /// <summary>
        /// The UDS key as hex text. Null for elements that exist only in the local set, for example
        /// true airspeed, where `mappedUds` carries the key instead. Security entries set it while
        /// leaving `mappedUds` null.
        /// </summary>
        public String uds; //UDS array keys
        /// <summary>
        /// Second choice for `description`. For the four UDS-only entries this is what
        /// `description` becomes, for example "Sensor Roll Angle".
        /// </summary>
        public String udsName; //UDS key names
        /// <summary>
        /// Free text, compared only as written. Spellings differ between entries for the same
        /// quantity, such as "Meters/Second" for airspeeds and "Meters/Sec" for the sensor
        /// velocities, so an exact string match on units will not group them. Non-physical values
        /// also appear, such as "None", "String", "List", "Icing Code" and "TBD".
        /// </summary>
        public String units; //Metadata units
        /// <summary>
        /// Describes how the raw value is encoded, as distinct from the CLR type in `systemType`.
        /// Values in the table include integer widths such as "uint16" and "int32", "ISO 646" for
        /// text, "float32" for the UDS-only angles, "raw" for the item designator, and "TBD" and
        /// "nibble" for a few elements.
        /// </summary>
        public String format; //Metadata format (STANAG 4609)
        /// <summary>
        /// The .NET type a decoded value is represented as. It often differs from `format`. Heading
        /// is encoded "uint16" but typed `double`, the timestamps are "uint64" but `DateTime`, and
        /// the UMID entries are "uint32" but `long`. Covariance matrix and item designator use
        /// `byte[]`.
        /// </summary>
        public Type systemType; //Data type
        /// <summary>
        /// Not a constructor parameter. It is filled by the null-checks at the end of the
        /// constructor and stays null if all three name fields are null.
        /// </summary>
        public String description;
        /// <summary>
        /// A compact lowercase identifier per element, such as "sen_y" and "sen_x" for sensor
        /// latitude and longitude, or "frm_ul_dy" for the first corner latitude offset. It is
        /// independent of the other naming schemes and never feeds `description`.
        /// </summary>
        public string shortName;

        /// <summary>
        /// All arguments are positional, and ten of the eleven are strings. Swapping `_esd` with
        /// `_esdName`, or `_uds` with `_udsName`, still compiles and only shows up as wrong data.
        /// Trailing comments beside the arguments in the table entries are only a guide; the
        /// parameter order here is what decides which field each value lands in.
        /// </summary>
        public MetadataDefinition(String _tag, String _ldsName, String _mappedUds, String _esd, String _esdName,
            String _uds,
            String _udsName, String _units, String _format, Type _systemType, string _shortName)
        {
            // Every field is copied as given, with no null checks, trimming or validation. A null,
            // empty or malformed key is stored unchanged, and any checks are left to the code that
            // reads these fields.
            tag = _tag;
            ldsName = _ldsName;
            mappedUds = _mappedUds;
            esd = _esd;
            esdName = _esdName;
            uds = _uds;
            udsName = _udsName;
            units = _units;
            format = _format;
            systemType = _systemType;
            shortName = _shortName;
            // The fallback tests the fields, not the parameters, so it must stay after the
            // assignments above; moved earlier, it would see nulls and leave `description` unset.
            // An empty string counts as present here, so `ldsName` = "" gives an empty description
            // rather than falling back to `udsName`.
            if (ldsName != null)
            {
                // Example: the mission ID entry has `ldsName` "Mission ID", `udsName` "Episode
                // Number" and `esdName` "Mission Number". Its description becomes "Mission ID".
                description = ldsName; //Add description for UID engineering units
                // Returning here keeps the lower-priority names from overwriting the LDS name.
                // Without it, the mission ID entry would end with "Mission Number" from the last
                // check instead of "Mission ID".
                return;
            }
            // Only reached when `ldsName` is null. In the table that means the four UDS-only
            // entries, for example obliquity angle, whose description becomes "Sensor Elevation
            // Angle".
            if (udsName != null)
            {
                // For the UDS-only entries this wins even where an ESD name exists. Angle to north
                // gets "Angle to North", not "Sensor Pointing Azimuth".
                description = udsName;
                // Same reason as the earlier return: it stops `esdName` from replacing the UDS
                // name.
                return;
            }
            // Last fallback. No entry in the table reaches it, since each one sets `ldsName` or
            // `udsName`. If all three names are null, `description` stays null and readers must
            // allow for that.
            if (esdName != null)
                description = esdName;
        }

        /// <summary>
        /// Keyed by `MetaDataUID`, so a lookup needs the enum member rather than a tag, name or key
        /// string. A caller with only a tag must also know the group, since tags repeat between the
        /// LDS and security sections. The four UDS-only entries have no tag at all.
        /// </summary>
        private static Dictionary<MetaDataUID, MetadataDefinition> MetadataDictionary
        {
            // No backing field: every read runs the initializer below and returns a new dictionary
            // filled with new `MetadataDefinition` objects. Changes a caller makes to one returned
            // instance's public fields do not affect later reads. The cost is rebuilding all 103
            // definitions per access, so a caller that looks up many elements should read the
            // property once and keep the result.
            get
            {
                // The collection initializer calls `Add` for each pair in order. If two listed
                // `MetaDataUID` members had the same underlying value, reading the property would
                // throw `ArgumentException` instead of returning a table. Entries are grouped as
                // local-set tags 1 to 80 (48, 73 and 74 are not listed), then security tags 1 to
                // 22, then UDS-only entries with null tag. Order within the initializer does not
                // affect lookups.
                return new Dictionary<MetaDataUID, MetadataDefinition>
                {
                    // LOCAL DATA SET (LDS) ELEMENTS
                    {
                        MetaDataUID.UID_MISB0601CHECKSUM,
                        new MetadataDefinition(
                            "1", //tag
                            "Checksum", //ldsName
                            "060E2B34010101010E01020301000000", //mappedUds
                            null,
                            null, //esd
                            null, //uds
                            null, //udsName
                            "None", //units
                            "uint16",
                            typeof (int),
                            "checksum")
                    },
                    {
                        MetaDataUID.UID_UNIX_TIME_STAMP,
                        new MetadataDefinition(
                            "2", //tag
                            "UNIX Time Stamp", //ldsName
                            "060E2B34010101030702010101050000", //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030702010101050000", //uds
                            "User Defined Time Stamp - microseconds since 1970", //udsName
                            "Microseconds", //units
                            "uint64",
                            typeof (DateTime),
                            "timestamp") //Microseconds
                    },
                    {
                        MetaDataUID.UID_MISSION_ID,
                        new MetadataDefinition(
                            "3", //tag
                            "Mission ID", //ldsName
                            "060E2B34010101010E01040103000000", //mappedUds
                            "Mn", //esd
                            "Mission Number", //esdName
                            "060E2B34010101010105050000000000", //uds
                            "Episode Number", //udsName
                            "String", //units
                            "ISO 646",
                            typeof (string),
                            "m_number") //String
                    },
                    {
                        MetaDataUID.UID_PLATFORM_TAIL_NUMBER,
                        new MetadataDefinition(
                            "4", //tag
                            "Platform Tail Number", //ldsName
                            "060E2B34010101010E01040102000000", //mappedUds
                            "Pt", //esd
                            "Platform Tail Number", //esdName
                            null, //uds
                            null, //udsName
                            "String", //units
                            "ISO 646",
                            typeof (string),
                            "plt_tail") //String
                    },
                    {
                        MetaDataUID.UID_PLATFORM_HEADING_ANGLE,
                        new MetadataDefinition(
                            "5", //tag
                            "Platform Heading Angle", //ldsName
                            "060E2B34010101070701100106000000", //mappedUds
                            "Ih", //esd
                            "UAV Heading (INS)", //esdName
                            "060E2B34010101070701100106000000", //uds
                            "Platform Heading Angle", //udsName
                            "Degrees", //units
                            "uint16",
                            typeof (double),
                            "plt_heading") //Degrees
                    },
                    {
                        MetaDataUID.UID_PLATFORM_PITCH_ANGLE,
                        new MetadataDefinition(
                            "6", //tag
                            "Platform Pitch Angle", //ldsName
                            "060E2B34010101070701100105000000", //mappedUds
                            "Ip", //esd
                            "UAV Pitch (INS)", //esdName
                            "060E2B34010101070701100105000000", //uds
                            "Platform Pitch Angle", //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "plt_pitch") //Degrees
                    },
                    {
                        MetaDataUID.UID_PLATFORM_ROLL_ANGLE,
                        new MetadataDefinition(
                            "7", //tag
                            "Platform Roll Angle", //ldsName
                            "060E2B34010101070701100104000000", //mappedUds
                            "Ir", //esd
                            "UAV Roll (INS)", //esdName
                            "060E2B34010101070701100104000000", //uds
                            "Platform Roll Angle", //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "plt_roll") //Degrees
                    },
                    {
                        MetaDataUID.UID_PLATFORM_TRUE_AIR_SPEED,
                        new MetadataDefinition(
                            "8", //tag
                            "Platform True Airspeed", //ldsName
                            "060E2B34010101010E0101010A000000", //mappedUds
                            "As", //esd
                            "True Airspeed", //esdName
                            null, //uds
                            null, //udsName
                            "Meters/Second", //units
                            "uint8",
                            typeof (double),
                            "plt_spd_t") //Meters/Second
                    },
                    {
                        MetaDataUID.UID_PLATFORM_INDICATED_AIR_SPEED,
                        new MetadataDefinition(
                            "9", //tag
                            "Platform Indicated Airspeed", //ldsName
                            "060E2B34010101010E0101010B000000", //mappedUds
                            "Ai", //esd
                            "Indicated Airspeed", //esdName
                            null, //uds
                            null, //udsName
                            "Meters/Second", //units
                            "uint8",
                            typeof (double),
                            "plt_spd_i") //Meters/Second
                    },
                    {
                        MetaDataUID.UID_PLATFORM_DESIGNATION,
                        new MetadataDefinition(
                            "10", //tag
                            "Platform Designation", //ldsName
                            "060E2B34010101010101200100000000", //mappedUds
                            "Pc", //esd
                            "Project ID Code", //esdName
                            "060E2B34010101010101200100000000", //uds
                            "Device Designation", //udsName
                            "String", //units
                            "ISO 646",
                            typeof (string),
                            "m_platform") //String
                    },
                    {
                        MetaDataUID.UID_IMAGE_SOURCE_SENSOR,
                        new MetadataDefinition(
                            "11", //tag
                            "Image Source Sensor", //ldsName
                            "060E2B34010101010420010201010000", //mappedUds
                            "Sn", //esd
                            "Sensor Name", //esdName
                            "060E2B34010101010420010201010000", //uds
                            "Image Source Device", //udsName
                            "String", //units
                            "ISO 646",
                            typeof (string),
                            "img_src_dev") //String
                    },
                    {
                        MetaDataUID.UID_IMAGE_COORDINATE_SYSTEM,
                        new MetadataDefinition(
                            "12", //tag
                            "Image Coordinate System", //ldsName
                            "060E2B34010101010701010100000000", //mappedUds
                            "Ic", //esd
                            "Image Coordinate System", //esdName
                            "060E2B34010101010701010100000000", //uds
                            "Image Coordinate System", //udsName
                            "String", //units
                            "ISO 646",
                            typeof (string),
                            "coord_sys") //String
                    },
                    {
                        MetaDataUID.UID_SENSOR_LATITUDE,
                        new MetadataDefinition(
                            "13", //tag
                            "Sensor Latitude", //ldsName
                            "060E2B34010101030701020102040200", //mappedUds
                            "Sa", //esd
                            "Sensor Latitude", //esdName
                            "060E2B34010101030701020102040200", //uds
                            "Device Latitude", //udsName
                            "Degrees", //units
                            "int32",
                            typeof (double),
                            "sen_y") //Degrees
                    },
                    {
                        MetaDataUID.UID_SENSOR_LONGITUDE,
                        new MetadataDefinition(
                            "14", //tag
                            "Sensor Longitude", //ldsName
                            "060E2B34010101030701020102060200", //mappedUds
                            "So", //esd
                            "Sensor Longitude", //esdName
                            "060E2B34010101030701020102060200", //uds
                            "Device Longitude", //udsName
                            "Degrees", //units
                            "int32",
                            typeof (double),
                            "sen_x") //Degrees
                    },
                    {
                        MetaDataUID.UID_SENSOR_TRUE_ALTITUDE,
                        new MetadataDefinition(
                            "15", //tag
                            "Sensor True Altitude", //ldsName
                            "060E2B34010101010701020102020000", //mappedUds
                            "Sl", //esd
                            "Sensor Altitude", //esdName
                            "060E2B34010101010701020102020000", //uds
                            "Device Altitude", //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "sen_z") //Meters
                    },
                    {
                        MetaDataUID.UID_SENSOR_HORIZONTAL_FIELD_OF_VIEW,
                        new MetadataDefinition(
                            "16", //tag
                            "Sensor Horizontal Field of View", //ldsName
                            "060E2B34010101020420020101080000", //mappedUds
                            "Fv", //esd
                            "Field of View", //esdName
                            "060E2B34010101020420020101080000", //uds
                            "Field of View (FOVHorizontal)", //udsName
                            "Degrees", //units
                            "uint16",
                            typeof (double),
                            "fov_horizontal") //Degrees
                    },
                    {
                        MetaDataUID.UID_SENSOR_VERTICAL_FIELD_OF_VIEW,
                        new MetadataDefinition(
                            "17", //tag
                            "Sensor Vertical Field of View", //ldsName
                            "060E2B340101010704200201010A0100", //mappedUds
                            "Vv", //esd
                            "Vertical Field of View", //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "uint16",
                            typeof (double),
                            "fov_vertical") //Degrees
                    },
                    {
                        MetaDataUID.UID_SENSOR_RELATIVE_AZIMUTH_ANGLE,
                        new MetadataDefinition(
                            "18", //tag
                            "Sensor Relative Azimuth Angle", //ldsName
                            "060E2B34010101010E01010204000000", //mappedUds
                            "Az", //esd
                            "Sensor Relative Azimuth Angle", //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "uint32",
                            typeof (double),
                            "sen_azm_ang") //Degrees
                    },
                    {
                        MetaDataUID.UID_SENSOR_RELATIVE_ELEVATION_ANGLE,
                        new MetadataDefinition(
                            "19", //tag
                            "Sensor Relative Elevation Angle", //ldsName
                            "060E2B34010101010E01010205000000", //mappedUds
                            "De", //esd
                            "Sensor Relative Elevation Angle", //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "int32",
                            typeof (double),
                            "sen_ele_ang") //Degrees
                    },
                    {
                        MetaDataUID.UID_SENSOR_RELATIVE_ROLL_ANGLE,
                        new MetadataDefinition(
                            "20", //tag
                            "Sensor Relative Roll Angle", //ldsName
                            "060E2B34010101010E01010206000000", //mappedUds
                            "Ro", //esd
                            "Sensor Relative Roll Angle", //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "uint32",
                            typeof (double),
                            "sen_roll_ang") //Degrees
                    },
                    {
                        MetaDataUID.UID_SLANT_RANGE,
                        new MetadataDefinition(
                            "21", //tag
                            "Slant Range", //ldsName
                            "UseEG0104UDSKey", //mappedUds
                            "Sr", //esd
                            "Slant Range", //esdName
                            "060E2B34010101010701080101000000", //uds
                            "Slant Range", //udsName
                            "Meters", //units
                            "uint32",
                            typeof (double),
                            "slant_range") //Meters
                    },
                    {
                        MetaDataUID.UID_TARGET_WIDTH,
                        new MetadataDefinition(
                            "22", //tag
                            "Target Width", //ldsName
                            "UseEG0104UDSKey", //mappedUds
                            "Tw", //esd
                            "Target Width", //esdName
                            "060E2B34010101010701090201000000", //uds
                            "Target Width", //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "target_w") //Meters
                    },
                    {
                        MetaDataUID.UID_FRAME_CENTER_LATITUDE,
                        new MetadataDefinition(
                            "23", //tag
                            "Frame Center Latitude", //ldsName
                            "060E2B34010101010701020103020000", //mappedUds
                            "Ta", //esd
                            "Target Latitude", //esdName
                            "060E2B34010101010701020103020000", //uds
                            "Frame Center Latitude", //udsName
                            "Degrees", //units
                            "int32",
                            typeof (double),
                            "frm_y") //Degrees
                    },
                    {
                        MetaDataUID.UID_FRAME_CENTER_LONGITUDE,
                        new MetadataDefinition(
                            "24", //tag
                            "Frame Center Longitude", //ldsName
                            "060E2B34010101010701020103040000", //mappedUds
                            "To", //esd
                            "Target Longitude", //esdName
                            "060E2B34010101010701020103040000", //uds
                            "Frame Center Longitude", //udsName
                            "Degrees", //units
                            "int32",
                            typeof (double),
                            "frm_x") //Degrees
                    },
                    {
                        MetaDataUID.UID_FRAME_CENTER_ELEVATION,
                        new MetadataDefinition(
                            "25", //tag
                            "Frame Center Elevation", //ldsName
                            "060E2B340101010A0701020103160000", //mappedUds
                            "Te", //esd
                            "Frame Center Elevation", //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "frm_z") //Meters
                    },
                    {
                        MetaDataUID.UID_CORNER_LATITUDE_POINT_1,
                        new MetadataDefinition(
                            "26", //tag
                            "Offset Corner Latitude Point 1", //ldsName
                            "060E2B34010101030701020103070100", //mappedUds
                            "Rg", //esd
                            "SAR Latitude 4", //esdName
                            "060E2B34010101030701020103070100", //uds
                            "Corner Latitude Point 1 (Decimal Degrees)", //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "frm_ul_dy") //Degrees
                    },
                    {
                        MetaDataUID.UID_CORNER_LONGITUDE_POINT_1,
                        new MetadataDefinition(
                            "27", //tag
                            "Offset Corner Longitude Point 1", //ldsName
                            "060E2B340101010307010201030B0100", //mappedUds
                            "Rh", //esd
                            "SAR Longitude 4", //esdName
                            "060E2B340101010307010201030B0100", //uds
                            "Corner Longitude Point 1 (Decimal Degrees)", //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "frm_ul_dx") //Degrees
                    },
                    {
                        MetaDataUID.UID_CORNER_LATITUDE_POINT_2,
                        new MetadataDefinition(
                            "28", //tag
                            "Offset Corner Latitude Point 2", //ldsName
                            "060E2B34010101030701020103080100", //mappedUds
                            "Ra", //esd
                            "SAR Latitude 1", //esdName
                            "060E2B34010101030701020103080100", //uds
                            "Corner Latitude Point 2 (Decimal Degrees)", //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "frm_ur_dy") //Degrees
                    },
                    {
                        MetaDataUID.UID_CORNER_LONGITUDE_POINT_2,
                        new MetadataDefinition(
                            "29", //tag
                            "Offset Corner Longitude Point 2", //ldsName
                            "060E2B340101010307010201030C0100", //mappedUds
                            "Rb", //esd
                            "SAR Longitude 1", //esdName
                            "060E2B340101010307010201030C0100", //uds
                            "Corner Longitude Point 2 (Decimal Degrees)", //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "frm_ur_dx") //Degrees
                    },
                    {
                        MetaDataUID.UID_CORNER_LATITUDE_POINT_3,
                        new MetadataDefinition(
                            "30", //tag
                            "Offset Corner Latitude Point 3", //ldsName
                            "060E2B34010101030701020103090100", //mappedUds
                            "Rc", //esd
                            "SAR Latitude 2", //esdName
                            "060E2B34010101030701020103090100", //uds
                            "Corner Latitude Point 3 (Decimal Degrees)", //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "frm_lr_dy") //Degrees
                    },
                    {
                        MetaDataUID.UID_CORNER_LONGITUDE_POINT_3,
                        new MetadataDefinition(
                            "31", //tag
                            "Offset Corner Longitude Point 3", //ldsName
                            "060E2B340101010307010201030D0100", //mappedUds
                            "Rd", //esd
                            "SAR Longitude 2", //esdName
                            "060E2B340101010307010201030D0100", //uds
                            "Corner Longitude Point 3 (Decimal Degrees)", //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "frm_lr_dx") //Degrees
                    },
                    {
                        MetaDataUID.UID_CORNER_LATITUDE_POINT_4,
                        new MetadataDefinition(
                            "32", //tag
                            "Offset Corner Latitude Point 4", //ldsName
                            "060E2B340101010307010201030A0100", //mappedUds
                            "Re", //esd
                            "SAR Latitude 3", //esdName
                            "060E2B340101010307010201030A0100", //uds
                            "Corner Latitude Point 4 (Decimal Degrees)", //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "frm_ll_dy") //Degrees
                    },
                    {
                        MetaDataUID.UID_CORNER_LONGITUDE_POINT_4,
                        new MetadataDefinition(
                            "33", //tag
                            "Offset Corner Longitude Point 4", //ldsName
                            "060E2B340101010307010201030E0100", //mappedUds
                            "Rf", //esd
                            "SAR Longitude 3", //esdName
                            "060E2B340101010307010201030E0100", //uds
                            "Corner Longitude Point 4 (Decimal Degrees)", //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "frm_ll_dx") //Degrees
                    },
                    {
                        MetaDataUID.UID_ICING_DETECTED,
                        new MetadataDefinition(
                            "34", //tag
                            "Icing Detected", //ldsName
                            "060E2B34010101010E0101010C000000", //mappedUds
                            "Id", //esd
                            "Icing Detected", //esdName
                            null, //uds
                            null, //udsName
                            "Icing Code", //units
                            "uint8",
                            typeof (int),
                            "met_icing") //Enumeration
                    },
                    {
                        MetaDataUID.UID_WIND_DIRECTION,
                        new MetadataDefinition(
                            "35", //tag
                            "Wind Direction", //ldsName
                            "060E2B34010101010E0101010D000000", //mappedUds
                            "Wd", //esd
                            "Wind Direction", //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "uint16",
                            typeof (double),
                            "wind_dir") //Degrees
                    },
                    {
                        MetaDataUID.UID_WIND_SPEED,
                        new MetadataDefinition(
                            "36", //tag
                            "Wind Speed", //ldsName
                            "060E2B34010101010E0101010E000000", //mappedUds
                            "Ws", //esd
                            "Wind Speed", //esdName
                            null, //uds
                            null, //udsName
                            "Meters/Second", //units
                            "uint8",
                            typeof (double),
                            "wind_spd") //Meters/Second
                    },
                    {
                        MetaDataUID.UID_STATIC_PRESSURE,
                        new MetadataDefinition(
                            "37", //tag
                            "Static Pressure", //ldsName
                            "060E2B34010101010E0101010F000000", //mappedUds
                            "Ps", //esd
                            "Static Pressure", //esdName
                            null, //uds
                            null, //udsName
                            "Millibar", //units
                            "uint16",
                            typeof (double),
                            "met_pressure") //Millibar
                    },
                    {
                        MetaDataUID.UID_DENSITY_ALTITUDE,
                        new MetadataDefinition(
                            "38", //tag
                            "Density Altitude", //ldsName
                            "060E2B34010101010E01010110000000", //mappedUds
                            "Da", //esd
                            "Density Altitude", //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "met_altitude") //Meters
                    },
                    {
                        MetaDataUID.UID_OUTSIDE_AIR_TEMPERATURE,
                        new MetadataDefinition(
                            "39", //tag
                            "Outside Air Temperature", //ldsName
                            "060E2B34010101010E01010111000000", //mappedUds
                            "At", //esd
                            "Air Temperature", //esdName
                            null, //uds
                            null, //udsName
                            "Celcius", //units
                            "int8",
                            typeof (double),
                            "met_temp") //Celcius
                    },
                    {
                        MetaDataUID.UID_TARGET_LOCATION_LATITUDE,
                        new MetadataDefinition(
                            "40", //tag
                            "Target Location Latitude", //ldsName
                            "060E2B34010101010E01010302000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "int32",
                            typeof (double),
                            "tgt_y") //Degrees
                    },
                    {
                        MetaDataUID.UID_TARGET_LOCATION_LONGITUDE,
                        new MetadataDefinition(
                            "41", //tag
                            "Target Location Longitude", //ldsName
                            "060E2B34010101010E01010303000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "int32",
                            typeof (double),
                            "tgt_x") //Degrees
                    },
                    {
                        MetaDataUID.UID_TARGET_LOCATION_ELEVATION,
                        new MetadataDefinition(
                            "42", //tag
                            "Target Location Elevation", //ldsName
                            "060E2B34010101010E01010304000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "tgt_z") //Meters
                    },
                    {
                        MetaDataUID.UID_TARGET_TRACK_GATE_WIDTH,
                        new MetadataDefinition(
                            "43", //tag
                            "Target Track Gate Width", //ldsName
                            "060E2B34010101010E01010305000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Pixels", //units
                            "uint8",
                            typeof (double),
                            "tgt_width") //Pixels
                    },
                    {
                        MetaDataUID.UID_TARGET_TRACK_GATE_HEIGHT,
                        new MetadataDefinition(
                            "44", //tag
                            "Target Track Gate Height", //ldsName
                            "060E2B34010101010E01010306000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Pixels", //units
                            "uint8",
                            typeof (double),
                            "tgt_height") //Pixels
                    },
                    {
                        MetaDataUID.UID_TARGET_ERROR_ESTIMATE_CE90,
                        new MetadataDefinition(
                            "45", //tag
                            "Target Error Estimate - CE90", //ldsName
                            "060E2B34010101010E01010307000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "tgt_err_x") //Meters
                    },
                    {
                        MetaDataUID.UID_TARGET_ERROR_ESTIMATE_LE90,
                        new MetadataDefinition(
                            "46", //tag
                            "Target Error Estimate - LE90", //ldsName
                            "060E2B34010101010E01010308000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "tgt_err_y") //Meters
                    },
                    {
                        MetaDataUID.UID_GENERIC_FLAG_DATA_01,
                        new MetadataDefinition(
                            "47", //tag
                            "Generic Flag Data", //ldsName
                            "01060E2B34010101010E01010301000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "None", //units
                            "uint8",
                            typeof (int),
                            "meta_flags") //Enumeration
                    },
                    {
                        MetaDataUID.UID_DIFFERENTIAL_PRESSURE,
                        new MetadataDefinition(
                            "49", //tag
                            "Differential Pressure", //ldsName
                            "060E2B34010101010E01010101000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Millibar", //units
                            "uint16",
                            typeof (double),
                            "met_dif_pres") //Millibar
                    },
                    {
                        MetaDataUID.UID_PLATFORM_ANGLE_OF_ATTACK,
                        new MetadataDefinition(
                            "50", //tag
                            "Platform Angle of Attack", //ldsName
                            "060E2B34010101010E01010102000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "plt_attack") //Degrees
                    },
                    {
                        MetaDataUID.UID_PLATFORM_VERTICAL_SPEED,
                        new MetadataDefinition(
                            "51", //tag
                            "Platform Vertical Speed", //ldsName
                            "060E2B34010101010E01010103000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters/Second", //units
                            "int16",
                            typeof (double),
                            "plt_dz") //Meters/Second
                    },
                    {
                        MetaDataUID.UID_PLATFORM_SIDESLIP_ANGLE,
                        new MetadataDefinition(
                            "52", //tag
                            "Platform Sideslip Angle", //ldsName
                            "060E2B34010101010E01010104000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "int16",
                            typeof (double),
                            "plt_slide") //Degrees
                    },
                    {
                        MetaDataUID.UID_AIRFIELD_BAROMETRIC_PRESSURE,
                        new MetadataDefinition(
                            "53", //tag
                            "Airfield Barometric Pressure", //ldsName
                            "060E2B34010101010E01010202000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Millibar", //units
                            "uint16",
                            typeof (double),
                            "af_pressure") //Millibar
                    },
                    {
                        MetaDataUID.UID_AIRFIELD_ELEVATION,
                        new MetadataDefinition(
                            "54", //tag
                            "Airfield Elevation", //ldsName
                            "060E2B34010101010E01010203000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "af_z") //Meters
                    },
                    {
                        MetaDataUID.UID_RELATIVE_HUMIDITY,
                        new MetadataDefinition(
                            "55", //tag
                            "Relative Humidity", //ldsName
                            "060E2B34010101010E01010109000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Percent", //units
                            "uint8",
                            typeof (double),
                            "met_humidify") //Percent
                    },
                    {
                        MetaDataUID.UID_PLATFORM_GROUND_SPEED,
                        new MetadataDefinition(
                            "56", //tag
                            "Platform Ground Speed", //ldsName
                            "060E2B34010101010E01010105000000", //mappedUds
                            "Gv", //esd
                            "Platform Ground Speed", //esdName
                            null, //uds
                            null, //udsName
                            "Meters/Second", //units
                            "uint8",
                            typeof (double),
                            "plt_gspeed") //Meters/Second
                    },
                    {
                        MetaDataUID.UID_GROUND_RANGE,
                        new MetadataDefinition(
                            "57", //tag
                            "Ground Range", //ldsName
                            "060E2B34010101010E01010106000000", //mappedUds
                            "Gr", //esd
                            "Ground Range", //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint32",
                            typeof (double),
                            "ground_range") //Meters
                    },
                    {
                        MetaDataUID.UID_PLATFORM_FUEL_REMAINING,
                        new MetadataDefinition(
                            "58", //tag
                            "Platform Fuel Remaining", //ldsName
                            "060E2B34010101010E01010107000000", //mappedUds
                            "Fr", //esd
                            "Platform Fuel Remaining", //esdName
                            null, //uds
                            null, //udsName
                            "Kilogram", //units
                            "uint16",
                            typeof (double),
                            "plt_fuel") //Kilogram
                    },
                    {
                        MetaDataUID.UID_PLATFORM_CALL_SIGN,
                        new MetadataDefinition(
                            "59", //tag
                            "Platform Call Sign", //ldsName
                            "060E2B34010101010E01040101000000", //mappedUds
                            "Cs", //esd
                            "Platform Call Sign", //esdName
                            null, //uds
                            null, //udsName
                            "String", //units
                            "ISO 646",
                            typeof (string),
                            "plt_callsign") //String
                    },
                    {
                        MetaDataUID.UID_WEAPON_LOAD,
                        new MetadataDefinition(
                            "60", //tag
                            "Weapon Load", //ldsName
                            "060E2B34010101010E01010112000000", //mappedUds
                            "Wl", //esd
                            "Weapon Load", //esdName
                            null, //uds
                            null, //udsName
                            "uint16", //units
                            "nibble",
                            typeof (int),
                            "weap_load") //Enumeration
                    },
                    {
                        MetaDataUID.UID_WEAPON_FIRED,
                        new MetadataDefinition(
                            "61", //tag
                            "Weapon Fired", //ldsName
                            "060E2B34010101010E01010113000000", //mappedUds
                            "Wf", //esd
                            "Weapon Fired", //esdName
                            null, //uds
                            null, //udsName
                            "uint8", //units
                            "nibble",
                            typeof (int),
                            "weap_fire") //Enumeration
                    },
                    {
                        MetaDataUID.UID_LASER_PRF_CODE,
                        new MetadataDefinition(
                            "62", //tag
                            "Laser PRF Code", //ldsName
                            "060E2B34010101010E01020201000000", //mappedUds
                            "Lc", //esd
                            "Laser PRF Code", //esdName
                            null, //uds
                            null, //udsName
                            "None", //units
                            "uint16",
                            typeof (int),
                            "weap_prf") //Enumeration
                    },
                    {
                        MetaDataUID.UID_SENSOR_FIELD_OF_VIEW_NAME,
                        new MetadataDefinition(
                            "63", //tag
                            "Sensor Field of View Name", //ldsName
                            "060E2B34010101010E01020202000000", //mappedUds
                            "Vn", //esd
                            "Sensor Field of View Name", //esdName
                            null, //uds
                            null, //udsName
                            "List", //units
                            "uint8",
                            typeof (string),
                            "fov_name") //Enumeration
                    },
                    {
                        MetaDataUID.UID_PLATFORM_MAGNETIC_HEADING,
                        new MetadataDefinition(
                            "64", //tag
                            "Platform Magnetic Heading", //ldsName
                            "060E2B34010101010E01010108000000", //mappedUds
                            "Mh", //esd
                            "Platform Magnetic Heading", //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "uint16",
                            typeof (double),
                            "plt_head_m") //Degrees
                    },

                    {
                        MetaDataUID.UID_UASLDS_VERSION_NUMBER,
                        new MetadataDefinition(
                            "65", //tag
                            "UAS LDS Version Number", //ldsName
                            "060E2B34010101010E01020303000000", //mappedUds
                            "Iv", //esd
                            "ESD ICD Version", //esdName
                            null, //uds
                            null, //udsName
                            "Number", //units
                            "uint8",
                            typeof (int),
                            "uas_version") //String
                    },

                    {
                        MetaDataUID.UID_TARGET_LOCATION_COVARIANCE_MATRIX,
                        new MetadataDefinition(
                            "66", //tag
                            "Target Location Covariance Matrix", //ldsName
                            "060E2B34020501010E01030314000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "TBD", //units
                            "TBD",
                            typeof (byte[]),
                            "tgt_lcm") //byte[]
                    },
                    {
                        MetaDataUID.UID_ALT_PLATFORM_LATITUDE,
                        new MetadataDefinition(
                            "67", //tag
                            "Alternate Platform Latitude", //ldsName
                            "060E2B34010101010E01010114000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "int32",
                            typeof (double),
                            "plt2_y") //Degrees
                    },
                    {
                        MetaDataUID.UID_ALT_PLATFORM_LONGITUDE,
                        new MetadataDefinition(
                            "68", //tag
                            "Alternate Platform Longitude", //ldsName
                            "060E2B34010101010E01010115000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "int32",
                            typeof (double),
                            "plt2_x") //Degrees
                    },
                    {
                        MetaDataUID.UID_ALT_PLATFORM_ALTITUDE,
                        new MetadataDefinition(
                            "69", //tag
                            "Alternate Platform Altitude", //ldsName
                            "060E2B34010101010E01010116000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "plt2_z") //Meters
                    },
                    {
                        MetaDataUID.UID_ALT_PLATFORM_NAME,
                        new MetadataDefinition(
                            "70", //tag
                            "Alternate Platform Name", //ldsName
                            "060E2B34010101010E01010117000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "String", //units
                            "ISO 646",
                            typeof (string),
                            "plt2_name") //String
                    },
                    {
                        MetaDataUID.UID_ALT_PLATFORM_HEADING,
                        new MetadataDefinition(
                            "71", //tag
                            "Alternate Platform Heading", //ldsName
                            "060E2B34010101010E01010118000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Degrees", //units
                            "uint16",
                            typeof (double),
                            "plt2_heading") //Degrees
                    },
                    {
                        MetaDataUID.UID_EVENT_START_TIME_UTC,
                        new MetadataDefinition(
                            "72", //tag
                            "Event Start Time - UTC", //ldsName
                            "060E2B34010101010702010207010000", //mappedUds
                            null,
                            "Mission Start Time, Date, and Date of Collection", //esdName
                            "060E2B34010101010702010207010000", //uds
                            "Event Start Date Time - UTC", //udsName
                            "Microseconds", //units
                            "uint64",
                            typeof (DateTime),
                            "m_end_date") //String
                    },

                    {
                        MetaDataUID.UID_SENSOR_ELLIPSOID_HEIGHT,
                        new MetadataDefinition(
                            "75", //tag
                            "Sensor Ellipsoid Height", //ldsName
                            "060E2B34010101010E01020182470000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "sen_ze") //Meters
                    },
                    {
                        MetaDataUID.UID_ALTERNATE_PLATFORM_ELLIPSOID_HEIGHT,
                        new MetadataDefinition(
                            "76", //tag
                            "Alternate Platform Ellipsoid Height", //ldsName
                            "060E2B34010101010E01020182480000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "plt2_ze") //Meters
                    },
                    {
                        MetaDataUID.UID_OPERATIONAL_MODE,
                        new MetadataDefinition(
                            "77", //tag
                            "Operational Mode", //ldsName
                            "060E2B34010101010E01010321000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "None", //units
                            "uint8",
                            typeof (int),
                            "op_mode") //None
                    },
                    {
                        MetaDataUID.UID_FRAME_CENTER_HEIGHT_ABOVE_ELLIPSOID,
                        new MetadataDefinition(
                            "78", //tag
                            "Frame Center Height Above Ellipsoid", //ldsName
                            "060E2B34010101010E01020348000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters", //units
                            "uint16",
                            typeof (double),
                            "frm_ze") //Meters
                    },
                    {
                        MetaDataUID.UID_SENSOR_NORTH_VELOCITY,
                        new MetadataDefinition(
                            "79", //tag
                            "Sensor North Velocity", //ldsName
                            "060E2B34010101010E0102027E000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters/Sec", //units
                            "int16",
                            typeof (double),
                            "sen_dy") //Meters/Sec
                    },
                    {
                        MetaDataUID.UID_SENSOR_EAST_VELOCITY,
                        new MetadataDefinition(
                            "80", //tag
                            "Sensor East Velocity", //ldsName
                            "060E2B34010101010E0102027F000000", //mappedUds
                            null, //esd
                            null, //esdName
                            null, //uds
                            null, //udsName
                            "Meters/Sec", //units
                            "int16",
                            typeof (double),
                            "sen_dx") //Meters/Sec
                    },

                    // PRECISION TIME STAMP (PTS) ELEMENTS
                    {
                        MetaDataUID.UID_SECURITY_CLASSIFICATION,
                        new MetadataDefinition(
                            "1", //tag
                            "Security Classification", //ldsName
                            null, //mappedUds
                            "Cl", //esd
                            "Security Classification", //esdName
                            "060E2B34010101030208020100000000", //uds
                            "Security Classification", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_clas") //None
                    },
                    {
                        MetaDataUID.UID_CLASSIFYING_COUNTRY_AND_RELEASING_INSTRUCTIONS_COUNTRY_CODING_METHOD,
                        new MetadataDefinition(
                            "2", //tag
                            "Classifying Country and Releasing Instructions Country Coding Method", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030701200102070000", //uds
                            "Classifying Country and Releasing Instructions Country Coding Method", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_method") //None
                    },
                    {
                        MetaDataUID.UID_CLASSIFYING_COUNTRY,
                        new MetadataDefinition(
                            "3", //tag
                            "Classifying Country", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030701200102080000", //uds
                            "Classifying Country", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_country") //None
                    },
                    {
                        MetaDataUID.UID_SECURITY_SCISHI_INFORMATION,
                        new MetadataDefinition(
                            "4", //tag
                            "Security-SCI/SHI Information", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101010E01020302000000", //uds
                            "Security-SCI/SHI Information", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_info") //None
                    },
                    {
                        MetaDataUID.UID_CAVEATS,
                        new MetadataDefinition(
                            "5", //tag
                            "Caveats", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030208020200000000", //uds
                            "Caveats", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_caveats") //None
                    },
                    {
                        MetaDataUID.UID_RELEASING_INSTRUCTIONS,
                        new MetadataDefinition(
                            "6", //tag
                            "Releasing Instructions", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030701200102090000", //uds
                            "Releasing Instructions", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_rel") //None
                    },
                    {
                        MetaDataUID.UID_CLASSIFIED_BY,
                        new MetadataDefinition(
                            "7", //tag
                            "Classified By", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030208020300000000", //uds
                            "Classified By", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_auth") //None
                    },
                    {
                        MetaDataUID.UID_DERIVED_FROM,
                        new MetadataDefinition(
                            "8", //tag
                            "Derived From", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030208020600000000", //uds
                            "Derived From", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_derived") //None
                    },
                    {
                        MetaDataUID.UID_CLASSIFICATION_REASON,
                        new MetadataDefinition(
                            "9", //tag
                            "Classification Reason", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030208020400000000", //uds
                            "Classification Reason", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_reason") //None
                    },
                    {
                        MetaDataUID.UID_DECLASSIFICATION_DATE,
                        new MetadataDefinition(
                            "10", //tag
                            "Declassification Date", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030208020500000000", //uds
                            "Declassification Date", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_declass_date") //None
                    },
                    {
                        MetaDataUID.UID_CLASSIFICATION_AND_MARKING_SYSTEM,
                        new MetadataDefinition(
                            "11", //tag
                            "Classification and Marking System", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030208020800000000", //uds
                            "Classification and Marking System", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_sys") //None
                    },
                    {
                        MetaDataUID.UID_OBJECT_COUNTRY_CODING_METHOD,
                        new MetadataDefinition(
                            "12", //tag
                            "Object Country Coding Method", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030701200102060000", //uds
                            "Object Country Coding Method", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_obj_method") //None
                    },
                    {
                        MetaDataUID.UID_OBJECT_COUNTRY_CODES,
                        new MetadataDefinition(
                            "13", //tag
                            "Object Country Codes", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030701200102010100", //uds
                            "Object Country Codes", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_obj_codes") //None
                    },
                    {
                        MetaDataUID.UID_CLASSIFICATION_COMMENTS,
                        new MetadataDefinition(
                            "14", //tag
                            "Classification Comments", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030208020700000000", //uds
                            "Classification Comments", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (string),
                            "sec_comments") //None
                    },
                    {
                        MetaDataUID.UID_UMID_VIDEO,
                        new MetadataDefinition(
                            "15", //tag
                            "UMID Video", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060A2B34010101010101011000000000", //uds
                            "UMID Video", //udsName
                            "None", //units
                            "uint32",
                            typeof (long),
                            "umid_v") //None
                    },
                    {
                        MetaDataUID.UID_UMID_AUDIO,
                        new MetadataDefinition(
                            "16", //tag
                            "UMID Audio", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060A2B34010101010101021000000000", //uds
                            "UMID Audio", //udsName
                            "None", //units
                            "uint32",
                            typeof (long),
                            "umid_a") //None
                    },
                    {
                        MetaDataUID.UID_UMID_DATA,
                        new MetadataDefinition(
                            "17", //tag
                            "UMID Data", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060A2B34010101010101031000000000", //uds
                            "UMID Data", //udsName
                            "None", //units
                            "uint32",
                            typeof (long),
                            "umid_d") //None
                    },
                    {
                        MetaDataUID.UID_UMID_SYSTEM,
                        new MetadataDefinition(
                            "18", //tag
                            "UMID System", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060A2B34010101010101041000000000", //uds
                            "UMID System", //udsName
                            "None", //units
                            "uint32",
                            typeof (long),
                            "umid_s") //None
                    },
                    {
                        MetaDataUID.UID_STREAM_ID,
                        new MetadataDefinition(
                            "19", //tag
                            "Stream ID", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030103040200000000", //uds
                            "Stream ID", //udsName
                            "None", //units
                            "uint8",
                            typeof (int),
                            "stream_id") //None
                    },
                    {
                        MetaDataUID.UID_TRANSPORT_STREAM_ID,
                        new MetadataDefinition(
                            "20", //tag
                            "Transport Stream ID", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030103040300000000", //uds
                            "Transport Stream ID", //udsName
                            "None", //units
                            "uint16",
                            typeof (int),
                            "ts_id") //None
                    },
                    {
                        MetaDataUID.UID_ITEM_DESIGNATOR_ID,
                        new MetadataDefinition(
                            "21", //tag
                            "Item Designator ID", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101030103060100000000", //uds
                            "Item Designator ID", //udsName
                            "None", //units
                            "raw",
                            typeof (byte[]),
                            "item_id") //byte[]
                    },
                    {
                        MetaDataUID.UID_MISB0102VERSION,
                        new MetadataDefinition(
                            "22", //tag
                            "Version", //ldsName
                            null, //mappedUds
                            null, //esd
                            null, //esdName
                            "060E2B34010101010E01020504000000", //uds
                            "Version", //udsName
                            "None", //units
                            "ISO 646",
                            typeof (int),
                            "sec_version") //None
                    },

                    //UDS MAPPING OPERATORS
                    {
                        MetaDataUID.UID_START_DATE_TIME_UTC,
                        new MetadataDefinition(
                            null,
                            null,
                            null,
                            null,
                            "Date of Collection, Time of Collection", //esdName
                            "060E2B34010101010702010201010000", //uds
                            "Start Date Time - UTC", //udsName
                            "Microseconds", //units
                            "ISO 646",
                            typeof (DateTime),
                            "m_start_date") //String
                    },
                    {
                        MetaDataUID.UID_SENSOR_ROLL_ANGLE,
                        new MetadataDefinition(
                            null,
                            null,
                            null,
                            null,
                            null,
                            "060E2B34010101010701100101000000", //uds
                            "Sensor Roll Angle", //udsName
                            "Degrees", //units
                            "float32",
                            typeof (double),
                            "sen_roll") //Degrees
                    },
                    {
                        MetaDataUID.UID_ANGLE_TO_NORTH,
                        new MetadataDefinition(
                            null,
                            null,
                            null,
                            "Sp", //esd
                            "Sensor Pointing Azimuth", //esdName
                            "060E2B34010101010701100102000000", //uds
                            "Angle to North", //udsName
                            "Degrees", //units
                            "float32",
                            typeof (double),
                            "sen_heading") //Degrees
                    },
                    {
                        MetaDataUID.UID_OBLIQUITY_ANGLE,
                        new MetadataDefinition(
                            null,
                            null,
                            null,
                            "Se", //esd
                            "Sensor Elevation Angle", //esdName
                            "060E2B34010101010701100103000000", //uds
                            "Sensor Elevation Angle", //udsName
                            "Degrees", //units
                            "float32",
                            typeof (double),
                            "obliquity") //Degrees
                    }
                };
            }
        }
    }
}
