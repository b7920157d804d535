/*
 * Wraps a native audio/video player from AvDLL.dll in a managed Player. Construction passes a
 * license and, for each enabled channel, one shared managed callback to AVInit; Load opens a URL
 * or file; transport, frame grabbing, slicing, buffering and filter calls all forward the same
 * native handle. Native callbacks arrive in Callback, which copies or parses each payload (video
 * frames, audio, raw or parsed KLV, metadata, annotations), hands it to the matching receiver and
 * then returns it with AVRelease. A nested Mixer encodes shapes as CGM annotation data, a
 * StateMonitor thread polls playback state, and for UDP sources a Recorder thread keeps rolling
 * temp files of roughly one second each for Record and GetReplayBuffer. Both threads exit once the
 * player stops referencing them, which Destroy and reloading bring about.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace AvDLL {
    public class Player {
        /// <summary>
        /// Holds the raw license bytes handed to AVInit. It can be built from a file path, which
        /// reads the whole file at once, or from a byte array that is used as is.
        /// </summary>
        public class License {
            private byte[] data;
            public License(string file) { File = file; }
            public License(byte[] dat) { Data = dat; }

            public string File {
                set {
                    try {
                        // FileMode.Open requires an existing file. A missing or unreadable file
                        // lands in the catch, which logs the exception and rethrows it as a
                        // LicenseException naming the path.
                        System.IO.FileStream fs = System.IO.File.Open(value, System.IO.FileMode.Open);
                        data = new byte[fs.Length];
                        // A single Read call fills the buffer, which is sized to the file length.
                        fs.Read(data, 0, data.Length);
                        fs.Close();
                    } catch (Exception e) {
                        Console.WriteLine(e.ToString());
                        throw new LicenseException("Could not open specified file (" + value + ")!");
                    }
                }
            }
            /// <summary>
            /// The getter is internal: constructors pass these bytes to init, and Duplicate wraps
            /// them in a new License.
            /// </summary>
            public byte[] Data { internal get { return data; } set { data = value; } }
        }

        /////// INTEROP ///////
        ////// DELEGATES ///////
        delegate void av_callback(AvCallTypes eType, IntPtr pFrame, int iSizeSpec);
        /// <summary>
        /// The native log hook's signature. LogCallback ignores the context pointer and level and
        /// writes only msg. The av_callback above carries a call type, a payload pointer and a size
        /// word whose meaning depends on the type.
        /// </summary>
        delegate void av_log_callback(IntPtr avc, int level, [MarshalAs(UnmanagedType.LPStr)] string msg);

        /// <summary>
        /// Managed mirror of the native metadata payload, read with Marshal.PtrToStructure, so
        /// field order and types must match the native layout. It carries the source type, optional
        /// raw source bytes and the head of a KLVDataListEntry list.
        /// </summary>
        internal struct MetaDataPayload {
            MetadataSourceType sourceType;
            IntPtr sourceData;
            UInt32 sourceDataLength;
            IntPtr entries;

            internal MetadataSourceType SourceType { get { return sourceType; } }
            /// <summary>
            /// Copies sourceDataLength bytes into a new array only for KLV and ESD sources. A null
            /// pointer or any other source type yields null.
            /// </summary>
            internal object SourceData {
                get {
                    if (sourceData == IntPtr.Zero) {
                        return null;
                    }
                    switch (sourceType) {
                    case MetadataSourceType.SOURCE_KLV:
                    case MetadataSourceType.SOURCE_ESD:
                        byte[] d = new byte[sourceDataLength];
                        Marshal.Copy(sourceData, d, 0, (int)sourceDataLength);
                        return d;
                    default:
                        return null;
                    }
                }
            }
            /// <summary>
            /// Turns the native list head into its first node; a null head gives the sentinel
            /// described at Init.
            /// </summary>
            public KLVDataListEntry Entries { get { return KLVDataListEntry.Init(entries); } }

            public static MetaDataPayload Init(IntPtr ptrToEnt) { return (MetaDataPayload) Marshal.PtrToStructure(ptrToEnt, typeof(MetaDataPayload)); }
        };

        /// <summary>
        /// One node of a native singly linked list of decoded metadata items, marshalled by value.
        /// Each node carries a name, a key, a numeric UID, a type tag that selects the valid union
        /// member, an optional byte size and a pointer to the next node.
        /// </summary>
        internal struct KLVDataListEntry {
            /// <summary>
            /// Every member sits at offset 0, so this is a union as wide as its largest member.
            /// Only the member matching the entry's KLVDataType is meaningful.
            /// </summary>
            [StructLayout(LayoutKind.Explicit)]
            internal struct KLVUnifiedData {
                [FieldOffset(0)] public byte  b_data;
                [FieldOffset(0)] public byte  ub_data;
                [FieldOffset(0)] public short  s_data;
                [FieldOffset(0)] public UInt16 us_data;
                [FieldOffset(0)] public int i_data;
                [FieldOffset(0)] public uint  ui_data;
                [FieldOffset(0)] public long ll_data;
                [FieldOffset(0)] public UInt64 ull_data;
                [FieldOffset(0)] public float f_data;
                [FieldOffset(0)] public double d_data;
                [FieldOffset(0)] public IntPtr p_data;
                /// <summary>
                /// A null pointer gives an empty string rather than null; otherwise the bytes are
                /// read as a null-terminated ANSI string.
                /// </summary>
                public string StringData { get { return p_data != IntPtr.Zero ? Marshal.PtrToStringAnsi(p_data) : ""; } }

                /// <summary>
                /// Copies size bytes from p_data, or returns null when the pointer is null. The
                /// size comes from the entry's ui_size_opt.
                /// </summary>
                public byte[] GetBinaryData(uint size) {
                    if (p_data != IntPtr.Zero) {
                        byte[] b = new byte[size];
                        Marshal.Copy(p_data, b, 0, (int)size);
                        return b;
                    } else { return null; }
                }
            };

            /// <summary>
            /// Marshalled from a pointer to an ANSI string. A null pointer leaves p_name null,
            /// which the loops in Callback use as their end-of-list test.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string    p_name;
            IntPtr p_uid;
            uint  ui_uid_len;
            uint  uid;
            KLVDataType     type;
            KLVUnifiedData  data;
            uint ui_size_opt;
            public IntPtr   p_next;

            internal KLVDataType Type { get { return type; } }
            internal KLVUnifiedData Data { get { return data; } }
            public KLVDataListEntry Next { get { return Init(p_next); } }
            /// <summary>
            /// Copies ui_uid_len key bytes out of native memory on every read.
            /// </summary>
            public byte[] ULKey { get { 
                byte[] b =  new byte[ui_uid_len];
                Marshal.Copy(p_uid, b, 0, (int)ui_uid_len);
                return b;
                }}
            public UInt32 UID { get { return uid; } }
            /// <summary>
            /// A zero pointer gives a sentinel whose name is null and whose type is -1. Walking
            /// Next past the last node therefore ends the Callback loops instead of dereferencing
            /// null.
            /// </summary>
            public static KLVDataListEntry Init(IntPtr ptrToEnt) {
                if (ptrToEnt == IntPtr.Zero) {
                    return new KLVDataListEntry { type = (KLVDataType)(-1) };
                }
                return (KLVDataListEntry) Marshal.PtrToStructure(ptrToEnt, typeof(KLVDataListEntry));
            }

            /// <summary>
            /// Reads ui_size_opt bytes through the union's pointer member.
            /// </summary>
            public byte[] BinaryData { get { return data.GetBinaryData(ui_size_opt); } }
        };

        /////// DATATYPES /////
        struct Plane {
            IntPtr data;
            int size;
            int width;
            int stride;
            int components;
            /// <summary>
            /// Copies size bytes from the native plane pointer into a new managed array on every
            /// read.
            /// </summary>
            public byte[] Data { get { 
                    byte[] ret = new byte[size];
                    Marshal.Copy(data, ret, 0, size);
                    return ret;
                }
            }
            public Bitmap Bitmap { get {
                    if (components ==3)
                        return new Bitmap(width, stride / components, stride, PixelFormat.Format24bppRgb, data);
                    else if (components == 1)
                        return new Bitmap(width, stride / components, stride, PixelFormat.Format8bppIndexed, data);
                    else return null;
                }
            }
        };
        /// <summary>
        /// Mirror of a native annotation event: its type, a pointer to an array of pointers to
        /// AnnotationStruct records, and the number of records.
        /// </summary>
        internal struct AnnotationEvent {
            private AnnotationEventType eventType;
            private IntPtr annotations;
            private int length;

            public static AnnotationEvent Init(IntPtr self) { return (AnnotationEvent)Marshal.PtrToStructure(self, typeof(AnnotationEvent)); }
            public int Length { get { return length; } }
            public AnnotationEventType Type { get { return eventType; } }

            /// <summary>
            /// Reads the idx-th pointer from that array at byte offset idx * IntPtr.Size, then
            /// marshals the record it points to; with 8-byte pointers, idx 2 reads at offset 16.
            /// Callers must keep idx below Length, and each access marshals the record afresh.
            /// </summary>
            public AnnotationStruct this[int idx] {
                get {
                    IntPtr dat  = IntPtr.Zero;
                    int ann  = (int) annotations;
                    IntPtr off = (IntPtr) ann + idx * IntPtr.Size;
                    dat = (IntPtr) Marshal.PtrToStructure(off, typeof(IntPtr));
                    return (AnnotationStruct)Marshal.PtrToStructure(dat , typeof(AnnotationStruct));
                }
            }
        };
        /// <summary>
        /// One annotation record: a pointer to its encoded data, its byte length, its type and its
        /// x, y position.
        /// </summary>
        internal struct AnnotationStruct {
            public IntPtr       data;
            public int          length;
            public AnnotationType   type;
            public int x;
            public int y;
        };

        /////// GENERAL //////
        private IntPtr avHandle;
        /// <summary>
        /// The delegate is kept in a field so it stays reachable, and is not collected, while
        /// native code can still call it. avLogCallback is held for the same reason.
        /// </summary>
        private av_callback avCallback;
        private av_log_callback avLogCallback;
        /// <summary>
        /// Receivers for each channel. Null means the channel was not requested, and the matching
        /// flag below was false when AVInit ran.
        /// </summary>
        private IDataReceiver raw_klv;
        private IParsedReceiver klv;
        private IDataReceiver audio;
        private IVideoReceiver video;
        private IVideoReceiver2 frameReady;
        private IAnnotationReceiver annot;
        private IMetadataReceiver meta;
        /// <summary>
        /// Non-null only while a state monitor thread should run; that thread exits once this field
        /// no longer refers to it.
        /// </summary>
        private StateMonitor mon;
        private Mixer annoMixer;
        private IStateReceiver stateReceiver;
        /// <summary>
        /// Created by Load for UDP sources only. While it is null, Record returns false and
        /// GetReplayBuffer returns null.
        /// </summary>
        private Recorder recorder = null;
        /// <summary>
        /// Length of the rolling replay buffer. The Recorder keeps ceil(value / 1000) block files
        /// of at least a second each, so the default 20000 set in init keeps 20.
        /// </summary>
        private long replayBufferLength = 0;
        /// <summary>
        /// Open while Record is active. The Recorder thread appends received datagrams to it under
        /// the player lock.
        /// </summary>
        private System.IO.FileStream recordingSink = null;
        private byte[] license;
        /// <summary>
        /// Channel flags captured by the parameterized init. The parameterless init reads them
        /// again when Load recreates the native instance.
        /// </summary>
        private bool bVid, bAud, bPKlv, bRKlv, bAnnot, bMeta, bFrameReady;


        /// <summary>
        /// Set only during Load's metadata caching pass. While it is set, parsed KLV and metadata
        /// are not delivered, and the callbacks stop playback once the pass is over.
        /// </summary>
        private bool bDoNotConveyMeta;

        /////// -END- ////////
        private Bitmap bmpToSend = null;

        /// <summary>
        /// Static, so every Player shares it. Recorder writes its block files here, and
        /// SetReplayBufferDir replaces it.
        /// </summary>
        static string replayBufferDir = System.IO.Path.GetTempPath();

        /// <summary>
        /// Creates the native instance from the stored license and flags, installs the log hook,
        /// and starts a state monitor if a StateReceiver is already set. This is why constructors
        /// assign StateReceiver before calling init. Load calls this again after Destroy to obtain
        /// a fresh handle.
        /// </summary>
        void init() {
            avCallback = this.Callback;

            // Each channel gets the shared Callback only when its flag is set, and null otherwise.
            // The license length is 0 when no license is given, and a zero handle means AVInit
            // refused the instance.
            avHandle = NativeMethods.AVInit(license, license!=null ? license.Length : 0, bVid ?avCallback : null, bAud ? avCallback : null, bPKlv ? avCallback : null, bRKlv ? avCallback : null, bAnnot? avCallback : null, bMeta ? avCallback : null, bFrameReady ? avCallback : null);

            avLogCallback = this.LogCallback;
            // The log hook is installed for every instance, whatever channels are enabled.
            NativeMethods.AvLogHookInit(avLogCallback);

            if (StateReceiver != null) {
                mon = new StateMonitor(this);
            }
            // mon is null here unless it was just created, because Destroy clears it before any
            // reinit.
            if (mon != null) mon.Start();

            replayBufferLength = 20000;
            recordingSink = null;
        }

        /// <summary>
        /// Stores the license bytes and channel flags, then creates the native instance. A zero
        /// handle afterwards is reported as a LicenseException.
        /// </summary>
        void init(byte[] lic, bool vid, bool aud, bool pklv, bool rklv, bool bAnnot, bool bMeta, bool bFrameReady) {
            this.license = lic;
            this.bVid = vid;
            this.bAud = aud;
            this.bPKlv = pklv;
            this.bRKlv = rklv;
            this.bAnnot = bAnnot;
            this.bMeta = bMeta;
            this.bFrameReady = bFrameReady;
            init();
            if (avHandle == IntPtr.Zero) {
                throw new LicenseException("License " + lic + " specifies an invalid or missing license!");
            }
        }

        public bool isLicenseExpired() {
            return NativeMethods.AVIsLicenseExpired();
        }

        /// <summary>
        /// Each constructor sets StateReceiver first so init can start the monitor. IVideoReceiver
        /// enables the video channel (full frames as bitmaps); IVideoReceiver2 enables the
        /// frame-ready channel (notification only). Every other channel is enabled exactly when its
        /// receiver is non-null, and the receivers are stored after init.
        /// </summary>
        public Player(License lic, IVideoReceiver vid, IStateReceiver sr = null)
        {
            StateReceiver = sr;
            // Video only; every other channel stays off.
            init(lic != null ? lic.Data : null, vid!=null, false, false, false, false, false, false);
            video = vid;
        }
        public Player(License lic, IVideoReceiver2 vid, IStateReceiver sr = null) {
            StateReceiver = sr;
            init(lic != null ? lic.Data : null, false, false, false, false, false, false, vid != null);
            frameReady = vid;
        }
        public Player(License lic, IVideoReceiver vid, IDataReceiver aud, IStateReceiver sr = null) : this(lic, vid, (IStateReceiver)null) {
            StateReceiver = sr;
            init(lic != null ? lic.Data : null, vid!=null, aud != null, false, false, false, false, false);
            video = vid;
            audio = aud;
        }
        public Player(License lic, IVideoReceiver2 vid, IDataReceiver aud, IStateReceiver sr = null) : this(lic, vid, (IStateReceiver)null) {
            StateReceiver = sr;
            init(lic != null ? lic.Data : null, false, aud != null, false, false, false, false, vid != null);
            frameReady = vid;
            audio = aud;
        }
        /// <summary>
        /// Parsed KLV goes to pklv through the AVCALL_DATA path, and raw KLV stays off.
        /// </summary>
        public Player(License lic, IVideoReceiver vid, IDataReceiver aud, IParsedReceiver pklv, IAnnotationReceiver ann = null, IStateReceiver sr = null) {
            StateReceiver = sr;
            init(lic != null ? lic.Data : null, vid!=null, aud != null, pklv != null, false, ann != null, false, false);
            video = vid;
            audio = aud;
            klv = pklv;
            this.annot = ann;
            this.meta = null;
        }
        public Player(License lic, IVideoReceiver2 vid, IDataReceiver aud, IParsedReceiver pklv, IAnnotationReceiver ann = null, IStateReceiver sr = null) {
            StateReceiver = sr;
            init(lic != null ? lic.Data : null, false, aud != null, pklv != null, false, ann != null, false, vid != null);
            frameReady = vid;
            audio = aud;
            klv = pklv;
            this.annot = ann;
            this.meta = null;
        }
        /// <summary>
        /// The metadata receiver's flag enables the AVCALL_METADATA channel.
        /// </summary>
        public Player(License lic, IVideoReceiver vid, IDataReceiver aud, IParsedReceiver pklv, IMetadataReceiver mr, IAnnotationReceiver ann = null, IStateReceiver sr = null) {
            StateReceiver = sr;
            init(lic != null ? lic.Data : null, vid!=null, aud != null, pklv != null, false, ann != null, mr != null, false);
            video = vid;
            audio = aud;
            klv = pklv;
            this.annot = ann;
            this.meta = mr;
        }
        public Player(License lic, IVideoReceiver2 vid, IDataReceiver aud, IParsedReceiver pklv, IMetadataReceiver mr, IAnnotationReceiver ann = null, IStateReceiver sr = null) {
            StateReceiver = sr;
            init(lic != null ? lic.Data : null, false, aud != null, pklv != null, false, ann != null, mr != null, vid != null);
            frameReady = vid;
            audio = aud;
            klv = pklv;
            this.annot = ann;
            this.meta = mr;
        }
        /// <summary>
        /// Raw KLV variant: rklv receives unparsed bytes, and parsed KLV stays off.
        /// </summary>
        public Player(License lic, IVideoReceiver vid, IDataReceiver aud, IDataReceiver rklv, IAnnotationReceiver ann, IStateReceiver sr = null) {
            StateReceiver = sr;
            init(lic!=null ? lic.Data : null, vid!=null, aud != null, false, rklv != null, ann != null, false, false);
            video = vid;
            audio = aud;
            this.annot = ann;
            raw_klv = rklv;
            this.meta = null;

        }
        public Player(License lic, IVideoReceiver2 vid, IDataReceiver aud, IDataReceiver rklv, IAnnotationReceiver ann, IStateReceiver sr = null) {
            StateReceiver = sr;
            init(lic!=null ? lic.Data : null, false, aud != null, false, rklv != null, ann != null, false, vid != null);
            frameReady = vid;
            audio = aud;
            this.annot = ann;
            raw_klv = rklv;
            this.meta = null;

        }
        public Player(License lic, IVideoReceiver vid, IDataReceiver aud, IDataReceiver rklv, IMetadataReceiver mr, IAnnotationReceiver ann, IStateReceiver sr = null) {
            StateReceiver = sr;
            init(lic != null ? lic.Data : null, vid!=null, aud != null, false, rklv != null, ann != null, mr != null, false);
            video = vid;
            audio = aud;
            this.annot = ann;
            raw_klv = rklv;
            this.meta = mr;

        }
        public Player(License lic, IVideoReceiver2 vid, IDataReceiver aud, IDataReceiver rklv, IMetadataReceiver mr, IAnnotationReceiver ann, IStateReceiver sr = null) {
            StateReceiver = sr;
            init(lic != null ? lic.Data : null, false, aud != null, false, rklv != null, ann != null, mr != null, vid != null);
            frameReady = vid;
            audio = aud;
            this.annot = ann;
            raw_klv = rklv;
            this.meta = mr;

        }

        /// <summary>
        /// The finalizer destroys the native instance only while it is still loaded and not already
        /// destroyed.
        /// </summary>
        ~Player() {
            if (Loaded && !Destroyed)
                Destroy();
        }
        #region Trickplay
        /// <summary>
        /// Trickplay settings live in the native instance. Load reads them before recreating that
        /// instance and writes them back afterwards.
        /// </summary>
        public void SetTrickplayEnabled(bool e) { NativeMethods.AVSetTrickplayEnabled(avHandle, e); }
        public bool IsTrickplayEnabled() { return NativeMethods.AVIsTrickplayEnabled(avHandle); }
        public void SetTrickplayBufferSize(long s) { NativeMethods.AVSetTrickplayBufferSize(avHandle, s); }
        #endregion
        #region Mix Out of Assembly
        /// <summary>
        /// Exposes the native handle to nested types such as the Mixer's descriptors.
        /// </summary>
        internal IntPtr Handle { get { return avHandle; } }
        #endregion

        #region State Machine
        public IStateReceiver StateReceiver { get { return stateReceiver; } set { stateReceiver = value; } }
        #endregion
                
        #region Annotations
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public Mixer AnnotationMixer {
            get {
                if (annoMixer != null)
                    return annoMixer;
                return annoMixer = new Mixer(this);
            }
        }

        /// <summary>
        /// Encodes annotation shapes as CGM byte data and hands them to the native player. The
        /// native side returns a handle per annotation group, which is wrapped in a CGMDescriptor.
        /// Shape factories return object, and CreateAnnotation casts the shapes back, so callers
        /// never name the private shape classes.
        /// </summary>
        public /* friend class */ class Mixer {
            public Player origin;

            [DllImport("user32.dll")]
            static extern IntPtr GetDC(IntPtr hWnd);

            [DllImport("user32.dll")]
            static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

            /// <summary>
            /// Descriptor for one native annotation group. It keeps the owning Mixer, the native
            /// annotation handle and the shapes last sent, and forwards move, modify and delete
            /// calls with the owner player's handle.
            /// </summary>
            class CGMDescriptorIntern : CGMDescriptor {
                private Mixer owner;
                private LinkedList<Annotation> annotations;
                public CGMDescriptorIntern(Mixer own, IntPtr avh) {
                    Owner = own;
                    Handle = avh;
                    Annotations = new LinkedList<Annotation>();
                }
                public virtual Mixer Owner { get { return owner; } set { owner = value; } }
                #region CGM
                public virtual LinkedList<Annotation> Annotations { get { return annotations; } protected set { annotations = value; } }


                #endregion
                #region Metadata Extensions
                /// <summary>
                /// hereafter is passed through as the native subseq flag.
                /// </summary>
                public override void Move(int x, int y, bool hereafter) {
                    NativeMethods.AVMoveAnnotation(Owner.Player.Handle, Handle, x, y, hereafter);
                }
                /// <summary>
                /// Replaces the stored shape list with the given objects, re-encodes all of them,
                /// and sends the complete data to the native annotation. subsafter is passed
                /// through unchanged.
                /// </summary>
                public override void Modify(object[] shapes, bool subsafter) {
                    Annotations = new LinkedList<Annotation>();
                    foreach (object o in shapes) {
                        Annotations.AddLast(o as Annotation);
                    }

                    byte[] dat = Annotation.CreateMetafileData(Annotations.ToArray<Annotation>());
                    NativeMethods.AVModifyAnnotation(Owner.Player.Handle, this.Handle, dat, dat.Length, subsafter);
                }
                public override void Delete(bool globally) {
                    NativeMethods.AVDeleteAnnotation(Owner.Player.Handle, this.Handle, globally);
                }
                #endregion
            };

            /// <summary>
            /// Polyline or polygon held as parallel x and y coordinate arrays, which must have the
            /// same length.
            /// </summary>
            class CGMPoly : Annotation {
                private CGMPolyType polyType;
                private int[] x;
                private int[] y;
                public CGMPoly(CGMPolyType type, int[] x, int[] y) : base(CGMLineStyle.SOLID, CGMFillStyle.EMPTY, CGMHatchStyle.NONE) {
                    Type = type;
                    XPTS = x;
                    YPTS = y;
                }
                protected override StrokeType StrokeType {
                    get {
                        return StrokeType.EDGE;
                    }
                }
                public virtual CGMPolyType Type { get { return polyType; } set { polyType = value; } }
                public virtual int[] XPTS { get { return x; } set { x = value; } }
                public virtual int[] YPTS { get { return y; } set { y = value; } }
                /// <summary>
                /// Interleaves the coordinates as x0, y0, x1, y1, and so on; three vertices give a
                /// six-int array. Fill style and edge visibility are emitted only for polygons,
                /// fill colour only when something is filled, and the geometry element id is 7 for
                /// a polygon and 1 for a polyline.
                /// </summary>
                public override byte[] Data {
                    get {
                        int[] pts = new int[XPTS.Length * 2];
                        for (int i = 0; i < XPTS.Length; i++) {
                            pts[i * 2] = XPTS[i];
                            pts[i * 2 + 1] = YPTS[i];
                        }

                        byte[] FS = Type == CGMPolyType.CGM_POLYGON ? FillStyle.Data() : new byte[0];
                        byte[] HS = HatchStyle.Data();
                        // The NONE and EMPTY fill styles emit no fill colour bytes.
                        byte[] color = FillStyle == CGMFillStyle.NONE || FillStyle == CGMFillStyle.EMPTY ? new byte[0] : FillColor.Data(CGMColorExtension.CGMColorType.FILL);
                        byte[] AUX = AuxiliaryColor.AuxiliaryData();
                        byte[] edgetype = Type == CGMPolyType.CGM_POLYGON ? EdgeVisible.Data() : new byte[0];
                        byte[] ST = StrokeTypeExtension.Data(this.StrokeType, StrokeStyle, StrokeWidth, StrokeColor);
                        byte[] vdc = Type == CGMPolyType.CGM_POLYGON ? EmitVDC(4, 7, pts) : EmitVDC(4, 1, pts);
                        // Parts are concatenated in a fixed order: fill style, hatch, fill colour,
                        // auxiliary colour, edge visibility, stroke, then geometry.
                        return EmitConcatenated(FS, HS, color, AUX, edgetype, ST, vdc);

                    }
                }
            }
            /// <summary>
            /// Axis-aligned rectangle stored as two corners.
            /// </summary>
            class CGMRectangle : Annotation {
                int x1, y1, x2, y2;
                public CGMRectangle(int x1, int y1, int x2, int y2) : base(CGMLineStyle.SOLID, CGMFillStyle.EMPTY, CGMHatchStyle.NONE) {
                    this.x1 = x1; this.y1 = y1; this.x2 = x2; this.y2 = y2;
                }
                protected override StrokeType StrokeType {
                    get {
                        return StrokeType.EDGE;
                    }
                }

                /// <summary>
                /// Converts between corner form and position plus size. Corners (10,20) and (50,80)
                /// give X 10, Y 20, width 40 and height 60; setting a Rectangle does the reverse.
                /// </summary>
                public System.Drawing.Rectangle Region {
                    get { return new Rectangle(x1, y1, x2 - x1, y2 - y1); }
                    set {
                        x1 = value.X; y1 = value.Y; x2 = value.X + value.Width; y2 = value.Y + value.Height;
                    }
                }
                public override byte[] Data {
                    get {
                        byte[] FS = FillStyle.Data();
                        byte[] HS = HatchStyle.Data();
                        byte[] color = FillStyle == CGMFillStyle.NONE || FillStyle == CGMFillStyle.EMPTY?new byte[0]:FillColor.Data(CGMColorExtension.CGMColorType.FILL);
                        byte[] AUX = AuxiliaryColor.AuxiliaryData();
                        byte[] edgetype = EdgeVisible.Data();
                        byte[] ST = StrokeTypeExtension.Data(this.StrokeType, StrokeStyle, StrokeWidth, StrokeColor);
                        // Both corners form the geometry element.
                        byte[] vdc = EmitVDC(4, 11, x1, y1, x2, y2);
                        return EmitConcatenated(FS, HS, color, AUX, edgetype, ST, vdc);
                    }
                }
            }
            /// <summary>
            /// Circle stored as a centre and a radius.
            /// </summary>
            class CGMCircle : Annotation {
                int x, y, radius;
                public CGMCircle(int x, int y, int r) : base(CGMLineStyle.SOLID, CGMFillStyle.EMPTY, CGMHatchStyle.NONE) { Center = new Point(x, y); Radius = r; }
                protected override StrokeType StrokeType {
                    get {
                        return StrokeType.EDGE;
                    }
                }

                public Point Center { get { return new Point(x, y); } set { x = value.X; y = value.Y; } }
                public int Radius { get { return radius; } set { radius = value; } }
                public override byte[] Data {
                    get {
                        byte[] FS = FillStyle.Data();
                        byte[] HS = HatchStyle.Data();
                        byte[] color = FillStyle == CGMFillStyle.NONE || FillStyle == CGMFillStyle.EMPTY ? new byte[0] : FillColor.Data(CGMColorExtension.CGMColorType.FILL);
                        byte[] AUX = AuxiliaryColor.AuxiliaryData();                        
                        byte[] edgetype = EdgeVisible.Data();
                        byte[] ST = StrokeTypeExtension.Data(this.StrokeType, StrokeStyle, StrokeWidth, StrokeColor);
                        // Geometry is centre x, centre y, then the radius.
                        byte[] vdc = EmitVDC(4, 12, new int[] { Center.X, Center.Y, Radius });
                        return EmitConcatenated(FS, HS, color, AUX, edgetype, ST, vdc);
                    }
                }
            }

            /// <summary>
            /// Holds an arc's start and end points and how the arc is closed. It is not an
            /// Annotation itself; the arc shapes attach it.
            /// </summary>
            class CGMArc {
                private int sX, sY, eX, eY;
                private CGMArcCloseType type;

                public CGMArc(int startX, int startY, int endX, int endY, CGMArcCloseType type) { StartArc = new Point(startX, startY); EndArc = new Point(endX, endY); Type = type; }
                public Point StartArc { get { return new Point(sX, sY); } set { sX = value.X; sY = value.Y; } }
                public Point EndArc { get { return new Point(eX, eY); } set { eX = value.X; eY = value.Y; } }
                public CGMArcCloseType Type { get { return type; } set { type = value; } }
            }
            /// <summary>
            /// Circle subclass that draws only the arc between two points. An OPEN arc is stroked
            /// as a line, and every other close type as an edge.
            /// </summary>
            class CGMCircularArc : CGMCircle {
                private CGMArc arc;

                public CGMCircularArc(int x, int y, int r, int startX, int startY, int endX, int endY, CGMArcCloseType type) : base(x, y, r) { Arc = new CGMArc(startX, startY, endX, endY, type); }
                protected override StrokeType StrokeType {
                    get {
                        return Arc.Type == CGMArcCloseType.OPEN ? StrokeType.LINE : StrokeType.EDGE;
                    }
                }
                public CGMArc Arc { get { return arc; } set { arc = value; } }

                /// <summary>
                /// Geometry starts as the centre, the radius and both arc points. Any close type
                /// other than NONE switches the element id from 15 to 16 and appends the close type
                /// as an eighth value. An OPEN arc also drops fill style, hatch, fill colour and
                /// edge visibility, leaving only stroke and geometry. No auxiliary colour is
                /// emitted here.
                /// </summary>
                public override byte[] Data {
                    get {
                        int type = 15;
                        LinkedList<int> data = new LinkedList<int>(new int[] {
                            Center.X, Center.Y, Radius, Arc.StartArc.X, Arc.StartArc.Y, Arc.EndArc.X, Arc.EndArc.Y
                        });

                        byte[] FS = FillStyle.Data();
                        byte[] HS = HatchStyle.Data();
                        byte[] color = FillStyle == CGMFillStyle.NONE || FillStyle == CGMFillStyle.EMPTY ? new byte[0] : FillColor.Data(CGMColorExtension.CGMColorType.FILL);
                        byte[] edgetype = EdgeVisible.Data();
                        byte[] ST = StrokeTypeExtension.Data(this.StrokeType, StrokeStyle, StrokeWidth, StrokeColor);

                        if (Arc.Type != CGMArcCloseType.NONE) {
                            type = 16;
                            data.AddLast((int)Arc.Type);
                        }

                        if (Arc.Type == CGMArcCloseType.OPEN) {
                            edgetype = HS = color = FS = new byte[0];
                        }

                        byte[] vdc = EmitVDC(4, type, data.ToArray());
                        return EmitConcatenated(FS, HS, color, edgetype, ST, vdc);
                    }
                }
            }

            /// <summary>
            /// Ellipse given by its centre and two further points.
            /// </summary>
            class CGMEllipse : Annotation {
                private int x, y, end1X, end1Y, end2X, end2Y;
                public CGMEllipse(int cX, int cY, int e1X, int e1Y, int e2X, int e2Y) : base(CGMLineStyle.SOLID, CGMFillStyle.EMPTY, CGMHatchStyle.NONE) {
                    Center = new Point(cX, cY);
                    End1 = new Point(e1X, e1Y);
                    End2 = new Point(e2X, e2Y);
                }
                protected override StrokeType StrokeType {
                    get {
                        return StrokeType.EDGE;
                    }
                }
                public Point Center { get { return new Point(x, y); } set { x = value.X; y = value.Y; } }
                public Point End1 { get { return new Point(end1X, end1Y); } set { end1X = value.X; end1Y = value.Y; } }
                public Point End2 { get { return new Point(end2X, end2Y); } set { end2X = value.X; end2Y = value.Y; } }

                public override byte[] Data {
                    get {
                        byte[] FS = FillStyle.Data();
                        byte[] HS = HatchStyle.Data();
                        byte[] color = FillStyle == CGMFillStyle.NONE || FillStyle == CGMFillStyle.EMPTY ? new byte[0] : FillColor.Data(CGMColorExtension.CGMColorType.FILL);
                        byte[] AUX = AuxiliaryColor.AuxiliaryData();
                        byte[] edgetype = EdgeVisible.Data();
                        byte[] ST = StrokeTypeExtension.Data(this.StrokeType, StrokeStyle, StrokeWidth, StrokeColor);
                        
                        // Geometry is the centre followed by both end points, six values in all.
                        byte[] vdc = EmitVDC(4, 17, new int[] { Center.X, Center.Y, End1.X, End1.Y, End2.X, End2.Y });
                        return EmitConcatenated(FS, HS, color, AUX, edgetype, ST, vdc);
                    }
                }
            }
            /// <summary>
            /// Ellipse subclass limited to the arc between a start point and an end point.
            /// </summary>
            class CGMEllipticalArc : CGMEllipse {
                private CGMArc arc;
                public CGMEllipticalArc(int cX, int cY, int e1X, int e1Y, int e2X, int e2Y, int startX, int startY, int endX, int endY, CGMArcCloseType type)
                    : base(cX, cY, e1X, e1Y, e2X, e2Y) {
                    Arc = new CGMArc(startX, startY, endX, endY, type);
                }
                protected override StrokeType StrokeType {
                    get {
                        return Arc.Type == CGMArcCloseType.OPEN ? StrokeType.LINE: StrokeType.EDGE;
                    }
                }
                public CGMArc Arc { get { return arc; } set { arc = value; } }

                /// <summary>
                /// Same scheme as the circular arc, with ten values: centre, end points and arc
                /// points. A close type other than NONE switches the id from 18 to 19 and appends
                /// the close type, and OPEN drops every fill-related part.
                /// </summary>
                public override byte[] Data {
                    get {
                        int type = 18;
                        LinkedList<int> dat = new LinkedList<int>(new int[] { Center.X, Center.Y, End1.X, End1.Y, End2.X, End2.Y,
                            Arc.StartArc.X, Arc.StartArc.Y, Arc.EndArc.X, Arc.EndArc.Y });

                        byte[] FS = FillStyle.Data();
                        byte[] HS = HatchStyle.Data();
                        byte[] color = FillStyle == CGMFillStyle.NONE || FillStyle == CGMFillStyle.EMPTY ? new byte[0] : FillColor.Data(CGMColorExtension.CGMColorType.FILL);
                        byte[] edgetype = EdgeVisible.Data();
                        byte[] ST = StrokeTypeExtension.Data(this.StrokeType, StrokeStyle, StrokeWidth, StrokeColor);

                        if (Arc.Type != CGMArcCloseType.NONE) {
                            type = 19;
                            dat.AddLast((int)Arc.Type);
                        }

                        if (Arc.Type == CGMArcCloseType.OPEN) {
                            edgetype = HS = color = FS = new byte[0];
                        }

                        byte[] vdc = EmitVDC(4, type, dat.ToArray());
                        return EmitConcatenated(FS, HS, color, edgetype, ST, vdc);
                    }
                }
            }

            /// <summary>
            /// Text annotation placed at a point, with a font, a text colour and an optional
            /// bounding rectangle.
            /// </summary>
            class CGMText : Annotation {
                string text;
                System.Drawing.Font font;
                Point location;
                CGMRectangle bounds;
                public CGMText(string text, System.Drawing.Font fnt, Point loc, System.Drawing.Color tc, CGMRectangle bndBox) : base(CGMLineStyle.SOLID, CGMFillStyle.EMPTY, CGMHatchStyle.NONE) {
                    Text = text;
                    Font = fnt;
                    Location = loc;
                    this.TextColor = tc;
                    Bounds = bndBox;
                }

                public Point Location { get { return location; } set { location = value; } }
                public string Text { get { return text; } set { text = value; } }
                public System.Drawing.Font Font { get { return font; } set { font = value; } }
                public CGMRectangle Bounds { get { return bounds; } set { bounds = value; } }
                protected override StrokeType StrokeType {
                    get {
                        return AvDLL.StrokeType.EDGE;
                    }
                }
                /// <summary>
                /// Emits fill style, then fill colour unless the fill is EMPTY, then the bounding
                /// rectangle's own encoding when present. After that come fixed orientation values,
                /// the font list, the text colour, the auxiliary colour, the font size truncated to
                /// whole units, and finally the text element.
                /// </summary>
                public override byte[] Data {
                    get {
                        byte[] FS = FillStyle.Data();
                        byte[] FC = new byte[0];
                        if (FillStyle != CGMFillStyle.EMPTY) FC = FillColor.Data(CGMColorExtension.CGMColorType.FILL);

                        byte[] BND = new byte[0];
                        if (Bounds != null)
                            BND = Bounds.Data;

                        byte[] VDCEXT = EmitVDC(5, 16, 0, 1, -1, 0);
                        byte[] FONTLIST = Font.Data(defaultFonts);
                        byte[] TC = TextColor.Data(CGMColorExtension.CGMColorType.TEXT);
                        byte[] AUX = AuxiliaryColor.AuxiliaryData();
                        byte[] FONTSIZE = EmitVDC(5, 15, (int) Font.Size);

                        byte[] txt = EmitStringAsBytes(Text);
                        // The text element holds the location, a constant 1, a length byte and the
                        // string bytes. One zero byte is added when the string length is even, so
                        // the length byte plus text comes out even: two text bytes plus the length
                        // byte make three, padded to four. The length is cast to one byte, so only
                        // lengths up to 255 fit.
                        byte[] TXT = EmitConcatenated(EmitSignature(4, 4, Text.Length + 7),
                            EmitAsVDCElement(Location.X), EmitAsVDCElement(Location.Y), EmitAsVDCElement(1),
                            new byte[] { (byte)txt.Length}, txt, ((txt.Length % 2) != 0) ? new byte[0] : new byte[] {0} );
                        return EmitConcatenated(FS, FC, BND, VDCEXT, FONTLIST, TC, AUX, FONTSIZE, TXT);
                    }
                }
            }

            
            /// <summary>
            /// The parameterless constructor always throws; a Mixer must be bound to a Player
            /// through the internal constructor.
            /// </summary>
            protected Mixer() {
                throw new Exception("Invalid constructor!");
            }
            internal Mixer(Player owner) {
                Player = owner;
            }


            public Player Player { get { return origin; } set { origin = value; } }

            /// <summary>
            /// Every shape must be an Annotation produced by the factory methods below, or the cast
            /// throws InvalidCastException. All shapes are encoded into one block, created natively
            /// at offset off, and the returned native handle is wrapped in a new descriptor.
            /// </summary>
            public CGMDescriptor CreateAnnotation(object[] shapes, Point off) {
                Annotation[] an = new Annotation[shapes.Length];
                for (int i = 0; i < shapes.Length; i++) an[i] = (Annotation)shapes[i];
                byte[] dat = Annotation.CreateMetafileData(an);
                return new CGMDescriptorIntern(this, NativeMethods.AVCreateAnnotation(Player.Handle, dat, dat.Length, off.X, off.Y));
            }


            /// <summary>
            /// The factories apply stroke and fill settings to a new shape and return it as object,
            /// ready for CreateAnnotation or CGMDescriptor.Modify.
            /// </summary>
            public static object CreateCircle(Point center, int radius, Color edgec, Color fillc, int edgew = 1, CGMLineStyle edge= CGMLineStyle.SOLID, CGMFillStyle fill= CGMFillStyle.EMPTY, CGMHatchStyle hatch = CGMHatchStyle.NONE) {
                Annotation ann = new CGMCircle(center.X, center.Y, radius);
                ann.StrokeColor = edgec;
                ann.FillColor = fillc;
                ann.FillStyle = fill;
                ann.StrokeWidth = edgew;
                ann.StrokeStyle = edge;
                ann.HatchStyle = hatch;
                return ann;
            }
            /// <summary>
            /// The second corner is offset plus dim: offset (10,20) with size (30,40) gives corners
            /// (10,20) and (40,60).
            /// </summary>
            public static object CreateRectangle(Point offset, Size dim, Color edgec, Color fillc, int edgew = 1, CGMLineStyle edge = CGMLineStyle.SOLID, CGMFillStyle fill = CGMFillStyle.EMPTY, CGMHatchStyle hatch = CGMHatchStyle.NONE) {
                Annotation ann = new CGMRectangle(offset.X, offset.Y, offset.X + dim.Width, offset.Y + dim.Height);
                ann.StrokeColor = edgec;
                ann.FillColor = fillc;
                ann.FillStyle = fill;
                ann.StrokeWidth = edgew;
                ann.StrokeStyle = edge;
                ann.HatchStyle = hatch;
                return ann;
            }
            /// <summary>
            /// Polylines take no fill settings; only stroke colour, width and style are set.
            /// </summary>
            public static object CreatePolyline(Point[] vertices, Color linec, int linew= 1, CGMLineStyle line= CGMLineStyle.SOLID) {
                Annotation ann = (Annotation)CreatePoly(CGMPolyType.CGM_POLYLINE, vertices);
                ann.StrokeColor = linec;
                ann.StrokeWidth = linew;
                ann.StrokeStyle = line;
                return ann;
            }
            public static object CreatePolygon(Point[] vertices, Color edgec, Color fillc, int edgew= 1, CGMLineStyle edge= CGMLineStyle.SOLID, CGMFillStyle fill= CGMFillStyle.EMPTY, CGMHatchStyle hatch= CGMHatchStyle.NONE) {
                Annotation ann = (Annotation) CreatePoly(CGMPolyType.CGM_POLYGON, vertices);
                ann.FillColor = fillc;
                ann.StrokeColor = edgec;
                ann.StrokeWidth = edgew;
                ann.StrokeStyle = edge;
                ann.FillStyle = fill;
                ann.HatchStyle = hatch;
                return ann;
            }
            /// <summary>
            /// Splits the points into separate x and y arrays for CGMPoly.
            /// </summary>
            static object CreatePoly(CGMPolyType type, Point[] vertices) {
                int[] x = new int[vertices.Length];
                int[] y = new int[vertices.Length];
                for (int i = 0; i < vertices.Length; i++) {
                    x[i] = vertices[i].X;
                    y[i] = vertices[i].Y;
                }
                return new CGMPoly(type, x, y);
            }
            /// <summary>
            /// Arc points are offsets from the centre: centre (100,100) with ax1 (50,0) and ax2
            /// (0,50) gives start (150,100) and end (100,150).
            /// </summary>
            public static object CreateCircularArc(Point center, int r, Size ax1, Size ax2, System.Drawing.Color linec, System.Drawing.Color fillc, CGMArcCloseType type = CGMArcCloseType.OPEN, int linew = 1, CGMLineStyle line = CGMLineStyle.SOLID, CGMFillStyle fill = CGMFillStyle.EMPTY, CGMHatchStyle hatch = CGMHatchStyle.NONE)
            {
                Annotation ann = new CGMCircularArc(center.X, center.Y, r, center.X + ax1.Width, center.Y + ax1.Height, center.X + ax2.Width, center.Y + ax2.Height, type);
                ann.StrokeColor = linec;
                ann.FillColor = fillc;
                ann.FillStyle = fill;
                ann.StrokeStyle = line;
                ann.StrokeWidth = linew;

                return ann;
            }
            public static object CreateEllipticalArc(Point center, Size bound, Size ax1, Size ax2, System.Drawing.Color linec, System.Drawing.Color fillc, CGMArcCloseType type = CGMArcCloseType.OPEN, int linew = 1, CGMLineStyle line = CGMLineStyle.SOLID, CGMFillStyle fill = CGMFillStyle.EMPTY, CGMHatchStyle hatch = CGMHatchStyle.NONE)
            {
                // The end points are the centre minus and plus bound: centre (100,100) with bound
                // (40,20) gives (60,80) and (140,120). The arc points are the centre plus ax1 and
                // plus ax2.
                Annotation ann = new CGMEllipticalArc(center.X, center.Y, center.X - bound.Width, center.Y - bound.Height, center.X + bound.Width, center.Y + bound.Height,
                    center.X + ax1.Width, center.Y + ax1.Height, center.X + ax2.Width, center.Y + ax2.Height, type);
                ann.StrokeColor = linec;
                ann.FillColor = fillc;
                ann.FillStyle = fill;
                ann.StrokeStyle = line;
                ann.StrokeWidth = linew;
                return ann;
            }
            /// <summary>
            /// rect is used only when it is a rectangle from CreateRectangle. Anything else is
            /// ignored, and no box is drawn.
            /// </summary>
            public static object CreateText(string text, System.Drawing.Font font, Point pt, Color tc, object rect=null) {
                CGMRectangle rec = rect!=null && rect is CGMRectangle ? rect as CGMRectangle : null;
                if (rec != null) {
                    Size s = System.Windows.Forms.TextRenderer.MeasureText(text, font);
                    // Resizes the box around the measured text. The left edge is pt.X minus the
                    // stroke width, the top is pt.Y minus the font size minus half the stroke, the
                    // width is the measured width plus twice the stroke, and the height is the
                    // font's line height. With pt (100,50), size 12, stroke 2, measured width 60
                    // and line height 19, the box is (98, 37, 64, 19).
                    rec.Region = new Rectangle(pt.X - rec.StrokeWidth, pt.Y - (int) font.Size - rec.StrokeWidth / 2, s.Width + rec.StrokeWidth * 2, font.Height);
                }
                Annotation txt = new CGMText(text, font, pt, tc, rec);
                return txt;
            }
            /// <summary>
            /// Native annotation calls; data arrays are passed as pointers together with their
            /// length.
            /// </summary>
            private class NativeMethods {
                [DllImport("AvDLL.dll")] public static extern IntPtr AVCreateAnnotation(IntPtr avh, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int datalen, int x, int y);
                [DllImport("AvDLL.dll")] public static extern void AVDeleteAnnotation(IntPtr avh, IntPtr annot, bool bEntirely);
                [DllImport("AvDLL.dll")] public static extern void AVMoveAnnotation(IntPtr avh, IntPtr annot, int x, int y, bool subseq);
                [DllImport("AvDLL.dll")] public static extern void AVModifyAnnotation(IntPtr avh, IntPtr annot, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int datalen, bool subseq);
            };
            private enum CGMPolyType { CGM_POLYLINE, CGM_POLYGON };
        };
        #endregion
        /// <summary>
        /// Under the player lock, clears the monitor and recorder references so their threads exit
        /// at their next check. An open recording file is closed and the replay length reset to 0.
        /// Finally the native instance is destroyed and the handle zeroed, which makes Destroyed
        /// true and State report unloaded.
        /// </summary>
        public void Destroy() {
            lock(this) {
                if (mon != null) mon = null;
                if (recordingSink != null) {
                    recordingSink.Close();
                    recordingSink = null;
                    replayBufferLength = 0;
                }
                if (recorder != null) recorder = null;
                NativeMethods.AVDestroy(avHandle);
                avHandle = IntPtr.Zero;

            }
        }
        /// <summary>
        /// Loads a URL or file into the native player. An already loaded player is destroyed and
        /// recreated first, with its trickplay settings carried over, so the handle changes. On
        /// success Load may start a Recorder, may run a silent metadata caching pass, hooks
        /// annotations, and allocates a frame-sized bitmap.
        /// </summary>
        public bool Load(string loc, bool bCacheMetaIfAvail=false, bool separateKLVProcessor = false, int timeout=5000) {
            if (Loaded) {
                // Read before Destroy, because these values live in the native instance being
                // discarded.
                bool trickplay = IsTrickplayEnabled();
                long trickBufSize = NativeMethods.AVGetTrickplayBufferSize(avHandle);
                Destroy();
                // Reuses the stored license and flags to produce a new handle.
                init();
                SetTrickplayEnabled(trickplay);
                SetTrickplayBufferSize(trickBufSize);
            } else if (mon == null)
                init();
            // Attempt to load the file
            bool b = NativeMethods.AVLoad(avHandle, loc, separateKLVProcessor, timeout);
            if (b) {
                // Check to see if this is a recordable stream
                if (Regex.IsMatch(loc, @"udp\:\/\/([\d\.]+)?\:\d+")) {
                    try {
                        // If setting up the socket throws a SocketException, recorder stays null
                        // and Record reports recording as unavailable.
                        recorder = new Recorder(this, loc);
                        recorder.Start();
                    } catch (SocketException e) { Console.WriteLine("Failed to begin recorder, recording unavailable. Message: "+e.Message); recorder = null;  }
                }



                // Check to see if the stream has any tracks
                bool containsPAYLOAD = false;
                // containsPAYLOAD ends up true whenever the track list is non-empty.
                foreach (ITrackInfo ti in TrackInfo) {
                    TrackType type = ti.Type;
                    containsPAYLOAD = true;
                }
                // The caching pass detaches the video, audio, raw KLV and metadata hooks, keeping
                // the previous delegates, and plays with bDoNotConveyMeta set. The parsed KLV hook
                // stays attached, and its handler stops playback once the wanted items appear or
                // the position limit is reached. The loop spins until Stopped, then the old hooks
                // are restored.
                if (containsPAYLOAD && bCacheMetaIfAvail) {
                    // Run the stream forward several KLV packets, caching metadata
                    // Don't actually render...
                    bDoNotConveyMeta = true;
                    av_callback oldVid = NativeMethods.AVHookInit(avHandle, AvCallTypes.AVCALL_VIDEO, null);
                    av_callback oldAud = NativeMethods.AVHookInit(avHandle, AvCallTypes.AVCALL_AUDIO, null);
                    av_callback oldRaw = NativeMethods.AVHookInit(avHandle, AvCallTypes.AVCALL_DATA_RAW, null);
                    av_callback oldMeta = NativeMethods.AVHookInit(avHandle, AvCallTypes.AVCALL_METADATA, null);
                    Play();
                    while (!Stopped) ;
                    NativeMethods.AVHookInit(avHandle, AvCallTypes.AVCALL_VIDEO, oldVid);
                    NativeMethods.AVHookInit(avHandle, AvCallTypes.AVCALL_AUDIO, oldAud);
                    NativeMethods.AVHookInit(avHandle, AvCallTypes.AVCALL_DATA_RAW, oldRaw);
                    NativeMethods.AVHookInit(avHandle, AvCallTypes.AVCALL_METADATA, oldMeta);
                }
                
                // The annotation hook is installed only after loading and only when an annotation
                // receiver was given, so Callback's annotation path always has a receiver.
                if (bAnnot) {
                    NativeMethods.AVHookInit(avHandle, AvCallTypes.AVCALL_ANNOTATION, avCallback);
                }
                if (b) {
                    // Sized from the loaded video's dimensions.
                    bmpToSend = new Bitmap(VideoInfo.Width, VideoInfo.Height, PixelFormat.Format24bppRgb);
                }
            }
            return b;
        }
        /// <summary>
        /// Loads from another player's native instance; Duplicate uses this. A new state monitor is
        /// started when a receiver is set.
        /// </summary>
        internal bool Load(Player who) {
            bool b = NativeMethods.AVLoadFromPrior(avHandle, who.avHandle);
            if (b) {
                bmpToSend = new Bitmap(VideoInfo.Width, VideoInfo.Height, PixelFormat.Format24bppRgb);
            }
            if (StateReceiver != null) {
                mon = new StateMonitor(this);
                mon.StateReceiver = StateReceiver;
                mon.Start();
            }

            return b;
        }
        /// <summary>
        /// Creates a new Avideo instance in sync with the parent duplicated from, intended uses are for recursive processing of streams and files
        /// </summary>
        /// <param name="vid">Video will be received as format RGB 24-bppixel bitmaps, no timecode info is provided.</param>
        /// <param name="aud">Audio will be received as raw data, no timecode info is provided.</param>
        /// <param name="rklv">Raw KLV will be received as unparsed data.</param>
        /// <param name="ann">Annotations will be received as output from CreateAnnotations</param>
        /// <param name="sr">StateReceivers receive the current playback state of the underlying stream.</param>
        public Player Duplicate(IVideoReceiver vid, IDataReceiver aud = null, IDataReceiver rklv = null, IAnnotationReceiver ann = null, IStateReceiver sr = null) {
            // Only a loaded player can be duplicated. The copy reuses this player's license bytes,
            // and null is returned if its load fails.
            if (Loaded) {
                Player p = new Player(new License(license), vid, aud, rklv, ann, sr);
                if (p.Load(this))
                    return p;
            }
            return null;
        }
        /// <summary>
        /// Destroyed only checks for a zero handle, while Loaded also asks the native side.
        /// </summary>
        public bool Destroyed { get { return avHandle == IntPtr.Zero; } }
        public bool Loaded { get { return avHandle != IntPtr.Zero && NativeMethods.AVLoaded(avHandle); } }
        /// <summary>
        /// Returns PLAYBACK_UNLOADED without a native call once the handle is zero.
        /// </summary>
        public PlaybackState State {
            get {
                if (avHandle == IntPtr.Zero)
                    return PlaybackState.PLAYBACK_UNLOADED;
                return NativeMethods.AVState(avHandle);
            }
        }
        #region Playback and Control Methods
        /* Basic transport */
        public void Play() { NativeMethods.AVPlay(avHandle); }
        public void Stop() { NativeMethods.AVStop(avHandle); }
        public bool Stopped { get { return NativeMethods.AVStopped(avHandle); } }
        public void Pause() { NativeMethods.AVPause(avHandle); }
        public bool Paused { get { return NativeMethods.AVPaused(avHandle); } }
        public void Continue() { NativeMethods.AVContinue(avHandle); }
        /// <summary>
        /// Defaults to an imprecise seek; the native call returns a position.
        /// </summary>
        public long Seek(long whereto) { return Seek(whereto, false); }
        public long Seek(long whereto, bool precise) { return NativeMethods.AVSeek(avHandle, whereto, precise); }


        /* Advanced transport */
        public double FastFwd() { return NativeMethods.AVFaster(avHandle, true); }
        /// <summary>
        /// FastFwd, FastRev, SlowFwd and SlowRev step the native rate in the given direction and
        /// return the resulting rate.
        /// </summary>
        public double FastRev() { return NativeMethods.AVFaster(avHandle, false); }
        public double SlowFwd() { return NativeMethods.AVSlower(avHandle, true); }
        public double SlowRev() { return NativeMethods.AVSlower(avHandle, false); }
        public double Rate {
            get { return NativeMethods.AVGetRate(avHandle); }
            set { NativeMethods.AVSetRate(avHandle, value); }
        }

        public FrameSkip FrameSkip {
            get { return NativeMethods.AVGetFrameSkip(avHandle); }
            set { NativeMethods.AVSetFrameSkip(avHandle, value); }
        }
        public bool FrameDrop {
            get { return NativeMethods.AVGetFrameDropEnabled(avHandle); }
            set { NativeMethods.AVSetFrameDropEnabled(avHandle, value); }
        }

        /* Slicing and Snapping */
        public void BeginSlice(string dest) { NativeMethods.AVBeginSlice(avHandle, dest); }
        public void EndSlice() { NativeMethods.AVEndSlice(avHandle); }
        /// <summary>
        /// Start and end times are narrowed to int for the native call.
        /// </summary>
        public void Slice(string dest, long startTime, long endTime) { NativeMethods.AVSlice(avHandle, dest, (int)startTime, (int)endTime); }
        public void Snap(string dest) { NativeMethods.AVSnap(avHandle, dest); }


        /* Bitmap integration */
        public bool GetFrame(Bitmap input, out Bitmap output) {
            // Copies the current native frame into input when the sizes match, or into a new
            // 24-bit bitmap otherwise, all under the native frame lock. Returns true when no frame
            // exists (output is null) or input was reused, and false when a new bitmap was
            // allocated. The caller can therefore tell when output replaced input.
            NativeMethods.AVAcquireFrameLock(avHandle);
            try {
                // Four-byte native buffers receive the frame size. They are freed in the finally
                // whether or not a frame comes back.
                IntPtr width = Marshal.AllocHGlobal(4);
                IntPtr height = Marshal.AllocHGlobal(4);
                IntPtr data;
                int w, h;
                try {
                    data = NativeMethods.AVGetFrame(avHandle, width, height);
                    if (data == IntPtr.Zero) {
                        output = null;
                        return true;
                    }
                    w = Marshal.ReadInt32(width);
                    h = Marshal.ReadInt32(height);
                } finally {
                    Marshal.FreeHGlobal(width);
                    Marshal.FreeHGlobal(height);
                }
                if (input == null || input.Width != w || input.Height != h) {
                    output = new Bitmap(w, h, PixelFormat.Format24bppRgb);
                } else
                    output = input;

                BitmapData raster = null;
                try {
                    raster = output.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                    // Copies w*h*3 bytes, three per pixel, to Scan0; a 640x480 frame copies 921600
                    // bytes.
                    NativeMethods.CopyMemory(raster.Scan0, data, w * h * 3);
                    return output == input;
                } catch (Exception e) {
                    // Copy failures are traced, not thrown, and output is still returned.
                    Trace.WriteLine(e.ToString());
                    return output == input;
                } finally {
                    if (raster != null)
                        output.UnlockBits(raster);
                }
            } finally {
                NativeMethods.AVReleaseFrameLock(avHandle);
            }
        }
        /// <summary>
        /// Copies the current frame into an unmanaged buffer owned by the caller. A zero or too
        /// small buffer is replaced by a new AllocHGlobal block of 3*width*height bytes (921600 for
        /// 640x480) and the method returns true; reusing the buffer returns false. With no frame,
        /// rgb24 becomes zero, bufSize 0 and the result true. Free the buffer with
        /// ReleaseFramePointer.
        /// </summary>
        public bool GetFrame(ref IntPtr rgb24, ref int bufSize, out int width, out int height) {
            IntPtr frameData;
            NativeMethods.AVAcquireFrameLock(avHandle);
            try {
                IntPtr pWidth = Marshal.AllocHGlobal(4);
                IntPtr pHeight = Marshal.AllocHGlobal(4);
                try {
                    frameData = NativeMethods.AVGetFrame(avHandle, pWidth, pHeight);

                    width = Marshal.ReadInt32(pWidth);
                    height = Marshal.ReadInt32(pHeight);

                    if (frameData == IntPtr.Zero) {
                        if (rgb24 != IntPtr.Zero)
                            rgb24 = IntPtr.Zero;
                        bufSize = 0;
                        return true;
                    }
                } finally {
                    Marshal.FreeHGlobal(pWidth);
                    Marshal.FreeHGlobal(pHeight);
                }
                bool ret = false;
                // A buffer of at least 3*width*height bytes is reused as is.
                if (rgb24 == IntPtr.Zero || bufSize < 3 * width * height) {
                    rgb24 = Marshal.AllocHGlobal(3 * width * height);
                    bufSize = 3 * width * height;
                    ret = true;
                }
                NativeMethods.CopyMemory(rgb24, frameData, width * height * 3);
                return ret;
            } finally {
                NativeMethods.AVReleaseFrameLock(avHandle);
            }
        }
        /// <summary>
        /// WPF variant: writes the frame into a Bgr24 WriteableBitmap, reusing input when its pixel
        /// size matches, with a row stride of width*3. Return values match the Bitmap overload.
        /// </summary>
        public bool GetFrame(System.Windows.Media.Imaging.WriteableBitmap input, out System.Windows.Media.Imaging.WriteableBitmap output) {
            NativeMethods.AVAcquireFrameLock(avHandle);
            try {
                IntPtr width = Marshal.AllocHGlobal(4);
                IntPtr height = Marshal.AllocHGlobal(4);
                IntPtr data;
                int w, h;
                try {
                    data = NativeMethods.AVGetFrame(avHandle, width, height);
                    if (data == IntPtr.Zero) {
                        output = null;
                        return true;
                    }
                    w = Marshal.ReadInt32(width);
                    h = Marshal.ReadInt32(height);
                } finally {
                    Marshal.FreeHGlobal(width);
                    Marshal.FreeHGlobal(height);
                }
                if (input == null || input.PixelWidth != w || input.PixelHeight != h) {
                    output = new System.Windows.Media.Imaging.WriteableBitmap(w, h, 1.0, 1.0, System.Windows.Media.PixelFormats.Bgr24, null);
                } else
                    output = input;
                output.WritePixels(new System.Windows.Int32Rect(0, 0, w, h), data, w * 3 * h, w * 3);
                return output == input;
            } finally {
                NativeMethods.AVReleaseFrameLock(avHandle);
            }
        }
        /// <summary>
        /// Frees a buffer from the pointer overload of GetFrame and zeroes the reference, so a
        /// repeated call does nothing.
        /// </summary>
        public void ReleaseFramePointer(ref IntPtr frameRgb24) {
            if (frameRgb24 != IntPtr.Zero) {
                Marshal.FreeHGlobal(frameRgb24);
                frameRgb24 = IntPtr.Zero;
            }
        }

        #endregion
        #region Input Buffering and Recording

        /* Input buffering/recording */
        /// <summary>
        /// Writes up to previousSeconds of buffered input, followed by the incoming bitstream, to the file specified by dest.
        /// Subsequent calls change the output destination; a null destination stops recording.
        /// </summary>
        /// <param name="dest">Destination file, or null to stop recording.</param>
        /// <param name="previousSeconds">Number of buffered seconds to prepend to the recording.</param>
        /// <returns>True on intent to begin recording with no error, false if this player does not support recording.</returns>
        public bool Record(string dest, int previousSeconds) {
            // The player lock guards recordingSink against the Recorder thread, which writes to it
            // under the same lock.
            lock (this) {
                if (recorder == null)
                    return false;
                // Closing the previous file first lets each call switch destinations; a null dest
                // only stops recording.
                if (recordingSink != null)
                    recordingSink.Close();
                recordingSink = null;
                if (dest != null) {
                    try {
                        recordingSink = new System.IO.FileStream(dest, System.IO.FileMode.OpenOrCreate);
                        try {
                            // Lock order is player, then buffers, and the Recorder thread never
                            // holds both at once. GetReplayBufferNoSync relies on its caller
                            // holding the buffers lock.
                            lock(recorder.buffers) {
                                recorder.GetReplayBufferNoSync(recordingSink, previousSeconds);
                            }
                        } catch (System.IO.IOException e) {
                            // A failure while prepending is logged, and recording still goes ahead
                            // with the live stream.
                            Console.WriteLine("IO error prepending replay buffer to recording");
                            Console.WriteLine(e);
                        }
                        return true;
                    } catch (System.IO.IOException e) {
                        // If dest cannot be opened, no sink is left and the exception is rethrown.
                        recordingSink = null;
                        throw e;
                    }
                } 
                return true;
            }
        }

        /// <summary>
        /// Read and written under the player lock, because the Recorder thread reads it on every
        /// pass to size the buffer.
        /// </summary>
        public long ReplayBufferLength {
            get { lock (this) return replayBufferLength; }
            set { lock (this) replayBufferLength = value; }
        }
        /// <summary>
        /// Affects all players, since the directory is static.
        /// </summary>
        public static void SetReplayBufferDir(string s) {
            Recorder.ReplayBufferDir = s;
        }
        /// <summary>
        /// Takes the player lock, after which the recorder takes the buffers lock, the same order
        /// Record uses.
        /// </summary>
        public string GetReplayBuffer() {
            lock (this) {
                if (recorder == null) return null;
                return recorder.GetReplayBuffer();
            }
        }

        /// <summary>
        /// For UDP sources, receives the stream's datagrams on its own socket and writes them into
        /// temp files that roll over about every second. It keeps the newest
        /// ceil(replayBufferLength/1000) of these in buffers. While Record is active, each datagram
        /// also goes to the player's recording file. buffers and the current block file are guarded
        /// by locking buffers.
        /// </summary>
        private class Recorder {
            private System.Threading.Thread thread;
            private readonly Player player;
            public LinkedList<string> buffers;
            private UdpClient socket;

            /// <summary>
            /// The setter creates the directory unless a file exists at that path.
            /// </summary>
            public static string ReplayBufferDir {
                get { return replayBufferDir; }
                set { replayBufferDir = value; 
                    if (!System.IO.File.Exists(replayBufferDir)) System.IO.Directory.CreateDirectory(replayBufferDir);
                }
            }

            public Recorder(Player player, string loc) {
                buffers = new LinkedList<string>();
                IPAddress ip = null;
                string[] ips = loc.Split(':');
                if (Regex.IsMatch(ips[1], @"\/\/\d+\.\d+\.\d+\.\d+")) {
                    try { ip = IPAddress.Parse(ips[1].Substring(2)); } catch (ArgumentNullException e) { Console.WriteLine(e); } catch (FormatException e) { Console.WriteLine(e); }
                }

                socket = new UdpClient();
                socket.ExclusiveAddressUse = false;
                // Address reuse lets this socket share its port with another socket bound to it;
                // exclusive use is turned off both before and after.
                socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // Requests a receive buffer of 0x400000 bytes, that is 4 MiB.
                socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 0x400000);
                socket.ExclusiveAddressUse = false;
                socket.Client.Bind(new IPEndPoint(IPAddress.Any, int.Parse(ips[2])));
                // The one-second timeout makes Receive throw a SocketException regularly, so the
                // loop rechecks its exit conditions even when no datagrams arrive.
                socket.Client.ReceiveTimeout = 1000;
                if (ip != null) socket.JoinMulticastGroup(ip);

                sink = null;
                // The thread is not started here; Load calls Start. It runs in the background at
                // below-normal priority, so it does not keep the process alive.
                this.thread = new Thread(new ParameterizedThreadStart(Monitor));
                thread.Priority = ThreadPriority.BelowNormal;
                thread.IsBackground = true;
                this.player = player;
            }

            #region Buffer management

            /// <summary>
            /// The block file being written, its path and its start time in UTC ticks. A null path
            /// means no block is open.
            /// </summary>
            string sinkPath;
            System.IO.FileStream sink;
            long sinkStart;

            /// <summary>
            /// Compacts the buffers to a certain size, provided a specific number of seconds of buffering time.
            /// </summary>
            /// <param name="size">The maximum number of seconds the resultant buffer should represent</param>
            private void Compact(int size) {
                // Removes the oldest block files until at most size remain. Negative sizes count
                // as 0, so Compact(0) deletes every file. An IOException on delete is ignored, and
                // the entry is still dropped.
                if (size < 0)
                    size = 0;
                lock (buffers) {
                    while (buffers.Count > size) {
                        string o = buffers.First<string>();
                        buffers.RemoveFirst();
                        try {
                            System.IO.File.Delete(o);
                        } catch (System.IO.IOException) { }
                    }
                }
            }

            /// <summary>
            /// Writes every block plus the one in progress into a new temp file and returns its
            /// path, which the caller then owns. Returns null when nothing has been buffered.
            /// </summary>
            public string GetReplayBuffer() {
                // If there are no buffers, return null.
                lock (buffers) {
                    if (this.sink == null && buffers.Count < 1)
                        return null;
                    // If there are buffers, read all buffers into a temporary file and return the path.
                    string ret = System.IO.Path.GetTempFileName();
                    System.IO.FileStream buffer = null;
                    try {
                        buffer = new System.IO.FileStream(ret, System.IO.FileMode.OpenOrCreate);
                        GetReplayBufferNoSync(buffer, int.MaxValue);
                    } finally {
                        if (buffer != null)
                            buffer.Close();
                    }
                    return ret;
                }
            }
            /// <summary>
            /// Appends the newest duration blocks to replay, then the block still being written.
            /// numToSkip counts the older blocks to pass over: 20 blocks with duration 5 skip the
            /// first 15, while int.MaxValue gives a negative count and skips none. Missing files
            /// are reported and skipped.
            /// </summary>
            public void GetReplayBufferNoSync(System.IO.FileStream replay, int duration) {
                LinkedListNode<string> buf = buffers.First;
                System.IO.FileStream fs;
                byte[] data = new byte[8192];
                int size;
                int numToSkip = buffers.Count - duration;
                for (int i = 0; buf!=null; i++){
                    fs = null;
                    try {
                        if (numToSkip-- > 0)
                            continue;
                        if (!System.IO.File.Exists(buf.Value)) {
                            Console.WriteLine("WARNING: Ignoring empty buffer " + buf.Value);
                            continue;
                        }
                        fs = new System.IO.FileStream(buf.Value, System.IO.FileMode.Open);
                        while ((size = fs.Read(data, 0, data.Length)) > 0) {
                            replay.Write(data, 0, size);
                        }
                    } finally {
                        // Advancing in finally keeps the loop moving when a block is skipped with
                        // continue.
                        buf = buf.Next;
                        if (fs != null)
                            fs.Close();
                    }
                }
                if (sinkPath != null) {
                    fs = null;
                    try {
                        // The current block is closed so it can be read back, and is always
                        // reopened in append mode afterwards so the Recorder thread can keep
                        // writing to it.
                        sink.Close();
                        fs = new System.IO.FileStream(sinkPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                        while ((size = fs.Read(data, 0, data.Length)) > 0) {
                            replay.Write(data, 0, size);
                        }
                    } finally {
                        if (fs != null)
                            fs.Close();
                        sink = new System.IO.FileStream(sinkPath, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                    }
                }
            }

            #endregion
            #region Thread Management and Interface

            /// <summary>
            /// Each pass first takes the player lock to check for exit, write the previous pass's
            /// datagram to the recording file and read the buffer length. It then waits for the
            /// next datagram outside any lock, and stores it in the current block under the buffers
            /// lock.
            /// </summary>
            protected static void Monitor(Object r) {
                Recorder rep = (Recorder)r;
                byte[] data = null;
                int numBlocks;
                while (true) {
                    lock (rep.player) {
                        // Exits when the player has dropped or replaced this recorder, as Destroy
                        // does, or when the state carries the DISCONNECTED flag.
                        if (rep.player.recorder != rep) break;
                        if ((rep.player.State & PlaybackState.PLAYBACK_DISCONNECTED)==PlaybackState.PLAYBACK_DISCONNECTED) break;
                        // The recording file lags one datagram behind the block files, because
                        // data still holds what the previous pass received.
                        if (rep.player.recordingSink != null && data != null) {
                            rep.player.recordingSink.Write(data, 0, data.Length);
                        }

                        // Ceiling of the buffer length in thousands: 20000 gives 20 blocks, and
                        // 20500 gives 21.
                        numBlocks = (int)Math.Ceiling(rep.player.replayBufferLength / 1000.0);
                    }

                    data = null;
                    IPEndPoint e = null;
                    try {
                        // A timeout or other SocketException moves to the next pass with data
                        // null; a disposed socket ends the loop.
                        data = rep.socket.Receive(ref e);
                    } catch (ObjectDisposedException ode) { Console.WriteLine(ode); break; } catch (SocketException se) { Console.WriteLine(se); continue; }


                    lock (rep.buffers) {
                        // Begin Recording
                        try {



                            if (rep.sink != null) {

                                DateTime dtm = DateTime.UtcNow;
                                // A block older than one second (TicksPerSecond ticks) is closed.
                                // A non-empty file joins buffers and an empty one is deleted. The
                                // list is then trimmed to numBlocks, but never below 1.
                                if ((dtm.Ticks - rep.sinkStart) > TimeSpan.TicksPerSecond) {
                                    rep.sink.Close();
                                    rep.sink = null;
                                    long size = new System.IO.FileInfo(rep.sinkPath).Length;
                                    if (System.IO.File.Exists(rep.sinkPath) && size > 0)
                                        rep.buffers.AddLast(rep.sinkPath);
                                    else if (System.IO.File.Exists(rep.sinkPath) && size == 0)
                                        try { System.IO.File.Delete(rep.sinkPath); } catch (System.IO.IOException) { }
                                    rep.sinkPath = null;
                                    rep.Compact(Math.Max(1, numBlocks));
                                }
                            }

                            if (rep.sink == null) {
                                string name;
                                do {
                                    // Picks random names in the replay directory until one does
                                    // not exist yet.
                                    name = System.IO.Path.Combine(replayBufferDir, System.IO.Path.GetRandomFileName());
                                } while (System.IO.File.Exists(name));
                                rep.sink = new System.IO.FileStream(name, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                                rep.sinkPath = name;
                                // This UTC tick count is the reference for the one-second
                                // rollover.
                                rep.sinkStart = DateTime.UtcNow.Ticks;
                            }

                            // Each datagram is written as received; an IOException is logged and
                            // that datagram is dropped.
                            rep.sink.Write(data, 0, data.Length);
                        } catch (System.IO.IOException io) {
                            Console.WriteLine(io);
                            continue;
                        }

                    }
                }
                // On exit the open block is finalized as in a rollover, then Compact(0) deletes
                // every block file from the replay directory.
                lock (rep.buffers) {
                    if (rep.sink != null) {
                        rep.sink.Close();
                        rep.sink = null;
                        long size = new System.IO.FileInfo(rep.sinkPath).Length;
                        if (System.IO.File.Exists(rep.sinkPath) && size > 0)
                            rep.buffers.AddLast(rep.sinkPath);
                        else if (System.IO.File.Exists(rep.sinkPath) && size == 0)
                            try { System.IO.File.Delete(rep.sinkPath); } catch (System.IO.IOException) { }
                    }

                    rep.sink = null;
                    rep.sinkPath = null;
                }
                rep.Compact(0);
            }
            public void Start() {
                // Passes the recorder itself as the parameter that Monitor casts back.
                thread.Start(this);
            }
            #endregion

        };

        #endregion
        #region Direct bitmap fetching
        /// <summary>
        /// Copies the native RGB plane into a new array of Width*Height*3 bytes (2764800 for
        /// 1280x720). Returns null when the native side returns no plane.
        /// </summary>
        public byte[] RGB {
            get { 
                IntPtr data = NativeMethods.AVGetRGBPlane(avHandle);
                if (data != IntPtr.Zero) {
                    int size = VideoInfo.Width * VideoInfo.Height * 3;
                    byte[] rgb = new byte[size];
                    Marshal.Copy(data, rgb, 0, size);
                    return rgb;
                } else { return null; }
            }
        }
        #endregion
        #region Manageable properties
        /// <summary>
        /// Buffer caps set through BufferCapacity. Size and Time exclude each other: setting one
        /// resets the other to 0.
        /// </summary>
        public interface IBufferSpecification {
            ulong Size { get; set; }
            long Time { get; set; }
        };
        class BufferSpec : IBufferSpecification {
            Player origin;
            public BufferSpec(Player org) { origin = org; }
            public ulong Size {
                get {
                    return NativeMethods.AVGetBufferSize(origin.avHandle);
                }
                set {
                    NativeMethods.AVSetBufferSize(origin.avHandle, value);
                    NativeMethods.AVSetBufferTime(origin.avHandle, 0);
                }
            }
            public long Time {
                get {
                    return NativeMethods.AVGetBufferTime(origin.avHandle);
                }
                set {
                    NativeMethods.AVSetBufferTime(origin.avHandle, value);
                    NativeMethods.AVSetBufferSize(origin.avHandle, 0);
                }
            }
        }

        /// <summary>
        /// Each access returns a new wrapper that reads the current handle through the player.
        /// </summary>
        public IBufferSpecification BufferCapacity { get { return new BufferSpec(this); } }
        public string LogFileName { get { return NativeMethods.AVLogFileName(); } }
        System.IO.Stream logSrc;
        System.IO.StreamWriter logOut;
        System.IO.StreamReader logIn;
        public System.IO.TextReader Log { get { return logIn; } }
        /// <summary>
        /// The native log hook. On the first message it opens the first unused file named
        /// AvDLLInterop.ff.N.log in the temp directory, counting N up from 0. It then writes each
        /// message with newlines removed and flushes at once. Log exposes a reader over the same
        /// stream.
        /// </summary>
        void LogCallback(IntPtr avc, int level, [MarshalAs(UnmanagedType.LPStr)] string msg) {
            if (logOut == null) {
                string file = System.IO.Path.GetTempPath() + "\\AvDLLInterop.ff.{0}.log";
                int num = 0;
                string name = string.Format(file, num);
                while (System.IO.File.Exists(name))
                    name = string.Format(file, ++num);
                logOut = new System.IO.StreamWriter((logSrc = System.IO.File.Open(name, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite)));
                logIn = new System.IO.StreamReader(logSrc);
            }
            logOut.WriteLine(msg.Replace("\n", ""));
            logOut.Flush();
        }
        /// <summary>
        /// VideoInfo, AudioInfo, PositionInfo, TrackInfo and Filters capture the handle value
        /// current at the call. Load recreates the native instance, so fetch them again after
        /// loading.
        /// </summary>
        public IVideoInfo VideoInfo { get { return new VideoInfoImpl(avHandle); } }

        /// <summary>
        /// Reads the source crop and output size back from the native instance, one call per value.
        /// </summary>
        public void GetFrameWindow(out System.Drawing.Rectangle sourceRegion, out Size outputSize) {
            sourceRegion = new Rectangle();
            sourceRegion.X = NativeMethods.AVGetFrameWindowX(avHandle);
            sourceRegion.Y = NativeMethods.AVGetFrameWindowY(avHandle);
            sourceRegion.Width = NativeMethods.AVGetFrameWindowWidth(avHandle);
            sourceRegion.Height = NativeMethods.AVGetFrameWindowHeight(avHandle);


            outputSize = new Size();
            outputSize.Width = NativeMethods.AVGetFrameWindowOutputWidth(avHandle);
            outputSize.Height = NativeMethods.AVGetFrameWindowOutputHeight(avHandle);
        }
        public bool SetFrameWindow(Rectangle sourceRegion, Size outputSize) {
            return NativeMethods.AVSetFrameWindow(avHandle, sourceRegion.X, sourceRegion.Y, sourceRegion.Width, sourceRegion.Height, outputSize.Width, outputSize.Height);
        }
        public void ClearFrameWindow() {
            NativeMethods.AVClearFrameWindow(avHandle);
        }

        /// <summary>
        /// Returns a structure containing various properties to identify the audio stream and its parameters.
        /// These properties are read-only at this time.
        /// </summary>
        public IAudioInfo AudioInfo { get { return new AudioInfoImpl(avHandle); } }
        /// <summary>
        /// Returns a structure containing various properties to represent the position of playback in the video stream.
        /// These values are read-only.
        /// </summary>
        public IPositionInfo PositionInfo { get { return new PositionInfoImpl(avHandle); } }
        /// <summary>
        /// Gets an array of structures containing various properties to identify all components of the current container.
        /// This array contains both audio and video streams, and these properties are read-only at this time.
        /// </summary>
        public ITrackInfo[] TrackInfo {
            get {
                // One wrapper per track index, from 0 to the native track count minus one.
                ITrackInfo[] x = new ITrackInfo[NativeMethods.AVTrackCount(avHandle)];
                for (int i = 0; i < x.Length; i++)
                    x[i] = new TrackInfoImpl(avHandle, i);
                return x;
            }
        }

        /// <summary>
        /// Returns a structure containing various fields to allow the querying and editing of filter sets.
        /// </summary>
        public IFilterSet Filters {
            get {
                return new FilterSet(avHandle);
            }
        }

        class VideoInfoImpl : IVideoInfo {
            IntPtr avHdl;

            public VideoInfoImpl(IntPtr avh) { avHdl = avh; }
            public int Width {
                get {
                    return NativeMethods.AVVideoWidth(avHdl);
                }
            }
            public int Height {
                get {
                    return NativeMethods.AVVideoHeight(avHdl);
                }
            }
            public int ComponentsPerPixel {
                get {
                    return NativeMethods.AVVideoComponentsPerPixel(avHdl);
                }
            }
            public int BitsPerPixel {
                get {
                    return NativeMethods.AVVideoBitsPerPixel(avHdl);
                }
            }
        };
        class AudioInfoImpl : IAudioInfo {
            IntPtr avHdl;

            public AudioInfoImpl(IntPtr avh) { avHdl = avh; }


            public int BitsPerSample {
                get {
                    return NativeMethods.AVAudioBitsPerSample(avHdl);
                }
            }

            public int Channels {
                get {
                    return NativeMethods.AVAudioChannels(avHdl);
                }
            }
            public int SampleRate {
                get {
                    return NativeMethods.AVAudioSampleRate(avHdl);
                }
            }
        };
        class PositionInfoImpl : IPositionInfo {
            IntPtr avHdl;
            public PositionInfoImpl(IntPtr avh) { avHdl = avh; }
            public long Start {
                get {
                    return NativeMethods.AVStartPosition(avHdl);
                }
            }
            public long End {
                get {
                    return NativeMethods.AVEndPosition(avHdl);
                }
            }
            public long Current {
                get {
                    return NativeMethods.AVCurrentPosition(avHdl);
                }
            }
        };

        class TrackInfoImpl : ITrackInfo {
            IntPtr avHdl; int track;
            public TrackInfoImpl(IntPtr handle, int tk) {
                avHdl = handle;
                track = tk;
            }
            public TrackType Type {
                get {
                    return NativeMethods.AVTrackType(avHdl, track);
                }
            }
        };
        /// <summary>
        /// Edits the native set of filter keys for the captured handle.
        /// </summary>
        class FilterSet : IFilterSet {
            IntPtr avHdl;
            public FilterSet(IntPtr avh) {
                avHdl = avh;
            }
            public void AddAll(byte[][] keys) {
                foreach (byte[] b in keys) {
                    Add(b);
                }
            }
            /// <summary>
            /// The key is copied into a CoTaskMem block for the call and freed afterwards; the
            /// native side receives the pointer and length. Remove and Contains work the same way.
            /// </summary>
            public void Add(byte[] key) {
                IntPtr ptr = Marshal.AllocCoTaskMem(key.Length);
                Marshal.Copy(key, 0, ptr, key.Length);
                NativeMethods.AVHistoryAddFilter(avHdl, ptr, key.Length);
                Marshal.FreeCoTaskMem(ptr);
            }
            public void Remove(byte[] key) {
                IntPtr ptr = Marshal.AllocCoTaskMem(key.Length);
                Marshal.Copy(key, 0, ptr, key.Length);
                NativeMethods.AVHistoryRemoveFilter(avHdl, ptr, key.Length);
                Marshal.FreeCoTaskMem(ptr);
            }
            public bool Contains(byte[] key) {
                bool contained = false;
                IntPtr ptr = Marshal.AllocCoTaskMem(key.Length);
                Marshal.Copy(key, 0, ptr, key.Length);
                contained = NativeMethods.AVHistoryContainsFilter(avHdl, ptr, key.Length);
                Marshal.FreeCoTaskMem(ptr);
                return contained;
            }
            public void RemoveAll() {
                NativeMethods.AVHistoryRemoveAll(avHdl);
            }
        };
        #endregion
        /// <summary>
        /// Values cross to the native side as 32-bit integers, so member order fixes the numbers:
        /// NONE is 0 and FRAME_READY is 7.
        /// </summary>
        private enum AvCallTypes {
            AVCALL_NONE, AVCALL_VIDEO, AVCALL_AUDIO, AVCALL_DATA, AVCALL_DATA_RAW, AVCALL_ANNOTATION, AVCALL_METADATA, AVCALL_FRAME_READY
        }
        /// <summary>
        /// Polls the player's state every 30 ms on a background thread and reports each change to
        /// the player's StateReceiver. When the state newly gains the EOM flag, it seeks to 0 so
        /// playback loops. The thread ends once the player's mon no longer refers to this monitor.
        /// </summary>
        class StateMonitor {
            private System.Threading.Thread thread;
            private readonly Player player;
            private IStateReceiver receiver;
            private PlaybackState last;
            public StateMonitor(Player player) {
                last = PlaybackState.PLAYBACK_NONE;
                this.thread = new Thread(Monitor);
                thread.Priority = ThreadPriority.BelowNormal;
                thread.IsBackground = true;
                this.player = player;
            }
            public IStateReceiver StateReceiver { get { return receiver; } set { receiver = value; } }
            public PlaybackState LastState { get { return last; } set { last = value; } }
            protected static void Monitor(Object sm) {
                StateMonitor mon = (StateMonitor)sm;
                while (true) {
                    PlaybackState state = PlaybackState.PLAYBACK_NONE;
                    lock (mon.player) {
                        if (mon.player.mon != mon) {
                            break;
                        }
                        state = mon.player.State;
                        // Only a change into a state carrying EOM triggers the seek, so a stream
                        // that stays at its end is not sought again on every poll.
                        if (state != mon.LastState && (state & PlaybackState.PLAYBACK_EOM)==PlaybackState.PLAYBACK_EOM) {
                            /* Loop video */
                            mon.player.Seek(0);
                        }
                    }
                    // The receiver is called outside the player lock.
                    if (state != mon.LastState && mon.player.StateReceiver != null) {
                        mon.player.StateReceiver.Receive(state);
                    }
                    mon.LastState = state;
                    Thread.Sleep(30);
                }
            }
            /// <summary>
            /// Passes the monitor itself as the parameter that Monitor casts back.
            /// </summary>
            public void Start() { thread.Start(this); }
            public void Abort() {
                thread.Abort();
                this.thread = new Thread(Monitor);
            }
        };


        /// <summary>
        /// Entry point for every native callback, running on whatever thread the native side calls
        /// from. It dispatches on the call type, copies what the receivers need out of pFrame, and
        /// finally hands pFrame back with AVRelease. The payload must not be touched after that.
        /// </summary>
        private void Callback(AvCallTypes eType, IntPtr pFrame, int iSizeSpec) {
            /* Handle audio and raw KLV by copying to byte buffer and invoking external callback.*/
            if (eType == AvCallTypes.AVCALL_AUDIO || eType == AvCallTypes.AVCALL_DATA_RAW) {
                // Audio and raw KLV are copied byte for byte, with iSizeSpec as the byte count.
                byte[] dat = new byte[iSizeSpec];
                Marshal.Copy(pFrame, dat, 0, iSizeSpec);
                if (eType == AvCallTypes.AVCALL_AUDIO && audio != null)
                    audio.Receive(dat);
                else if (eType == AvCallTypes.AVCALL_DATA_RAW&& raw_klv != null)
                    raw_klv.Receive(dat);

            }
            // For video, iSizeSpec packs the width into its upper 16 bits and the height into the
            // lower 16, so 0x050002D0 gives width 1280 and height 720. Each frame fills a new
            // 24-bit bitmap, which is handed to the receiver.
            if (eType == AvCallTypes.AVCALL_VIDEO && video != null) {
                /* Lock the video on its way in to the receiver so it doesn't get unloaded */
                int h = iSizeSpec & 0xFFFF, w = (iSizeSpec >> 16) & 0xFFFF;
                BitmapData raster = null;
                Bitmap image = new Bitmap(w, h, PixelFormat.Format24bppRgb);
                try {
                    raster = image.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                    NativeMethods.CopyMemory(raster.Scan0, pFrame, w * h * 3);
                } catch (Exception e) {
                    Trace.WriteLine(e.ToString());
                } finally {
                    if (image != null)
                        image.UnlockBits(raster);
                }
                video.Receive(image);
            }
            if (eType == AvCallTypes.AVCALL_FRAME_READY && frameReady != null) {
                frameReady.FrameReady();
            }
            // Parsed KLV: walks the native entry list and fills KLVData items with a system type,
            // description, key, and a value chosen by the entry's type tag.
            if (eType == AvCallTypes.AVCALL_DATA && klv != null) {
                IEnumerable<KLVData> en;
                KLVData data;
                /* Handle Metadata as special data structure, parsed */
                LinkedList<KLVData> dat = new LinkedList<KLVData>();
                KLVDataListEntry ent = KLVDataListEntry.Init(pFrame);

                // The null-name sentinel from KLVDataListEntry.Init ends the walk.
                while (ent.p_name != null) {
                    en = from el in dat where el.Key.Equals(ent.UID) select el;
                    data = null;
                    if (en.Count<KLVData>() == 0) {
                        data = new KLVData();
                        dat.AddLast(data);
                    } else {
                        data = en.ElementAt(0);
                    }
                    // The system type is looked up by UID in the definitions table.
                    data.SystemType = MetaDataDefinition.DEFINITIONS[(MetaDataUID)(ent.UID)].systemType;
                    data.Description = ent.p_name;
                    data.Key = ent.ULKey;
                    switch(ent.Type) {
                    case KLVDataType.KLV_INT:
                        data.Value = ent.Data.i_data;
                        break;
                    case KLVDataType.KLV_LONGINT:
                                    // Long values whose defined system type is DateTime are read
                                    // as microseconds since the Unix epoch and divided down to
                                    // milliseconds, so 1,000,000 becomes 1000 ms, one second after
                                    // the reference. If that falls outside the DateTime range, the
                                    // value is taken as .NET ticks instead.
                                    if (MetaDataDefinition.DEFINITIONS[(MetaDataUID)(ent.UID)].systemType == typeof(System.DateTime)) {
                                        DateTime reference = new DateTime(1970, 1, 1, 0, 0, 0);
                                        try {
                                            DateTime dt = reference.AddMilliseconds(ent.Data.ll_data / 1000);
                                            data.Value = dt;
                                        } catch (ArgumentOutOfRangeException) {
                                            DateTime dt = new DateTime(ent.Data.ll_data);
                                            data.Value = dt;
                                        }
                                    } else {
                                        data.Value = ent.Data.ll_data;
                                    }
                                break;
                    case KLVDataType.KLV_DOUBLE:
                        data.Value = ent.Data.d_data;
                        break;
                    case KLVDataType.KLV_STRING:
                        data.Value = ent.Data.StringData;
                        break;
                    case KLVDataType.KLV_BINARY:
                        data.Value = ent.BinaryData;
                        break;
                    }
                    

                    ent = ent.Next;
                }
                
                
                // Outside the caching pass the list is delivered as an array. During the pass
                // nothing is delivered; instead the pass ends by clearing the flag and stopping
                // playback, which releases the wait in Load.
                if (!bDoNotConveyMeta)
                    klv.Receive(dat.ToArray());
                else {
                    /* Check if we have a match */
                    foreach (KLVData d in dat) {
                        if (ent.UID==0x13 || ent.UID==0x14 || ent.UID==0x15 || ent.UID==0x16 ||
                            ent.UID==0x17 || ent.UID==0x18 || ent.UID==0x19 || ent.UID==0x1A) { // If swaths match up then we may have a whole meta set
                            bDoNotConveyMeta = false;
                            Stop();
                            break;
                        }
                        // The pass also ends once the current position minus the start reaches
                        // this fixed limit.
                        if ((PositionInfo.Current - PositionInfo.Start) >= 5000000000) {
                            // Assume we can't find it.
                            bDoNotConveyMeta = false;
                            Stop();
                            break;
                        }
                    }
                }
            }
            // Metadata: walks the payload's entries into MetaData items keyed by identifier. ESD
            // sources are labelled ISO 646, and all others take their format from the definitions
            // table.
            if (eType == AvCallTypes.AVCALL_METADATA && meta != null) {
                IEnumerable<MetaData> en;
                MetaData data;
                /* Handle Metadata as special data structure, parsed */
                LinkedList<MetaData> dat = new LinkedList<MetaData>();
                // The payload header is copied from pFrame; its entry list and source bytes are
                // read from native memory before AVRelease.
                MetaDataPayload mpd = MetaDataPayload.Init(pFrame);
                KLVDataListEntry ent = mpd.Entries;
                while (ent.p_name != null) {
                    en = from el in dat where el.Identifier.Equals(ent.UID) select el;
                    data = null;
                    if (en.Count<MetaData>() == 0) {
                        data = new MetaData();
                        dat.AddLast(data);
                    } else {
                        data = en.ElementAt(0);
                    }
                    data.Description = ent.p_name;
                    data.Identifier = (MetaDataUID)(ent.UID);
                    if (mpd.SourceType == MetadataSourceType.SOURCE_ESD)
                        data.Format = "ISO 646";
                    else
                        data.Format = MetaDataDefinition.DEFINITIONS[data.Identifier].format;
                    switch (ent.Type) {
                        case KLVDataType.KLV_INT:
                            data.Value = ent.Data.i_data;
                            break;
                        case KLVDataType.KLV_LONGINT:
                            // Same microsecond-to-DateTime conversion, with the same tick
                            // fallback, as the parsed KLV path.
                            if (MetaDataDefinition.DEFINITIONS[(MetaDataUID)(ent.UID)].systemType == typeof(System.DateTime)) {
                                DateTime reference = new DateTime(1970, 1, 1, 0, 0, 0);
                                try {
                                    DateTime dt = reference.AddMilliseconds(ent.Data.ll_data / 1000);
                                    data.Value = dt;
                                } catch (ArgumentOutOfRangeException) {
                                    DateTime dt = new DateTime(ent.Data.ll_data);
                                    data.Value = dt;
                                }
                            } else {
                                data.Value = ent.Data.ll_data;
                            }
                            break;
                        case KLVDataType.KLV_DOUBLE:
                            data.Value = ent.Data.d_data;
                            break;
                        case KLVDataType.KLV_STRING:
                            data.Value = ent.Data.StringData;
                            break;
                        case KLVDataType.KLV_BINARY:
                            data.Value = ent.BinaryData;
                            break;
                    }

                    ent = ent.Next;
                }

                // Delivers the items, the source type and a copy of the source bytes when the list
                // is non-empty and no caching pass is running. During a pass, any corner latitude
                // or longitude item ends it, as does the position limit.
                if (!bDoNotConveyMeta && dat.Count > 0) {
                    meta.Receive(dat.ToArray(), mpd.SourceType, mpd.SourceData);
                } else {
                    /* Check if we have a match */
                    foreach (MetaData d in dat) {
                        if (d.Identifier == MetaDataUID.UID_CORNER_LATITUDE_POINT_1 || d.Identifier == MetaDataUID.UID_CORNER_LONGITUDE_POINT_1||
                            d.Identifier == MetaDataUID.UID_CORNER_LATITUDE_POINT_2 || d.Identifier == MetaDataUID.UID_CORNER_LONGITUDE_POINT_2 ||
                            d.Identifier == MetaDataUID.UID_CORNER_LATITUDE_POINT_3 || d.Identifier == MetaDataUID.UID_CORNER_LONGITUDE_POINT_3 ||
                            d.Identifier == MetaDataUID.UID_CORNER_LATITUDE_POINT_4 || d.Identifier == MetaDataUID.UID_CORNER_LONGITUDE_POINT_4) { // If swaths match up then we may have a whole meta set
                            bDoNotConveyMeta = false;
                            Stop();
                            break;
                        }
                        if ((PositionInfo.Current - PositionInfo.Start) >= 5000000000) {   
                            // Assume we can't find it.
                            bDoNotConveyMeta = false;
                            Stop();
                            break;
                        }
                    }
                }
            }
            // Annotation events: copies each record's bytes into a managed array, wraps them with
            // the record's data pointer and position, and delivers all of them together with the
            // event type. An event with no records is delivered with a null array unless a caching
            // pass is running.
            if (eType == AvCallTypes.AVCALL_ANNOTATION) {
                AnnotationEvent ent = AnnotationEvent.Init(pFrame);
                if (ent.Length != 0) {
                    AnnotationData[] annos = new AnnotationData[ent.Length];
                    for (int i = 0; i < annos.Length; i++) {
                        byte[] b = null;
                        // Records of length 0 and records of DELETED events get a null byte array,
                        // but their data pointer and position are still passed on.
                        if (ent[i].length != 0 && ent.Type != AnnotationEventType.DELETED) {
                            b = new byte[ent[i].length];
                            Marshal.Copy(ent[i].data, b, 0, b.Length);
                        }
                        annos[i] = new AnnotationData(ent[i].data, b, ent[i].x, ent[i].y);
                    }
                    annot.Receive(ent.Type, annos);
                } else if (!bDoNotConveyMeta) { annot.Receive(ent.Type, null); }
            }
            
            // Every call type, handled or not, returns its payload here, so all copies above must
            // be finished first.
            NativeMethods.AVRelease(avHandle, eType, pFrame);
        }
        /// <summary>
        /// Player's own P/Invoke table for AvDLL.dll. Functions marked I1 return a one-byte bool;
        /// the others use the default four-byte bool marshalling.
        /// </summary>
        private class NativeMethods {
            /// <summary>
            /// Takes the license bytes and length plus one callback per channel (null where
            /// disabled) and returns the instance handle, or zero.
            /// </summary>
            [DllImport("AvDLL.dll")]
            public static extern IntPtr AVInit([MarshalAs(UnmanagedType.LPArray)] byte[] lic, int len, av_callback vid, av_callback aud, av_callback data, av_callback raw_data, av_callback annot, av_callback meta, av_callback frameReady);

            [DllImport("AvDLL.dll")]
            public static extern bool AVSetFrameWindow(IntPtr avh, int x, int y, int w, int h, int outW, int outH);
            
            [DllImport("AvDLL.dll")]
            public static extern void AVClearFrameWindow(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVGetFrameWindowX(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVGetFrameWindowY(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVGetFrameWindowWidth(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVGetFrameWindowHeight(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVGetFrameWindowOutputWidth(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVGetFrameWindowOutputHeight(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern void AVSetFrameSkip(IntPtr avh, FrameSkip frameSkip);
            [DllImport("AvDLL.dll")]
            public static extern FrameSkip AVGetFrameSkip(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern bool AVGetFrameDropEnabled(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern void AVSetFrameDropEnabled(IntPtr avh, bool e);

            [DllImport("AvDLL.dll")]
            public static extern void AVSetTrickplayEnabled(IntPtr avh, bool e);
            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool AVIsTrickplayEnabled(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern void AVSetTrickplayBufferSize(IntPtr avh, long e);
            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.I8)]
            public static extern long AVGetTrickplayBufferSize(IntPtr avh);
            

            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool AVIsLicenseExpired();

            [DllImport("AvDLL.dll")]
            public static extern void AVDestroy(IntPtr avh);

            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool AVLoad(IntPtr avh, [MarshalAs(UnmanagedType.LPStr)] string pURL, bool separateKLVProcessor, int timeout);
            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool AVLoadFromPrior(IntPtr avh, IntPtr origin);

            [DllImport("AvDLL.dll")]
            public static extern void AVRelease(IntPtr avh, AvCallTypes eType, IntPtr pFrame);

            [DllImport("AvDLL.dll")]
            public static extern void AVPlay(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern void AVStop(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern void AVPause(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern void AVContinue(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern long AVSeek(IntPtr avh, long whereto, bool precise);
            [DllImport("AvDLL.dll")]
            public static extern double AVSlower(IntPtr avh, [MarshalAs(UnmanagedType.I1)] bool forward);
            [DllImport("AvDLL.dll")]
            public static extern double AVFaster(IntPtr avh, [MarshalAs(UnmanagedType.I1)] bool forward);
            [DllImport("AvDLL.dll")]
            public static extern void AVSetRate(IntPtr avh, double rate);
            [DllImport("AvDLL.dll")]
            public static extern double AVGetRate(IntPtr avh);

            [DllImport("AvDLL.dll")]
            public static extern int AVVideoWidth(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVVideoHeight(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVVideoBitsPerPixel(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVVideoComponentsPerPixel(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVAudioChannels(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVAudioSampleRate(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVAudioBitsPerSample(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern long AVStartPosition(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern long AVEndPosition(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern long AVCurrentPosition(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern int AVTrackCount(IntPtr avh);
            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.I4)]
            public static extern TrackType AVTrackType(IntPtr avh, int track);
            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.I4)]
            public static extern PlaybackState AVState(IntPtr avh);
            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool AVLoaded(IntPtr avh);
            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool AVStopped(IntPtr avh);
            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool AVPaused(IntPtr avh);

            [DllImport("AvDLL.dll")]
            public static extern void AVBeginSlice(IntPtr avh, [MarshalAs(UnmanagedType.LPStr)] string dest);
            [DllImport("AvDLL.dll")]
            public static extern void AVEndSlice(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern void AVSlice(IntPtr avh, [MarshalAs(UnmanagedType.LPStr)] string dest, int startTime, int endTime);
            [DllImport("AvDLL.dll")]
            public static extern void AVSnap(IntPtr avh, [MarshalAs(UnmanagedType.LPStr)] string dest);

            [DllImport("AvDLL.dll")]
            public static extern void AVSetBufferSize(IntPtr avh, UInt64 cap);
            [DllImport("AvDLL.dll")]
            public static extern UInt64 AVGetBufferSize(IntPtr avh);

            [DllImport("AvDLL.dll")]
            public static extern void AVSetBufferTime(IntPtr avh, long cap);
            [DllImport("AvDLL.dll")]
            public static extern long AVGetBufferTime(IntPtr avh);

            [DllImport("AvDLL.dll")]
            public static extern IntPtr AVGetRGBPlane(IntPtr avh);

            /// <summary>
            /// Installs the hook for one call type and returns the previously installed one. Load
            /// relies on this to detach and later restore hooks around its caching pass.
            /// </summary>
            [DllImport("AvDLL.dll")]
            public static extern av_callback AVHookInit(IntPtr avh, [MarshalAs(UnmanagedType.U4)] AvCallTypes avc, av_callback avhook);
            [DllImport("AvDLL.dll", EntryPoint = "AVLogHookInit")]
            public static extern av_log_callback AvLogHookInit(av_log_callback avlc);
            [DllImport("AvDLL.dll")]
            [return: MarshalAs(UnmanagedType.LPStr)]
            public static extern string AVLogFileName();

            [DllImport("AvDLL.dll")]
            public static extern void AVHistoryAddFilter(IntPtr avHandle, IntPtr key, int len);
            [DllImport("AvDLL.dll")]
            public static extern void AVHistoryRemoveFilter(IntPtr avHandle, IntPtr key, int len);
            [DllImport("AvDLL.dll")]
            public static extern bool AVHistoryContainsFilter(IntPtr avHandle, IntPtr key, int len);
            [DllImport("AvDLL.dll")]
            public static extern bool AVHistoryRemoveAll(IntPtr avHandle);
            /// <summary>
            /// memcpy from the C runtime, used for raw frame copies.
            /// </summary>
            [DllImport("msvcrt.dll", EntryPoint = "memcpy")]
            public static extern void CopyMemory(IntPtr pDest, IntPtr pSrc, int length);
            /// <summary>
            /// The GetFrame overloads hold this lock around AVGetFrame and the copy, and release it
            /// in their finally blocks.
            /// </summary>
            [DllImport("AvDLL.dll")]
            public static extern void AVAcquireFrameLock(IntPtr avh);
            [DllImport("AvDLL.dll")]
            public static extern void AVReleaseFrameLock(IntPtr avh);
            /// <summary>
            /// Writes the frame's width and height through the two four-byte pointers and returns
            /// the RGB data pointer, which the callers treat as zero when no frame is available.
            /// </summary>
            [DllImport("AvDLL.dll")]
            public static extern IntPtr AVGetFrame(IntPtr avh, IntPtr width, IntPtr height);
        };
    }
}
