using System;
using System.Runtime.InteropServices;

namespace AlteZo
{
    /// <summary>
    /// The callback tables handed to the native library. Each carries the consumer as an opaque
    /// pointer, which the library passes back as the first argument of every callback (the data
    /// sink takes it last). Field order mirrors the native structs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VideoConsumer_C_s
    {
        /// <summary>
        /// Cdecl must match the native calling convention, or the stack is left unbalanced on every
        /// call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mediaVideoFrameDelegate(IntPtr opaque, IntPtr frame);

        /// <summary>
        /// Passed back unchanged as the first argument of each callback, so it must stay a valid
        /// consumer pointer for as long as the table is registered.
        /// </summary>
        public IntPtr opaque;
        /// <summary>
        /// Marshaled as a native function pointer. That pointer does not keep the delegate alive,
        /// so the delegate must stay reachable while native code can still call it.
        /// </summary>
        public mediaVideoFrameDelegate mediaVideoFrame;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct KLVConsumer_C_s
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mediaKLVDataDelegate(IntPtr opaque, IntPtr data);

        public IntPtr opaque;
        public mediaKLVDataDelegate mediaKLVData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ESDConsumer_C_s
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mediaESDDataDelegate(IntPtr opaque, IntPtr data);

        public IntPtr opaque;
        public mediaESDDataDelegate mediaESDData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MediaConsumer_C_s
    {
        /// <summary>
        /// The buffer is only valid for the length given. Anything kept past the call has to be
        /// copied first.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mediaBytesDelegate(IntPtr opaque, IntPtr buf, int len);

        public IntPtr opaque;
        public mediaBytesDelegate mediaBytes;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct StatusUpdateConsumer_C_s
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mediaStreamExtentsUpdateDelegate(IntPtr opaque, int startMillis, int endMillis);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mediaEOFDelegate(IntPtr opaque);
        /// <summary>
        /// The native message is copied into a new managed string, so the callee may keep it after
        /// the call returns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void mediaFatalErrorDelegate(IntPtr opaque, [MarshalAs(UnmanagedType.LPStr)] string message);

        public IntPtr opaque;
        public mediaStreamExtentsUpdateDelegate mediaStreamExtentsUpdate;
        public mediaEOFDelegate mediaEOF;
        public mediaFatalErrorDelegate mediaFatalError;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MultiplexerDataSink_C_s
    {
        /// <summary>
        /// Unlike the consumer tables, the opaque pointer comes last here. The Int32 result goes
        /// back to the native writer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 dataSinkWriteDelegate(IntPtr buf, int len, IntPtr opaque);

        /// <summary>
        /// Field order follows the native struct: opaque first, then the function pointer.
        /// </summary>
        public IntPtr opaque;
        public dataSinkWriteDelegate dataSinkWrite;
    }

    /// <summary>
    /// The static targets of MediaProcessor's callback tables. Each turns the opaque pointer back
    /// into its consumer, copies the native data into managed form and hands it on. As with the
    /// multiplexer's data sink, a pointer that is no longer a consumer drops the call.
    /// </summary>
    internal static class CallbackRedirect
    {
        /// <summary>
        /// Returns null when the pointer is not a COM object or is not a T, so every callback below
        /// checks for null before use.
        /// </summary>
        private static T consumer<T>(IntPtr opaque) where T : class
        {
            try
            {
                // GetObjectForIUnknown needs an IUnknown pointer. A live COM object of the wrong
                // type turns into null through the "as" cast.
                return Marshal.GetObjectForIUnknown(opaque) as T;
            }
            catch (COMException)
            {
                // A pointer that no longer resolves ends as a dropped call rather than an
                // exception on the native thread.
                return null;
            }
        }

        public static void mediaVideoFrame(IntPtr opaque, IntPtr frame)
        {
            VideoConsumer c = consumer<VideoConsumer>(opaque);
            // PtrToStructure copies the frame into a managed value, so the consumer never holds
            // the native pointer.
            if (c != null)
                c.mediaVideoFrame((VideoFrameData_s)Marshal.PtrToStructure(frame, typeof(VideoFrameData_s)));
        }

        public static void mediaKLVData(IntPtr opaque, IntPtr data)
        {
            KLVConsumer c = consumer<KLVConsumer>(opaque);
            if (c != null)
                c.mediaKLVData((KLVData_s)Marshal.PtrToStructure(data, typeof(KLVData_s)));
        }

        public static void mediaESDData(IntPtr opaque, IntPtr data)
        {
            ESDConsumer c = consumer<ESDConsumer>(opaque);
            if (c != null)
                c.mediaESDData((ESDClosedCaptionData_s)Marshal.PtrToStructure(data, typeof(ESDClosedCaptionData_s)));
        }

        public static void mediaBytes(IntPtr opaque, IntPtr buf, int len)
        {
            MediaConsumer c = consumer<MediaConsumer>(opaque);
            if (c == null || len <= 0)
                return;
            // A zero or negative length returns before this point, so the array is never empty and
            // never gets a negative size.
            byte[] buffer = new byte[len];
            // The copy stays valid after the native side reuses or frees its buffer.
            Marshal.Copy(buf, buffer, 0, len);
            c.mediaBytes(buffer, len);
        }

        public static void mediaStreamExtentsUpdate(IntPtr opaque, int startMillis, int endMillis)
        {
            StatusUpdateConsumer c = consumer<StatusUpdateConsumer>(opaque);
            if (c != null)
                c.mediaStreamExtentsUpdate(startMillis, endMillis);
        }

        public static void mediaEOF(IntPtr opaque)
        {
            StatusUpdateConsumer c = consumer<StatusUpdateConsumer>(opaque);
            if (c != null)
                c.mediaEOF();
        }

        public static void mediaFatalError(IntPtr opaque, string message)
        {
            StatusUpdateConsumer c = consumer<StatusUpdateConsumer>(opaque);
            if (c != null)
                c.mediaFatalError(message);
        }
    }
}
