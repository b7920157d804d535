/*
 * Wraps a native media-processing library in a managed class. Static factories ask the native side
 * to create a processor handle from a file, a multicast stream, an RTSP address or another
 * processor, and wrap each successful handle in a new MediaProcessor. Instance methods pass that
 * handle to the matching export; nonzero status from init, create and extract calls becomes a
 * MediaException. Consumer setters copy a managed callback table, carrying the consumer's IUnknown
 * pointer as its opaque field, into unmanaged memory and give that pointer to the native
 * processor. Track info and annotations are fetched on first request and cached, and
 * destroyProcessor runs the native destroy before Dispose releases the marshalled tables.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AlteZo
{
    /// <summary>
    /// Instances come only from the static create methods, because the constructor is private; each
    /// one owns exactly one native handle for its lifetime.
    /// </summary>
    public class MediaProcessor
    {
        /// <summary>
        /// Native handle passed as the first argument to every instance extern; createFromProcessor
        /// passes it by ref as the source handle.
        /// </summary>
        private IntPtr cprocessor;
        /// <summary>
        /// Cached annotations wrapper, null until getAnnotations first runs; Dispose disposes it
        /// only when it was created.
        /// </summary>
        private MediaAnnotations annos;

        /// <summary>
        /// Cache filled by getTrackInfo; an empty list counts as not yet fetched, so a processor
        /// that reports zero tracks is queried again on every call.
        /// </summary>
        List<MediaFormat> formats = new List<MediaFormat>();

        /// <summary>
        /// Managed callback tables, one per consumer kind: the constructor sets their delegate
        /// fields, and each setter fills in the opaque field before copying the whole struct to
        /// unmanaged memory. Holding them in fields keeps the delegates reachable while this object
        /// is.
        /// </summary>
        private VideoConsumer_C_s vid_consume = new VideoConsumer_C_s();
        private KLVConsumer_C_s klv_consume = new KLVConsumer_C_s();
        private ESDConsumer_C_s esd_consume = new ESDConsumer_C_s();
        private MediaConsumer_C_s media_consume = new MediaConsumer_C_s();
        private StatusUpdateConsumer_C_s status_consume = new StatusUpdateConsumer_C_s();

        /// <summary>
        /// Unmanaged copies of the tables above; IntPtr.Zero means the block has not been allocated
        /// yet, which is how each setter chooses between allocating and overwriting.
        /// </summary>
        private IntPtr vidConsumerPtr = IntPtr.Zero;
        private IntPtr klvConsumerPtr = IntPtr.Zero;
        private IntPtr esdConsumerPtr = IntPtr.Zero;
        private IntPtr mediaConsumerPtr = IntPtr.Zero;
        private IntPtr statusConsumerPtr = IntPtr.Zero;

        /// <summary>
        /// Every delegate points at a static CallbackRedirect method, so none of them captures this
        /// instance; the only per-consumer value in each table is the opaque pointer that the
        /// setters fill in later.
        /// </summary>
        private MediaProcessor(IntPtr cp)
        {
            this.cprocessor = cp;
            this.annos = null;
            vid_consume.mediaVideoFrame = new VideoConsumer_C_s.mediaVideoFrameDelegate(CallbackRedirect.mediaVideoFrame);
            klv_consume.mediaKLVData = new KLVConsumer_C_s.mediaKLVDataDelegate(CallbackRedirect.mediaKLVData);
            esd_consume.mediaESDData = new ESDConsumer_C_s.mediaESDDataDelegate(CallbackRedirect.mediaESDData);
            media_consume.mediaBytes = new MediaConsumer_C_s.mediaBytesDelegate(CallbackRedirect.mediaBytes);
            status_consume.mediaStreamExtentsUpdate = new StatusUpdateConsumer_C_s.mediaStreamExtentsUpdateDelegate(CallbackRedirect.mediaStreamExtentsUpdate);
            status_consume.mediaEOF = new StatusUpdateConsumer_C_s.mediaEOFDelegate(CallbackRedirect.mediaEOF);
            status_consume.mediaFatalError = new StatusUpdateConsumer_C_s.mediaFatalErrorDelegate(CallbackRedirect.mediaFatalError);
        }

        /// <summary>
        /// The license text and its length go straight to the native init; any nonzero result
        /// throws a MediaException that carries no detail about the cause.
        /// </summary>
        public static void AlteZoInitLibrary(String licenseData, uint len)
        {
            if (AlteZoInit(licenseData, len) != 0)
            {
                throw new MediaException();
            }
        }

        public static String getVersion()
        {
            // The native call returns a char pointer that is read as ANSI text into a new managed
            // string; the pointer itself is not released here.
            return Marshal.PtrToStringAnsi(MediaProcessor_getVersion());
        }

        public static MediaProcessor createFromFile(String file)
        {
            // The native create writes the new handle through the ref argument. A nonzero status
            // throws before any wrapper exists, and zero wraps the handle in a fresh instance with
            // its callback tables prepared.
            IntPtr ptr = new IntPtr();
            if (MediaProcessor_createFromFile(ref ptr, file) != 0)
            {
                throw new MediaException();
            }
            else
            {
                MediaProcessor mp = new MediaProcessor(ptr);
                return mp;
            }
        }

        public static MediaProcessor createFromStream(String mcastAddr, int port, uint timeout, int bufferTime, uint maxByteSize, String tmp_dir)
        {
            // Delegates to the full overload with a null localAddress, which marshals as a null
            // char pointer.
            return createFromStream(mcastAddr, port, timeout, bufferTime, maxByteSize, tmp_dir, null);
        }

        public static MediaProcessor createFromStream(String mcastAddr, int port, uint timeout, int bufferTime, uint maxByteSize, String tmp_dir, String localAddress)
        {
            IntPtr ptr = new IntPtr();
            // Same create pattern as createFromFile, with the multicast address, port, timeouts,
            // size limit, temp directory and optional local address all passed through unchanged.
            if (MediaProcessor_createFromStream(ref ptr, mcastAddr, port, timeout, bufferTime, maxByteSize, tmp_dir, localAddress) != 0)
            {
                throw new MediaException();
            }
            else
            {
                MediaProcessor mp = new MediaProcessor(ptr);
                return mp;
            }
        }

        public static MediaProcessor createFromRtsp(String addr, uint timeout, int bufferTime, uint maxByteSize, String tmp_dir)
        {
            IntPtr ptr = new IntPtr();
            // Same create pattern for an RTSP address; there is no local-address parameter on this
            // path.
            if (MediaProcessor_createFromRtsp(ref ptr, addr, timeout, bufferTime, maxByteSize, tmp_dir) != 0)
            {
                throw new MediaException();
            }
            else
            {
                MediaProcessor mp = new MediaProcessor(ptr);
                return mp;
            }
        }

        public static MediaProcessor createFromProcessor(MediaProcessor proc)
        {
            IntPtr ptr = new IntPtr();
            // The source processor's handle field is passed by ref, so any value the native side
            // writes back lands directly in proc.cprocessor.
            if (MediaProcessor_createFromProcessor(ref ptr, ref proc.cprocessor) != 0)
            {
                throw new MediaException();
            }
            else
            {
                MediaProcessor mp = new MediaProcessor(ptr);
                return mp;
            }
        }

        /// <summary>
        /// A null argument is ignored. Otherwise the native destroy call runs on the handle first,
        /// and only after that does Dispose clean up the managed annotations and the unmanaged
        /// callback tables.
        /// </summary>
        public static void destroyProcessor(MediaProcessor processor)
        {
            if (processor != null)
            {
                MediaProcessor_destroyProcessor(processor.cprocessor);
                processor.Dispose();
            }
        }

        /// <summary>
        /// The native call returns the track count and sets buffer to an array of pointers, one per
        /// track. A count of zero or less leaves the loop empty. The list returned is the cached
        /// instance itself, so changes a caller makes to it are visible on later calls.
        /// </summary>
        public List<MediaFormat> getTrackInfo()
        {
            if (this.formats.Count == 0)
            {
                IntPtr buffer = new IntPtr();
                int length = MediaProcessor_getTrackInfo(cprocessor, ref buffer);
                for (int i = 0; i < length; i++)
                {
                    // Entry i sits at i times the pointer size; for example, on a 64-bit process
                    // the third entry (i = 2) is read at byte offset 16.
                    IntPtr entry = Marshal.ReadIntPtr(buffer, (Marshal.SizeOf(typeof(IntPtr))) * i); // pointer into the list
                    MediaFormat_C_s finfo = (MediaFormat_C_s)
                        Marshal.PtrToStructure(entry,
                            typeof(MediaFormat_C_s));
                    // The raw entry address is passed along so translateFormat can reread the same
                    // memory as the larger video struct when the type calls for it.
                    MediaFormat fmt = translateFormat(ref finfo, entry);
                    this.formats.Add(fmt);
                }
            }
            return formats;
        }

        public void setVideoConsumer(int tracknum, VideoConsumer consumer)
        {
            // GetIUnknownForObject yields a COM IUnknown pointer for the consumer, and that
            // pointer is what the native side receives as the opaque value in the table.
            vid_consume.opaque = Marshal.GetIUnknownForObject(consumer);
            if (vidConsumerPtr == IntPtr.Zero)
            {
                // The first call allocates a block sized for the struct and copies it in with
                // fDeleteOld false, since the new block has no prior contents to destroy.
                vidConsumerPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VideoConsumer_C_s)));
                Marshal.StructureToPtr(vid_consume, vidConsumerPtr, false);
            }
            else
            {
                // Later calls pass fDeleteOld true, so the old contents of the block are destroyed
                // before the new struct overwrites it. Because the block is shared across track
                // numbers, the native side gets the same pointer for every track.
                Marshal.StructureToPtr(vid_consume, vidConsumerPtr, true);
            }
            MediaProcessor_setVideoConsumer(cprocessor, tracknum, vidConsumerPtr);
        }

        public void setKLVConsumer(int tracknum, KLVConsumer consumer)
        {
            // Same allocate-once, overwrite-later pattern as setVideoConsumer, applied to the KLV
            // table and keyed by track number.
            this.klv_consume.opaque = Marshal.GetIUnknownForObject(consumer);
            if (this.klvConsumerPtr == IntPtr.Zero)
            {
                this.klvConsumerPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(KLVConsumer_C_s)));
                Marshal.StructureToPtr(this.klv_consume, this.klvConsumerPtr, false);
            }
            else
            {
                Marshal.StructureToPtr(this.klv_consume, this.klvConsumerPtr, true);
            }
            MediaProcessor_setKLVConsumer(cprocessor, tracknum, this.klvConsumerPtr);
        }

        public void setESDConsumer(ESDConsumer consumer)
        {
            // Same pattern for the ESD table; there is no track number here, so a single
            // registration covers the processor.
            this.esd_consume.opaque = Marshal.GetIUnknownForObject(consumer);
            if (this.esdConsumerPtr == IntPtr.Zero)
            {
                this.esdConsumerPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ESDConsumer_C_s)));
                Marshal.StructureToPtr(this.esd_consume, this.esdConsumerPtr, false);
            }
            else
            {
                Marshal.StructureToPtr(this.esd_consume, this.esdConsumerPtr, true);
            }
            MediaProcessor_setESDConsumer(cprocessor, this.esdConsumerPtr);
        }

        public void setStatusUpdateConsumer(StatusUpdateConsumer consumer)
        {
            // Same pattern for the status table, whose delegates cover extents updates, end of
            // file and fatal errors, as set up in the constructor.
            this.status_consume.opaque = Marshal.GetIUnknownForObject(consumer);
            if (this.statusConsumerPtr == IntPtr.Zero)
            {
                this.statusConsumerPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(StatusUpdateConsumer_C_s)));
                Marshal.StructureToPtr(this.status_consume, this.statusConsumerPtr, false);
            }
            else
            {
                Marshal.StructureToPtr(this.status_consume, this.statusConsumerPtr, true);
            }
            MediaProcessor_setStatusUpdateConsumer(cprocessor, this.statusConsumerPtr);
        }

        public void setMediaConsumer(MediaFileType type, MediaConsumer consumer)
        {
            // Same pattern for the media byte table; the native registration is keyed by file type
            // instead of track.
            this.media_consume.opaque = Marshal.GetIUnknownForObject(consumer);
            if (this.mediaConsumerPtr == IntPtr.Zero)
            {
                this.mediaConsumerPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MediaConsumer_C_s)));
                Marshal.StructureToPtr(this.media_consume, this.mediaConsumerPtr, false);
            }
            else
            {
                Marshal.StructureToPtr(this.media_consume, this.mediaConsumerPtr, true);
            }
            MediaProcessor_setMediaConsumer(cprocessor, type, this.mediaConsumerPtr);
        }

        public void setStreamingBufferDiscardEnabled(bool discardEnabled)
        {
            // The bool becomes 1 or 0 for the native int parameter; the matching getter treats any
            // nonzero value as true.
            MediaProcessor_setStreamingBufferDiscardEnabled(cprocessor, (discardEnabled == true ? 1 : 0));
        }

        public bool isStreamingBufferDiscardEnabled()
        {
            return MediaProcessor_isStreamingBufferDiscardEnabled(cprocessor) != 0;
        }

        public MediaAnnotations getAnnotations()
        {
            // The native annotations pointer is fetched only once and wrapped; later calls return
            // the same wrapper until Dispose.
            if (this.annos == null)
            {
                IntPtr ptr = MediaProcessor_getAnnotations(cprocessor);
                this.annos = new MediaAnnotations(ptr);
            }
            return this.annos;
        }

        /// <summary>
        /// Plain pass-through reads follow; the native values are returned unchanged, with no
        /// caching and no error check.
        /// </summary>
        public int getDuration()
        {
            return MediaProcessor_getDuration(cprocessor);
        }

        public float getBitRate()
        {
            return MediaProcessor_getBitRate(cprocessor);
        }

        public float getFrameRate()
        {
            return MediaProcessor_getFrameRate(cprocessor);
        }

        public bool isStreaming()
        {
            return (MediaProcessor_isStreaming(cprocessor) != 0);
        }

        /// <summary>
        /// The rate is passed through unchanged; getRate reads the native value back rather than
        /// any local copy.
        /// </summary>
        public void setRate(float rate)
        {
            MediaProcessor_setRate(cprocessor, rate);
        }
        public float getRate()
        {
            return MediaProcessor_getRate(cprocessor);
        }

        public void setFrameDiscardEnabled(bool discard)
        {
            // Converted to 1 or 0 in the same way as setStreamingBufferDiscardEnabled.
            MediaProcessor_setFrameDiscardEnabled(cprocessor, (discard == true ? 1 : 0));
        }

        public bool getFrameDiscardEnabled()
        {
            return MediaProcessor_getFrameDiscardEnabled(cprocessor) != 0;
        }

        /// <summary>
        /// Returns the native int unchanged, unlike setStopTime, which turns a zero status into
        /// true.
        /// </summary>
        public int setTime(int timeMillis)
        {
            return MediaProcessor_setTime(cprocessor, timeMillis);
        }

        public int getTime()
        {
            return MediaProcessor_getTime(cprocessor);
        }

        /// <summary>
        /// prefetch, start and stop return void from the native side, so these wrappers cannot
        /// report failure to the caller.
        /// </summary>
        public void prefetch()
        {
            MediaProcessor_prefetch(cprocessor);
        }

        public void start()
        {
            MediaProcessor_start(cprocessor);
        }

        public void stop()
        {
            MediaProcessor_stop(cprocessor);
        }

        /// <summary>
        /// Any nonzero native result counts as processing.
        /// </summary>
        public bool isProcessing()
        {
            return MediaProcessor_isProcessing(cprocessor) != 0;
        }

        /// <summary>
        /// True only when the native status is exactly zero; every other value gives false.
        /// </summary>
        public bool setStopTime(int millis)
        {
            return MediaProcessor_setStopTime(cprocessor, millis) == 0;
        }

        public void extractCurrentFrame(SnapShotFileType type, String filename)
        {
            // The filename is marshalled as an ANSI char pointer; any nonzero status throws a
            // MediaException.
            int err = MediaProcessor_extractCurrentFrame(cprocessor, type, filename);
            if (err != 0)
            {
                throw new MediaException();
            }
        }

        public void extractMediaClip(MediaFileType type, int timeStart, int timeEnd, String filename)
        {
            // The type, start time, end time and filename are passed unchanged, and any nonzero
            // status throws.
            int err = MediaProcessor_extractMediaClip(cprocessor, type, timeStart, timeEnd, filename);
            if (err != 0)
            {
                throw new MediaException();
            }
        }

        /// <summary>
        /// The parameter is a by-value copy that is then passed by ref, so anything the native side
        /// writes into it never reaches the caller's variable; the duplicate comes back as a new
        /// struct.
        /// </summary>
        public static VideoFrameData_s duplicateFrame(VideoFrameData_s frame)
        {
            return MediaProcessor_duplicateFrame(ref frame);
        }

        public static void destroyDuplicateFrame(VideoFrameData_s frame)
        {
            // Takes a by-value copy in the same way, so changes the native side makes to the
            // struct's fields stay local to this call.
            MediaProcessor_destroyDuplicateFrame(ref frame);
        }

        /// <summary>
        /// Disposes the annotations wrapper if one was created. It then calls DestroyStructure on
        /// each callback table that was allocated, which releases what the marshalled struct fields
        /// refer to.
        /// </summary>
        public void Dispose()
        {
            if (this.annos != null)
            {
                if (this.annos != null)
                {
                    this.annos.Dispose();
                }
            }
            foreach (MediaFormat form in this.formats)
            {
            }
            if (vidConsumerPtr != IntPtr.Zero)
                Marshal.DestroyStructure(vidConsumerPtr, typeof(VideoConsumer_C_s));
            if (this.klvConsumerPtr != IntPtr.Zero)
                Marshal.DestroyStructure(this.klvConsumerPtr, typeof(KLVConsumer_C_s));
            if (this.esdConsumerPtr != IntPtr.Zero)
                Marshal.DestroyStructure(this.esdConsumerPtr, typeof(ESDConsumer_C_s));
            if (this.mediaConsumerPtr != IntPtr.Zero)
                Marshal.DestroyStructure(this.mediaConsumerPtr, typeof(MediaConsumer_C_s));
            if (this.statusConsumerPtr != IntPtr.Zero)
                Marshal.DestroyStructure(this.statusConsumerPtr, typeof(StatusUpdateConsumer_C_s));
        }

        /// <summary>
        /// format_type is read from the generic struct. For video, the same address is reread as
        /// VideoMediaFormat_C_s, which assumes the video struct starts with the same leading
        /// fields.
        /// </summary>
        private MediaFormat translateFormat(ref MediaFormat_C_s cf, IntPtr cformats)
        {
            MediaFormat result;
            if (cf.format_type == MediaFormatType.MEDIA_FORMAT_TYPE_VIDEO)
            {
                VideoMediaFormat_C_s cvform = (VideoMediaFormat_C_s)
                    Marshal.PtrToStructure(cformats, typeof(VideoMediaFormat_C_s));
                result = new VideoMediaFormat(cvform);
            }
            else
            {
                result = new MediaFormat(cf);
            }
            return result;
        }

        /// <summary>
        /// All natives come from altezo.dll with the cdecl convention; String parameters marked
        /// LPStr are passed as ANSI char pointers.
        /// </summary>
        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 AlteZoInit(String license, uint len);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr MediaProcessor_getVersion();

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_createFromFile(ref IntPtr p, [MarshalAs(UnmanagedType.LPStr)] String file);

        /// <summary>
        /// Every parameter marked IN is input only; the new handle comes back through the first,
        /// ref, argument.
        /// </summary>
        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_createFromStream(
        ref IntPtr p,
        [MarshalAs(UnmanagedType.LPStr)] String mcastAddr, // IN
        Int32 port, // IN
        uint timeout, // IN
        Int32 bufferTime, // IN
        uint maxByteSize, // IN
        [MarshalAs(UnmanagedType.LPStr)] String tmp_dir, // IN
        [MarshalAs(UnmanagedType.LPStr)] String local_addr); // IN

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_createFromRtsp(
            ref IntPtr p,
            [MarshalAs(UnmanagedType.LPStr)] String addr, // IN
            uint timeout, // IN
            Int32 bufferTime, // IN
            uint maxByteSize, // IN
            [MarshalAs(UnmanagedType.LPStr)] String tmp_dir); // IN

        /// <summary>
        /// Both handles are passed by ref: the first receives the new processor and the second
        /// carries the source handle.
        /// </summary>
        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_createFromProcessor(ref IntPtr p, ref IntPtr sourceProc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_destroyProcessor(IntPtr proc);

        /// <summary>
        /// Returns the track count and writes the address of the pointer array into formats.
        /// </summary>
        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_getTrackInfo(IntPtr proc, ref IntPtr formats);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_setVideoConsumer(IntPtr proc, Int32 tracknum, IntPtr consumer);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_setKLVConsumer(IntPtr proc, Int32 tracknum, IntPtr consumer);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_setESDConsumer(IntPtr proc, IntPtr consumer);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_setStatusUpdateConsumer(IntPtr proc, IntPtr consumer);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_setMediaConsumer(IntPtr proc, MediaFileType type, IntPtr consumer);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_setStreamingBufferDiscardEnabled(IntPtr proc, Int32 discardEnabled);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_isStreamingBufferDiscardEnabled(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr MediaProcessor_getAnnotations(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_getDuration(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern float MediaProcessor_getBitRate(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern float MediaProcessor_getFrameRate(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_isStreaming(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_setRate(IntPtr proc, float rate);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern float MediaProcessor_getRate(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_setFrameDiscardEnabled(IntPtr proc, Int32 discard);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_getFrameDiscardEnabled(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_setTime(IntPtr proc, Int32 timeMillis);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_getTime(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_prefetch(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_start(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_stop(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_isProcessing(IntPtr proc);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_setStopTime(IntPtr proc, Int32 millis);

        /// <summary>
        /// The SnapShotFileType enum is passed as its underlying integer value.
        /// </summary>
        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_extractCurrentFrame(IntPtr proc, SnapShotFileType type, [MarshalAs(UnmanagedType.LPStr)] String filename);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 MediaProcessor_extractMediaClip(IntPtr proc, MediaFileType type,
	        Int32 timeStart, Int32 timeEnd,
	        [MarshalAs(UnmanagedType.LPStr)] String filename);

        /// <summary>
        /// The frame struct is returned by value, so its fields are copied into the managed result.
        /// </summary>
        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern VideoFrameData_s MediaProcessor_duplicateFrame(ref VideoFrameData_s f);

        [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void MediaProcessor_destroyDuplicateFrame(ref VideoFrameData_s f);
    }
}
