/*
 * Track kinds: NONE is -1, VIDEO 0 and KLV 1.
 */
namespace AvDLL
{
    public enum TrackType
    {
        NONE = -1,
        VIDEO,
        KLV
    }
}
