using System;
using System.Collections.Generic;

namespace AvDLL
{
    /// <summary>
    /// What each metadata identifier means: its local-set tag, keys and names, units, wire format
    /// and the .NET type its decoded value is held as. Identifiers with no entry here are not known
    /// to the decoder.
    /// </summary>
    internal class MetaDataDefinition
    {
        public string tag;
        public string mappedUds;
        public string esd;
        public string esdName;
        public string uds;
        public string udsName;
        public string units;
        public string format;
        public Type systemType;
        public string shortName;

        public MetaDataDefinition(string tag, string mappedUds, string esd, string esdName, string uds,
            string udsName, string units, string format, Type systemType, string shortName)
        {
            this.tag = tag;
            this.mappedUds = mappedUds;
            this.esd = esd;
            this.esdName = esdName;
            this.uds = uds;
            this.udsName = udsName;
            this.units = units;
            this.format = format;
            this.systemType = systemType;
            this.shortName = shortName;
        }

        public static readonly Dictionary<MetaDataUID, MetaDataDefinition> DEFINITIONS = new Dictionary<MetaDataUID, MetaDataDefinition>
        {
            { MetaDataUID.UID_MISB0601CHECKSUM, new MetaDataDefinition("1", "060E2B34010101010E01020301000000", null, null, null, null, "None", "uint16", typeof(int), "checksum") },
            { MetaDataUID.UID_UNIX_TIME_STAMP, new MetaDataDefinition("2", "060E2B34010101030702010101050000", null, null, "060E2B34010101030702010101050000", "User Defined Time Stamp - microseconds since 1970", "Microseconds", "uint64", typeof(DateTime), "timestamp") },
            { MetaDataUID.UID_MISSION_ID, new MetaDataDefinition("3", "060E2B34010101010E01040103000000", "Mn", "Mission Number", "060E2B34010101010105050000000000", "Episode Number", "String", "ISO 646", typeof(string), "m_number") },
            { MetaDataUID.UID_PLATFORM_TAIL_NUMBER, new MetaDataDefinition("4", "060E2B34010101010E01040102000000", "Pt", "Platform Tail Number", null, null, "String", "ISO 646", typeof(string), "plt_tail") },
            { MetaDataUID.UID_PLATFORM_HEADING_ANGLE, new MetaDataDefinition("5", "060E2B34010101070701100106000000", "Ih", "UAV Heading (INS)", "060E2B34010101070701100106000000", "Platform Heading Angle", "Degrees", "uint16", typeof(double), "plt_heading") },
            { MetaDataUID.UID_PLATFORM_PITCH_ANGLE, new MetaDataDefinition("6", "060E2B34010101070701100105000000", "Ip", "UAV Pitch (INS)", "060E2B34010101070701100105000000", "Platform Pitch Angle", "Degrees", "int16", typeof(double), "plt_pitch") },
            { MetaDataUID.UID_PLATFORM_ROLL_ANGLE, new MetaDataDefinition("7", "060E2B34010101070701100104000000", "Ir", "UAV Roll (INS)", "060E2B34010101070701100104000000", "Platform Roll Angle", "Degrees", "int16", typeof(double), "plt_roll") },
            { MetaDataUID.UID_PLATFORM_TRUE_AIR_SPEED, new MetaDataDefinition("8", "060E2B34010101010E0101010A000000", "As", "True Airspeed", null, null, "Meters/Second", "uint8", typeof(double), "plt_spd_t") },
            { MetaDataUID.UID_PLATFORM_INDICATED_AIR_SPEED, new MetaDataDefinition("9", "060E2B34010101010E0101010B000000", "Ai", "Indicated Airspeed", null, null, "Meters/Second", "uint8", typeof(double), "plt_spd_i") },
            { MetaDataUID.UID_PLATFORM_DESIGNATION, new MetaDataDefinition("10", "060E2B34010101010101200100000000", "Pc", "Project ID Code", "060E2B34010101010101200100000000", "Device Designation", "String", "ISO 646", typeof(string), "m_platform") },
            { MetaDataUID.UID_IMAGE_SOURCE_SENSOR, new MetaDataDefinition("11", "060E2B34010101010420010201010000", "Sn", "Sensor Name", "060E2B34010101010420010201010000", "Image Source Device", "String", "ISO 646", typeof(string), "img_src_dev") },
            { MetaDataUID.UID_IMAGE_COORDINATE_SYSTEM, new MetaDataDefinition("12", "060E2B34010101010701010100000000", "Ic", "Image Coordinate System", "060E2B34010101010701010100000000", "Image Coordinate System", "String", "ISO 646", typeof(string), "coord_sys") },
            { MetaDataUID.UID_SENSOR_LATITUDE, new MetaDataDefinition("13", "060E2B34010101030701020102040200", "Sa", "Sensor Latitude", "060E2B34010101030701020102040200", "Device Latitude", "Degrees", "int32", typeof(double), "sen_y") },
            { MetaDataUID.UID_SENSOR_LONGITUDE, new MetaDataDefinition("14", "060E2B34010101030701020102060200", "So", "Sensor Longitude", "060E2B34010101030701020102060200", "Device Longitude", "Degrees", "int32", typeof(double), "sen_x") },
            { MetaDataUID.UID_SENSOR_TRUE_ALTITUDE, new MetaDataDefinition("15", "060E2B34010101010701020102020000", "Sl", "Sensor Altitude", "060E2B34010101010701020102020000", "Device Altitude", "Meters", "uint16", typeof(double), "sen_z") },
            { MetaDataUID.UID_SENSOR_HORIZONTAL_FIELD_OF_VIEW, new MetaDataDefinition("16", "060E2B34010101020420020101080000", "Fv", "Field of View", "060E2B34010101020420020101080000", "Field of View (FOVHorizontal)", "Degrees", "uint16", typeof(double), "fov_horizontal") },
            { MetaDataUID.UID_SENSOR_VERTICAL_FIELD_OF_VIEW, new MetaDataDefinition("17", "060E2B340101010704200201010A0100", "Vv", "Vertical Field of View", null, null, "Degrees", "uint16", typeof(double), "fov_vertical") },
            { MetaDataUID.UID_SENSOR_RELATIVE_AZIMUTH_ANGLE, new MetaDataDefinition("18", "060E2B34010101010E01010204000000", "Az", "Sensor Relative Azimuth Angle", null, null, "Degrees", "uint32", typeof(double), "sen_azm_ang") },
            { MetaDataUID.UID_SENSOR_RELATIVE_ELEVATION_ANGLE, new MetaDataDefinition("19", "060E2B34010101010E01010205000000", "De", "Sensor Relative Elevation Angle", null, null, "Degrees", "int32", typeof(double), "sen_ele_ang") },
            { MetaDataUID.UID_SENSOR_RELATIVE_ROLL_ANGLE, new MetaDataDefinition("20", "060E2B34010101010E01010206000000", "Ro", "Sensor Relative Roll Angle", null, null, "Degrees", "uint32", typeof(double), "sen_roll_ang") },
            { MetaDataUID.UID_SLANT_RANGE, new MetaDataDefinition("21", "UseEG0104UDSKey", "Sr", "Slant Range", "060E2B34010101010701080101000000", "Slant Range", "Meters", "uint32", typeof(double), "slant_range") },
            { MetaDataUID.UID_TARGET_WIDTH, new MetaDataDefinition("22", "UseEG0104UDSKey", "Tw", "Target Width", "060E2B34010101010701090201000000", "Target Width", "Meters", "uint16", typeof(double), "target_w") },
            { MetaDataUID.UID_FRAME_CENTER_LATITUDE, new MetaDataDefinition("23", "060E2B34010101010701020103020000", "Ta", "Target Latitude", "060E2B34010101010701020103020000", "Frame Center Latitude", "Degrees", "int32", typeof(double), "frm_y") },
            { MetaDataUID.UID_FRAME_CENTER_LONGITUDE, new MetaDataDefinition("24", "060E2B34010101010701020103040000", "To", "Target Longitude", "060E2B34010101010701020103040000", "Frame Center Longitude", "Degrees", "int32", typeof(double), "frm_x") },
            { MetaDataUID.UID_FRAME_CENTER_ELEVATION, new MetaDataDefinition("25", "060E2B340101010A0701020103160000", "Te", "Frame Center Elevation", null, null, "Meters", "uint16", typeof(double), "frm_z") },
            { MetaDataUID.UID_CORNER_LATITUDE_POINT_1, new MetaDataDefinition("26", "060E2B34010101030701020103070100", "Rg", "SAR Latitude 4", "060E2B34010101030701020103070100", "Corner Latitude Point 1 (Decimal Degrees)", "Degrees", "int16", typeof(double), "frm_ul_dy") },
            { MetaDataUID.UID_CORNER_LONGITUDE_POINT_1, new MetaDataDefinition("27", "060E2B340101010307010201030B0100", "Rh", "SAR Longitude 4", "060E2B340101010307010201030B0100", "Corner Longitude Point 1 (Decimal Degrees)", "Degrees", "int16", typeof(double), "frm_ul_dx") },
            { MetaDataUID.UID_CORNER_LATITUDE_POINT_2, new MetaDataDefinition("28", "060E2B34010101030701020103080100", "Ra", "SAR Latitude 1", "060E2B34010101030701020103080100", "Corner Latitude Point 2 (Decimal Degrees)", "Degrees", "int16", typeof(double), "frm_ur_dy") },
            { MetaDataUID.UID_CORNER_LONGITUDE_POINT_2, new MetaDataDefinition("29", "060E2B340101010307010201030C0100", "Rb", "SAR Longitude 1", "060E2B340101010307010201030C0100", "Corner Longitude Point 2 (Decimal Degrees)", "Degrees", "int16", typeof(double), "frm_ur_dx") },
            { MetaDataUID.UID_CORNER_LATITUDE_POINT_3, new MetaDataDefinition("30", "060E2B34010101030701020103090100", "Rc", "SAR Latitude 2", "060E2B34010101030701020103090100", "Corner Latitude Point 3 (Decimal Degrees)", "Degrees", "int16", typeof(double), "frm_lr_dy") },
            { MetaDataUID.UID_CORNER_LONGITUDE_POINT_3, new MetaDataDefinition("31", "060E2B340101010307010201030D0100", "Rd", "SAR Longitude 2", "060E2B340101010307010201030D0100", "Corner Longitude Point 3 (Decimal Degrees)", "Degrees", "int16", typeof(double), "frm_lr_dx") },
            { MetaDataUID.UID_CORNER_LATITUDE_POINT_4, new MetaDataDefinition("32", "060E2B340101010307010201030A0100", "Re", "SAR Latitude 3", "060E2B340101010307010201030A0100", "Corner Latitude Point 4 (Decimal Degrees)", "Degrees", "int16", typeof(double), "frm_ll_dy") },
            { MetaDataUID.UID_CORNER_LONGITUDE_POINT_4, new MetaDataDefinition("33", "060E2B340101010307010201030E0100", "Rf", "SAR Longitude 3", "060E2B340101010307010201030E0100", "Corner Longitude Point 4 (Decimal Degrees)", "Degrees", "int16", typeof(double), "frm_ll_dx") },
            { MetaDataUID.UID_ICING_DETECTED, new MetaDataDefinition("34", "060E2B34010101010E0101010C000000", "Id", "Icing Detected", null, null, "Icing Code", "uint8", typeof(int), "met_icing") },
            { MetaDataUID.UID_WIND_DIRECTION, new MetaDataDefinition("35", "060E2B34010101010E0101010D000000", "Wd", "Wind Direction", null, null, "Degrees", "uint16", typeof(double), "wind_dir") },
            { MetaDataUID.UID_WIND_SPEED, new MetaDataDefinition("36", "060E2B34010101010E0101010E000000", "Ws", "Wind Speed", null, null, "Meters/Second", "uint8", typeof(double), "wind_spd") },
            { MetaDataUID.UID_STATIC_PRESSURE, new MetaDataDefinition("37", "060E2B34010101010E0101010F000000", "Ps", "Static Pressure", null, null, "Millibar", "uint16", typeof(double), "met_pressure") },
            { MetaDataUID.UID_DENSITY_ALTITUDE, new MetaDataDefinition("38", "060E2B34010101010E01010110000000", "Da", "Density Altitude", null, null, "Meters", "uint16", typeof(double), "met_altitude") },
            { MetaDataUID.UID_OUTSIDE_AIR_TEMPERATURE, new MetaDataDefinition("39", "060E2B34010101010E01010111000000", "At", "Air Temperature", null, null, "Celcius", "int8", typeof(double), "met_temp") },
            { MetaDataUID.UID_TARGET_LOCATION_LATITUDE, new MetaDataDefinition("40", "060E2B34010101010E01010302000000", null, null, null, null, "Degrees", "int32", typeof(double), "tgt_y") },
            { MetaDataUID.UID_TARGET_LOCATION_LONGITUDE, new MetaDataDefinition("41", "060E2B34010101010E01010303000000", null, null, null, null, "Degrees", "int32", typeof(double), "tgt_x") },
            { MetaDataUID.UID_TARGET_LOCATION_ELEVATION, new MetaDataDefinition("42", "060E2B34010101010E01010304000000", null, null, null, null, "Meters", "uint16", typeof(double), "tgt_z") },
            { MetaDataUID.UID_TARGET_TRACK_GATE_WIDTH, new MetaDataDefinition("43", "060E2B34010101010E01010305000000", null, null, null, null, "Pixels", "uint8", typeof(double), "tgt_width") },
            { MetaDataUID.UID_TARGET_TRACK_GATE_HEIGHT, new MetaDataDefinition("44", "060E2B34010101010E01010306000000", null, null, null, null, "Pixels", "uint8", typeof(double), "tgt_height") },
            { MetaDataUID.UID_TARGET_ERROR_ESTIMATE_CE90, new MetaDataDefinition("45", "060E2B34010101010E01010307000000", null, null, null, null, "Meters", "uint16", typeof(double), "tgt_err_x") },
            { MetaDataUID.UID_TARGET_ERROR_ESTIMATE_LE90, new MetaDataDefinition("46", "060E2B34010101010E01010308000000", null, null, null, null, "Meters", "uint16", typeof(double), "tgt_err_y") },
            { MetaDataUID.UID_GENERIC_FLAG_DATA_01, new MetaDataDefinition("47", "01060E2B34010101010E01010301000000", null, null, null, null, "None", "uint8", typeof(int), "meta_flags") },
            { MetaDataUID.UID_DIFFERENTIAL_PRESSURE, new MetaDataDefinition("49", "060E2B34010101010E01010101000000", null, null, null, null, "Millibar", "uint16", typeof(double), "met_dif_pres") },
            { MetaDataUID.UID_PLATFORM_ANGLE_OF_ATTACK, new MetaDataDefinition("50", "060E2B34010101010E01010102000000", null, null, null, null, "Degrees", "int16", typeof(double), "plt_attack") },
            { MetaDataUID.UID_PLATFORM_VERTICAL_SPEED, new MetaDataDefinition("51", "060E2B34010101010E01010103000000", null, null, null, null, "Meters/Second", "int16", typeof(double), "plt_dz") },
            { MetaDataUID.UID_PLATFORM_SIDESLIP_ANGLE, new MetaDataDefinition("52", "060E2B34010101010E01010104000000", null, null, null, null, "Degrees", "int16", typeof(double), "plt_slide") },
            { MetaDataUID.UID_AIRFIELD_BAROMETRIC_PRESSURE, new MetaDataDefinition("53", "060E2B34010101010E01010202000000", null, null, null, null, "Millibar", "uint16", typeof(double), "af_pressure") },
            { MetaDataUID.UID_AIRFIELD_ELEVATION, new MetaDataDefinition("54", "060E2B34010101010E01010203000000", null, null, null, null, "Meters", "uint16", typeof(double), "af_z") },
            { MetaDataUID.UID_RELATIVE_HUMIDITY, new MetaDataDefinition("55", "060E2B34010101010E01010109000000", null, null, null, null, "Percent", "uint8", typeof(double), "met_humidify") },
            { MetaDataUID.UID_PLATFORM_GROUND_SPEED, new MetaDataDefinition("56", "060E2B34010101010E01010105000000", "Gv", "Platform Ground Speed", null, null, "Meters/Second", "uint8", typeof(double), "plt_gspeed") },
            { MetaDataUID.UID_GROUND_RANGE, new MetaDataDefinition("57", "060E2B34010101010E01010106000000", "Gr", "Ground Range", null, null, "Meters", "uint32", typeof(double), "ground_range") },
            { MetaDataUID.UID_PLATFORM_FUEL_REMAINING, new MetaDataDefinition("58", "060E2B34010101010E01010107000000", "Fr", "Platform Fuel Remaining", null, null, "Kilogram", "uint16", typeof(double), "plt_fuel") },
            { MetaDataUID.UID_PLATFORM_CALL_SIGN, new MetaDataDefinition("59", "060E2B34010101010E01040101000000", "Cs", "Platform Call Sign", null, null, "String", "ISO 646", typeof(string), "plt_callsign") },
            { MetaDataUID.UID_WEAPON_LOAD, new MetaDataDefinition("60", "060E2B34010101010E01010112000000", "Wl", "Weapon Load", null, null, "uint16", "nibble", typeof(int), "weap_load") },
            { MetaDataUID.UID_WEAPON_FIRED, new MetaDataDefinition("61", "060E2B34010101010E01010113000000", "Wf", "Weapon Fired", null, null, "uint8", "nibble", typeof(int), "weap_fire") },
            { MetaDataUID.UID_LASER_PRF_CODE, new MetaDataDefinition("62", "060E2B34010101010E01020201000000", "Lc", "Laser PRF Code", null, null, "None", "uint16", typeof(int), "weap_prf") },
            { MetaDataUID.UID_SENSOR_FIELD_OF_VIEW_NAME, new MetaDataDefinition("63", "060E2B34010101010E01020202000000", "Vn", "Sensor Field of View Name", null, null, "List", "uint8", typeof(string), "fov_name") },
            { MetaDataUID.UID_PLATFORM_MAGNETIC_HEADING, new MetaDataDefinition("64", "060E2B34010101010E01010108000000", "Mh", "Platform Magnetic Heading", null, null, "Degrees", "uint16", typeof(double), "plt_head_m") },
            { MetaDataUID.UID_UASLDS_VERSION_NUMBER, new MetaDataDefinition("65", "060E2B34010101010E01020303000000", "Iv", "ESD ICD Version", null, null, "Number", "uint8", typeof(int), "uas_version") },
            { MetaDataUID.UID_TARGET_LOCATION_COVARIANCE_MATRIX, new MetaDataDefinition("66", "060E2B34020501010E01030314000000", null, null, null, null, "TBD", "TBD", typeof(byte[]), "tgt_lcm") },
            { MetaDataUID.UID_ALT_PLATFORM_LATITUDE, new MetaDataDefinition("67", "060E2B34010101010E01010114000000", null, null, null, null, "Degrees", "int32", typeof(double), "plt2_y") },
            { MetaDataUID.UID_ALT_PLATFORM_LONGITUDE, new MetaDataDefinition("68", "060E2B34010101010E01010115000000", null, null, null, null, "Degrees", "int32", typeof(double), "plt2_x") },
            { MetaDataUID.UID_ALT_PLATFORM_ALTITUDE, new MetaDataDefinition("69", "060E2B34010101010E01010116000000", null, null, null, null, "Meters", "uint16", typeof(double), "plt2_z") },
            { MetaDataUID.UID_ALT_PLATFORM_NAME, new MetaDataDefinition("70", "060E2B34010101010E01010117000000", null, null, null, null, "String", "ISO 646", typeof(string), "plt2_name") },
            { MetaDataUID.UID_ALT_PLATFORM_HEADING, new MetaDataDefinition("71", "060E2B34010101010E01010118000000", null, null, null, null, "Degrees", "uint16", typeof(double), "plt2_heading") },
            { MetaDataUID.UID_EVENT_START_TIME_UTC, new MetaDataDefinition("72", "060E2B34010101010702010207010000", null, "Mission Start Time, Date, and Date of Collection", "060E2B34010101010702010207010000", "Event Start Date Time - UTC", "Microseconds", "uint64", typeof(DateTime), "m_end_date") },
            { MetaDataUID.UID_SENSOR_ELLIPSOID_HEIGHT, new MetaDataDefinition("75", "060E2B34010101010E01020182470000", null, null, null, null, "Meters", "uint16", typeof(double), "sen_ze") },
            { MetaDataUID.UID_ALTERNATE_PLATFORM_ELLIPSOID_HEIGHT, new MetaDataDefinition("76", "060E2B34010101010E01020182480000", null, null, null, null, "Meters", "uint16", typeof(double), "plt2_ze") },
            { MetaDataUID.UID_OPERATIONAL_MODE, new MetaDataDefinition("77", "060E2B34010101010E01010321000000", null, null, null, null, "None", "uint8", typeof(int), "op_mode") },
            { MetaDataUID.UID_FRAME_CENTER_HEIGHT_ABOVE_ELLIPSOID, new MetaDataDefinition("78", "060E2B34010101010E01020348000000", null, null, null, null, "Meters", "uint16", typeof(double), "frm_ze") },
            { MetaDataUID.UID_SENSOR_NORTH_VELOCITY, new MetaDataDefinition("79", "060E2B34010101010E0102027E000000", null, null, null, null, "Meters/Sec", "int16", typeof(double), "sen_dy") },
            { MetaDataUID.UID_SENSOR_EAST_VELOCITY, new MetaDataDefinition("80", "060E2B34010101010E0102027F000000", null, null, null, null, "Meters/Sec", "int16", typeof(double), "sen_dx") },
            { MetaDataUID.UID_SECURITY_CLASSIFICATION, new MetaDataDefinition("1", null, "Cl", "Security Classification", "060E2B34010101030208020100000000", "Security Classification", "None", "ISO 646", typeof(string), "sec_clas") },
            { MetaDataUID.UID_CLASSIFYING_COUNTRY_AND_RELEASING_INSTRUCTIONS_COUNTRY_CODING_METHOD, new MetaDataDefinition("2", null, null, null, "060E2B34010101030701200102070000", "Classifying Country and Releasing Instructions Country Coding Method", "None", "ISO 646", typeof(string), "sec_method") },
            { MetaDataUID.UID_CLASSIFYING_COUNTRY, new MetaDataDefinition("3", null, null, null, "060E2B34010101030701200102080000", "Classifying Country", "None", "ISO 646", typeof(string), "sec_country") },
            { MetaDataUID.UID_SECURITY_SCISHI_INFORMATION, new MetaDataDefinition("4", null, null, null, "060E2B34010101010E01020302000000", "Security-SCI/SHI Information", "None", "ISO 646", typeof(string), "sec_info") },
            { MetaDataUID.UID_CAVEATS, new MetaDataDefinition("5", null, null, null, "060E2B34010101030208020200000000", "Caveats", "None", "ISO 646", typeof(string), "sec_caveats") },
            { MetaDataUID.UID_RELEASING_INSTRUCTIONS, new MetaDataDefinition("6", null, null, null, "060E2B34010101030701200102090000", "Releasing Instructions", "None", "ISO 646", typeof(string), "sec_rel") },
            { MetaDataUID.UID_CLASSIFIED_BY, new MetaDataDefinition("7", null, null, null, "060E2B34010101030208020300000000", "Classified By", "None", "ISO 646", typeof(string), "sec_auth") },
            { MetaDataUID.UID_DERIVED_FROM, new MetaDataDefinition("8", null, null, null, "060E2B34010101030208020600000000", "Derived From", "None", "ISO 646", typeof(string), "sec_derived") },
            { MetaDataUID.UID_CLASSIFICATION_REASON, new MetaDataDefinition("9", null, null, null, "060E2B34010101030208020400000000", "Classification Reason", "None", "ISO 646", typeof(string), "sec_reason") },
            { MetaDataUID.UID_DECLASSIFICATION_DATE, new MetaDataDefinition("10", null, null, null, "060E2B34010101030208020500000000", "Declassification Date", "None", "ISO 646", typeof(string), "sec_declass_date") },
            { MetaDataUID.UID_CLASSIFICATION_AND_MARKING_SYSTEM, new MetaDataDefinition("11", null, null, null, "060E2B34010101030208020800000000", "Classification and Marking System", "None", "ISO 646", typeof(string), "sec_sys") },
            { MetaDataUID.UID_OBJECT_COUNTRY_CODING_METHOD, new MetaDataDefinition("12", null, null, null, "060E2B34010101030701200102060000", "Object Country Coding Method", "None", "ISO 646", typeof(string), "sec_obj_method") },
            { MetaDataUID.UID_OBJECT_COUNTRY_CODES, new MetaDataDefinition("13", null, null, null, "060E2B34010101030701200102010100", "Object Country Codes", "None", "ISO 646", typeof(string), "sec_obj_codes") },
            { MetaDataUID.UID_CLASSIFICATION_COMMENTS, new MetaDataDefinition("14", null, null, null, "060E2B34010101030208020700000000", "Classification Comments", "None", "ISO 646", typeof(string), "sec_comments") },
            { MetaDataUID.UID_UMID_VIDEO, new MetaDataDefinition("15", null, null, null, "060A2B34010101010101011000000000", "UMID Video", "None", "uint32", typeof(long), "umid_v") },
            { MetaDataUID.UID_UMID_AUDIO, new MetaDataDefinition("16", null, null, null, "060A2B34010101010101021000000000", "UMID Audio", "None", "uint32", typeof(long), "umid_a") },
            { MetaDataUID.UID_UMID_DATA, new MetaDataDefinition("17", null, null, null, "060A2B34010101010101031000000000", "UMID Data", "None", "uint32", typeof(long), "umid_d") },
            { MetaDataUID.UID_UMID_SYSTEM, new MetaDataDefinition("18", null, null, null, "060A2B34010101010101041000000000", "UMID System", "None", "uint32", typeof(long), "umid_s") },
            { MetaDataUID.UID_STREAM_ID, new MetaDataDefinition("19", null, null, null, "060E2B34010101030103040200000000", "Stream ID", "None", "uint8", typeof(int), "stream_id") },
            { MetaDataUID.UID_TRANSPORT_STREAM_ID, new MetaDataDefinition("20", null, null, null, "060E2B34010101030103040300000000", "Transport Stream ID", "None", "uint16", typeof(int), "ts_id") },
            { MetaDataUID.UID_ITEM_DESIGNATOR_ID, new MetaDataDefinition("21", null, null, null, "060E2B34010101030103060100000000", "Item Designator ID", "None", "raw", typeof(byte[]), "item_id") },
            { MetaDataUID.UID_MISB0102VERSION, new MetaDataDefinition("22", null, null, null, "060E2B34010101010E01020504000000", "Version", "None", "ISO 646", typeof(int), "sec_version") },
            { MetaDataUID.UID_START_DATE_TIME_UTC, new MetaDataDefinition(null, null, null, "Date of Collection, Time of Collection", "060E2B34010101010702010201010000", "Start Date Time - UTC", "Microseconds", "ISO 646", typeof(DateTime), "m_start_date") },
            { MetaDataUID.UID_SENSOR_ROLL_ANGLE, new MetaDataDefinition(null, null, null, null, "060E2B34010101010701100101000000", "Sensor Roll Angle", "Degrees", "float32", typeof(double), "sen_roll") },
            { MetaDataUID.UID_ANGLE_TO_NORTH, new MetaDataDefinition(null, null, "Sp", "Sensor Pointing Azimuth", "060E2B34010101010701100102000000", "Angle to North", "Degrees", "float32", typeof(double), "sen_heading") },
            { MetaDataUID.UID_OBLIQUITY_ANGLE, new MetaDataDefinition(null, null, "Se", "Sensor Elevation Angle", "060E2B34010101010701100103000000", "Sensor Elevation Angle", "Degrees", "float32", typeof(double), "obliquity") },
        };
    }
}
