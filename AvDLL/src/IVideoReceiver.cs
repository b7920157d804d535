/*
 * Two video callbacks: one receives each image, one only a ready signal.
 */
using System.Drawing;

namespace AvDLL
{
    public interface IVideoReceiver
    {
        void Receive(Image img);
    }

    public interface IVideoReceiver2
    {
        void FrameReady();
    }
}
