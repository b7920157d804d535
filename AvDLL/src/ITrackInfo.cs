/*
 * Exposes which kind of track an object describes.
 */
namespace AvDLL
{
    public interface ITrackInfo
    {
        TrackType Type { get; }
    }
}
