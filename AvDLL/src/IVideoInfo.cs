/*
 * Read-only video dimensions and pixel layout properties.
 */
namespace AvDLL
{
    public interface IVideoInfo
    {
        int Width { get; }
        int Height { get; }
        int ComponentsPerPixel { get; }
        int BitsPerPixel { get; }
    }
}
