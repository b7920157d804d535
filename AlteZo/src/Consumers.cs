using System;

namespace AlteZo
{
    /// <summary>
    /// Receives each decoded video frame of a track.
    /// </summary>
    public interface VideoConsumer
    {
        void mediaVideoFrame(VideoFrameData_s frame);
    }

    /// <summary>
    /// Receives each KLV packet of a track.
    /// </summary>
    public interface KLVConsumer
    {
        void mediaKLVData(KLVData_s data);
    }

    /// <summary>
    /// Receives each closed-caption block that carries ESD metadata.
    /// </summary>
    public interface ESDConsumer
    {
        void mediaESDData(ESDClosedCaptionData_s data);
    }

    /// <summary>
    /// Receives the bytes of the media file being written.
    /// </summary>
    public interface MediaConsumer
    {
        void mediaBytes(Byte[] buf, int len);
    }

    /// <summary>
    /// Receives the processor's status: the time span available, end of file and fatal errors.
    /// </summary>
    public interface StatusUpdateConsumer
    {
        void mediaStreamExtentsUpdate(int startMillis, int endMillis);
        void mediaEOF();
        void mediaFatalError(string message);
    }

    /// <summary>
    /// Receives the multiplexer's output; returns the number of bytes it took.
    /// </summary>
    public interface MultiplexerDataSink
    {
        int dataSinkWrite(Byte[] buf, int len);
    }
}
