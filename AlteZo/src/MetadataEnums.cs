namespace AlteZo
{
    /// <summary>
    /// Where a block of metadata came from.
    /// </summary>
    public enum MetadataSourceTypes
    {
        METADATA_SRCTYPE_KLV,
        METADATA_SRCTYPE_ESD
    }

    /// <summary>
    /// Which field of a decoded item holds its value: value for the numbers, raw and raw_len for
    /// text and binary.
    /// </summary>
    public enum MetadataValueTypes
    {
        METADATA_VALTYPE_INT,
        METADATA_VALTYPE_LONG,
        METADATA_VALTYPE_FLOAT,
        METADATA_VALTYPE_ASCII,
        METADATA_VALTYPE_BINARY
    }

    /// <summary>
    /// Metadata items, numbered as the item numbers of the multiplexer's field map. Code relies on
    /// FRAME_CENTER_LAT through CORNER_LONGTITUDE_4 being one unbroken range.
    /// </summary>
    public enum MetadataItemIDs
    {
        NO_CONTENT = 0,
        TIME_STAMP = 2,
        MISSION_ID,
        PLATFORM_TAIL_NUMBER,
        PLATFORM_HEADING_ANGLE,
        PLATFORM_PITCH_ANGLE,
        PLATFORM_ROLL_ANGLE,
        TRUE_AIRSPEED,
        INDICATED_AIRSPEED,
        PLATFORM_DESIGNATION,
        IMAGE_SENSOR,
        IMAGE_COORDINATE_SYSTEM,
        SENSOR_LATITUDE,
        SENSOR_LONGITUDE,
        SENSOR_ALTITUDE,
        SENSOR_HORIZONTAL_FOV,
        SENSOR_VERTICAL_FOV,
        SENSOR_REL_AZIMUTH_ANGLE,
        SENSOR_REL_ELEVATION_ANGLE,
        SENSOR_REL_ROLL_ANGLE,
        SLANT_RANGE,
        TARGETWIDTH,
        FRAME_CENTER_LAT,
        FRAME_CENTER_LON,
        FRAME_CENTER_ELEVATION,
        CORNER_LATITUDE_1,
        CORNER_LONGTITUDE_1,
        CORNER_LATITUDE_2,
        CORNER_LONGTITUDE_2,
        CORNER_LATITUDE_3,
        CORNER_LONGTITUDE_3,
        CORNER_LATITUDE_4,
        CORNER_LONGTITUDE_4,
        ICINGDETECTED,
        WIND_DIRECTION,
        WIND_SPEED,
        STATIC_PRESSURE,
        DENSITY_ALTITUDE,
        OUTSIDEAIRTEMP,
        TARGETLOCATION_LATITUDE,
        TARGETLOCATION_LONGTITUDE,
        TARGETLOCATION_ELEVATION,
        TARGETTRACK_GATE_WIDTH,
        TARGETTRACK_GATE_HEIGHT,
        TARGET_ERROR_CE90,
        TARGET_ERROR_LE90,
        GENERIC_FLAG_DATA,
        DIFFERENTIAL_CORRECTION_FLAG = 49,
        AIRFRAME_PITCH_ANGLE,
        VERTICAL_VELOCITY,
        PLATFORM_SIDE_SLIP_ANGLE,
        AIRBASE_BAROMETRIC_PRESSURE,
        AIRBASE_ELEVATION,
        RELATIVE_HUMAIDITY,
        GROUNDSPEED,
        GROUNDRANGE,
        FUEL_REMINING,
        CALL_SIGN,
        WEAPONLOAD,
        WEAPONFIRED,
        LASER_PRF_CODE,
        STATIC_MODEL_NAME,
        PLATFORM_MAGNETIC_HEADING,
        VERSIONNUMBER,
        ALTERNATE_PLATFORM_LATITUDE = 67,
        ALTERNATE_PLATFORM_LONGTITUDE,
        ALTERNATE_PLATFORM_ALTITUDE,
        ALTERNATE_PLATFORM_NAME,
        ALTERNATE_PLATFORM_HEADING,
        EVENTSTARTTIME,
        SENSOR_ELLIPSOID_HEIGHT = 75,
        ALTERNATE_PLATFORM_HEIGHT,
        OPERATIONALMODE,
        FRAME_CENTER_HEIGHT_ABOVE_ELLIPSOID,
        SENSOR_VELOCITY_NORTH,
        SENSOR_VELOCITY_EAST,
        START_TIME
    }
}
