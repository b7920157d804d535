/*
 * Internal list of value kinds a KLV element can hold.
 */
namespace AvDLL
{
    internal enum KLVDataType
    {
        KLV_INT,
        KLV_LONGINT,
        KLV_DOUBLE,
        KLV_STRING,
        KLV_BINARY
    }
}
