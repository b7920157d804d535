/*
 * Drives a native multiplexer through a context pointer. Callers set the track count, register a
 * KLV track and a video track once each, attach one output sink, then open the multiplexer. Each
 * track setter marshals its format structs into temporary unmanaged memory, gets back a native
 * consumer struct of callbacks, and wraps it in a private redirector that marshals each KLV packet
 * or video frame to native code. Output flows the other way: native code calls the static
 * dataSinkRedirect with the sink's COM pointer as the opaque value, and the method recovers the
 * managed sink and forwards a copy of the bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace AlteZo {
/* We use a C# native class as an opaque handle for the multiplexer context.
 * The contructor contains the creator, and Dispose cleans it up.
 */
public class MediaMultiplexer {
    [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr MediaMultiplexer_create();

    [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int MediaMultiplexer_setNumTracks(IntPtr mux, int numTracks);

    [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr MediaMultiplexer_setKLVTrack(IntPtr mux,
                                                      IntPtr fmt);
    [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr MediaMultiplexer_setVideoTrack(IntPtr mux,
                                                        IntPtr infmt,
                                                        IntPtr outfmt);
    [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int MediaMultiplexer_setOutputSink(IntPtr mux,
                                                     IntPtr sink);
    [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int MediaMultiplexer_open(IntPtr mux);

    [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int MediaMultiplexer_destroy(IntPtr mux);

    /// <summary>
    /// Holds the write delegate and opaque pointer. Because it is an instance field, the delegate
    /// stays reachable as long as this multiplexer does.
    /// </summary>
    MultiplexerDataSink_C_s sink = new MultiplexerDataSink_C_s();

    public MediaMultiplexer()
    {
        vidconsumer = null;
        klvconsumer = null;
        cmultiplexer = MediaMultiplexer_create();
        sinkPtr = IntPtr.Zero;
        // The delegate points at a static method, so the sink is found through the opaque value
        // rather than through this instance.
        sink.dataSinkWrite = new MultiplexerDataSink_C_s.dataSinkWriteDelegate(dataSinkRedirect);
    }
    /// <summary>
    /// The sink block is freed only after the context is destroyed, since setOutputSink gave the
    /// context its address.
    /// </summary>
    public void Dispose() {
        MediaMultiplexer_destroy(cmultiplexer);
        if (sinkPtr != IntPtr.Zero) {
            Marshal.DestroyStructure(sinkPtr, typeof(MultiplexerDataSink_C_s));
            Marshal.FreeHGlobal(sinkPtr);
            sinkPtr = IntPtr.Zero;
        }
    }

    public void
    setNumTracks(int numTracks) {
        // The native return value is ignored here, unlike in setOutputSink and open.
        MediaMultiplexer_setNumTracks(cmultiplexer, numTracks);
    }

    public KLVConsumer
      setKLVTrack(KLVEncodingFormat fmt) {
        // A second call throws, so each multiplexer has at most one KLV track.
        if (klvconsumer != null)
            throw new MediaException();

        KLVEncodingFormat_C_s fmt_c = new KLVEncodingFormat_C_s();
        fmt.toC(ref fmt_c);
        IntPtr fmtPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(KLVEncodingFormat_C_s)));
        Marshal.StructureToPtr(fmt_c, fmtPtr, false);
        IntPtr consumerPtr = MediaMultiplexer_setKLVTrack(cmultiplexer,
                                                      fmtPtr);
        // The native consumer struct is copied out before the format block is freed. The native
        // pointer itself is not freed here.
        KLVConsumer_C_s consumer_c = (KLVConsumer_C_s) Marshal.PtrToStructure(consumerPtr, typeof(KLVConsumer_C_s));
        Marshal.FreeHGlobal(fmtPtr);
        klvconsumer = new KLVRedirector(consumer_c);
        return klvconsumer;
    }
    public VideoConsumer
      setVideoTrack(VideoMediaFormat infmt, VideoEncodingFormat outfmt) {
        // A second call throws, so each multiplexer has at most one video track.
        if (vidconsumer != null)
            throw new MediaException();

        VideoMediaFormat_C_s infmt_c = new VideoMediaFormat_C_s();
        infmt.toC(ref infmt_c);

        VideoEncodingFormat_C_s outfmt_c = new VideoEncodingFormat_C_s();
        outfmt.toC(ref outfmt_c);

        IntPtr infmtPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VideoMediaFormat_C_s)));
        Marshal.StructureToPtr(infmt_c, infmtPtr, false);
        IntPtr outfmtPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VideoEncodingFormat_C_s)));
        Marshal.StructureToPtr(outfmt_c, outfmtPtr, false);
        IntPtr consumerPtr = MediaMultiplexer_setVideoTrack(cmultiplexer,
                                                      infmtPtr, outfmtPtr);
        // Both format blocks are freed only after the native call has returned the consumer.
        VideoConsumer_C_s consumer_c = (VideoConsumer_C_s) Marshal.PtrToStructure(consumerPtr, typeof(VideoConsumer_C_s));
        Marshal.FreeHGlobal(infmtPtr);
        Marshal.FreeHGlobal(outfmtPtr);
        vidconsumer = new VideoRedirector(consumer_c);
        return vidconsumer;
    }

    public void
      setOutputSink(MultiplexerDataSink _sink) {
        // A nonzero sinkPtr means a sink was already set, so a second call throws.
        if (sinkPtr != IntPtr.Zero)
            throw new MediaException();    /* sink alredy set */

        // The COM pointer becomes the opaque value that dataSinkRedirect turns back into the
        // managed sink.
        sink.opaque = Marshal.GetIUnknownForObject(_sink);
        sinkPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MultiplexerDataSink_C_s)));
        Marshal.StructureToPtr(sink, sinkPtr, false);

        int ret = MediaMultiplexer_setOutputSink(cmultiplexer, sinkPtr);
        if (ret != 0)
            throw new MediaException();
    }

    public void
      open() {
        int ret = MediaMultiplexer_open(cmultiplexer);
        // Any nonzero native status becomes a MediaException.
        if (ret != 0) throw new MediaException();
    }

    /// <summary>
    /// Returns the sink's own result, or 0 when len is not positive or when the opaque value cannot
    /// be turned back into an object.
    /// </summary>
    private
    static Int32 dataSinkRedirect(IntPtr bufPtr, int len, IntPtr opaque) {

        if (len <= 0) return 0;     /* nothing to do, avoid exception */
        MultiplexerDataSink sink;
        try {
            sink = (MultiplexerDataSink)Marshal.GetObjectForIUnknown(opaque);
        } catch (COMException) {
            /* no valid handler is registered, fail silently so we can keep
             * running */
            return 0;
        }

        // Copies the native buffer, so the sink gets a managed array it may keep after the call.
        byte[] buffer = new byte [len];
        Marshal.Copy(bufPtr, buffer, 0, len);
        return sink.dataSinkWrite(buffer, len);
    }

    /// <summary>
    /// Zero until setOutputSink runs, and also serves as the already-set check.
    /// </summary>
    IntPtr sinkPtr;
    IntPtr cmultiplexer;

    /// <summary>
    /// Each packet struct is copied into a block that is freed as soon as the native callback
    /// returns, so the pointer is valid only during that call.
    /// </summary>
    private class KLVRedirector : KLVConsumer {
        private KLVConsumer_C_s consumer;

        public void mediaKLVData(KLVData_s data) {
            IntPtr datap = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(KLVData_s)));
            Marshal.StructureToPtr(data, datap, false);
            consumer.mediaKLVData(consumer.opaque, datap);
            Marshal.FreeHGlobal(datap);
        }

        public KLVRedirector(KLVConsumer_C_s c)
        {
            consumer = c;
        }
    }
    private class VideoRedirector: VideoConsumer {
        private VideoConsumer_C_s consumer;

        /// <summary>
        /// Same pattern as the KLV redirector: the frame block lives only for the duration of the
        /// native callback.
        /// </summary>
        public void mediaVideoFrame(VideoFrameData_s frame) {
            IntPtr framep = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VideoFrameData_s)));
            Marshal.StructureToPtr(frame, framep, false);
            consumer.mediaVideoFrame(consumer.opaque, framep);
            Marshal.FreeHGlobal(framep);
        }

        public VideoRedirector(VideoConsumer_C_s c)
        {
            consumer = c;
        }
    }
    /// <summary>
    /// Null until the matching setter runs, which is how each setter enforces a single call.
    /// </summary>
    private VideoRedirector vidconsumer;
    private KLVRedirector klvconsumer;
}
}
