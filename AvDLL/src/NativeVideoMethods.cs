/*
 * Declares P/Invoke entry points into the native AvDLL.dll library, each taking a native player
 * handle as its first argument. They cover reading and setting a cropped and scaled frame window,
 * cutting clips and single snapshots to a file path, capping the input buffer by byte size or by
 * time, and fetching a pointer to the current RGB plane. The class holds no managed state.
 */
using System;
using System.Runtime.InteropServices;

namespace AvDLL {
    internal class NativeVideoMethods {
        #region Native Cross--interface Methods
        [DllImport("AvDLL.dll")]
        public static extern bool AVSetFrameWindow(IntPtr avh, int x, int y, int w, int h, int outW, int outH);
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
        public static extern void AVSetBufferTime(IntPtr avh, UInt64 cap);
        [DllImport("AvDLL.dll")]
        public static extern UInt64 AVGetBufferTime(IntPtr avh);

        [DllImport("AvDLL.dll")]
        public static extern IntPtr AVGetRGBPlane(IntPtr avh);
        #endregion
    };
}
