/*
 * Read-only start, end and current position, all as long values.
 */
namespace AvDLL
{
    public interface IPositionInfo
    {
        long Start { get; }
        long End { get; }
        long Current { get; }
    }
}
