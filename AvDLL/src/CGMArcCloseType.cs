/*
 * Arc closing kinds: NONE is -1, others run 0 to 2.
 */
namespace AvDLL
{
    public enum CGMArcCloseType
    {
        NONE = -1,
        OPEN = 0,
        CHORD = 1,
        PIE = 2
    }
}
