/*
 * Read-only audio stream properties: channels, sample size and rate.
 */
namespace AvDLL
{
    public interface IAudioInfo
    {
        int Channels { get; }
        int BitsPerSample { get; }
        int SampleRate { get; }
    }
}
