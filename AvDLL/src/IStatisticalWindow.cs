/*
 * Settable time and frame counts describing a statistics window.
 */
namespace AvDLL
{
    public interface IStatisticalWindow
    {
        int Time { get; set; }

        int Frames { get; set; }
    }
}
