/*
 * Callback notified with the current playback state flags.
 */
namespace AvDLL
{
    public interface IStateReceiver
    {
        void Receive(PlaybackState state);
    }
}
