/*
 * Encodes decoded metadata items into a KLV packet through the native library. encodeKLV copies
 * the 16-byte key and each item into unmanaged memory, lets the native encoder fill in the length
 * and value of a KLV struct, frees its temporary item copies and returns the struct. The returned
 * key and value stay in unmanaged memory until releaseEncodedKLVData hands the value to the native
 * release call and frees the key.
 */
using System;
using System.Runtime.InteropServices;

namespace AlteZo {
public class MediaMetadataEncode {
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern int MediaMetadataEncode_encodeKLV(IntPtr klv,
                                                IntPtr decoded, int len);

  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern void MediaMetadataEncode_releaseEncodedKLVData(IntPtr klv);


  /// <summary>
  /// Private constructor; the class is used only through its static methods.
  /// </summary>
  private MediaMetadataEncode () {}

  public void Dispose() {}

  public static KLVData_s
  encodeKLV(Byte[] ulKey, DecodedMetadataItem_s[] decoded) {
    // A key of any length other than 16 bytes throws before anything is allocated.
    if (ulKey.Length != 16)
      throw new MediaException();

    KLVData_s klv = new KLVData_s();
    int nitems = decoded.Length;
    klv.key = Marshal.AllocHGlobal(16);
    Marshal.Copy(ulKey, 0, klv.key, 16);
    klv.length = 0;
    klv.value = IntPtr.Zero;

    // The encoder writes length and value into this native copy, which is read back after a
    // successful call.
    IntPtr cklv = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(KLVData_s)));
    Marshal.StructureToPtr(klv, cklv, false);

    /* copy the items to C */
    IntPtr citems = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)) * decoded.Length);
    // Each item gets its own block, with its pointer stored at i times the pointer size. The count
    // is passed separately, so there is no terminator slot.
    for (int i = 0; i < nitems; i++) {
      IntPtr item = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DecodedMetadataItem_s)));
      Marshal.StructureToPtr(decoded[i], item, false);
      Marshal.WriteIntPtr(citems,
                          i*Marshal.SizeOf(typeof(IntPtr)), item);
    }

    int ret = MediaMetadataEncode_encodeKLV(cklv, citems, decoded.Length);

    /* free all allocated memory */
    for (int i = 0; i < nitems; i++) {
      IntPtr temp = Marshal.ReadIntPtr(citems, i*Marshal.SizeOf(typeof(IntPtr)));
      if (temp != IntPtr.Zero)
        Marshal.FreeHGlobal(temp);
    }
    Marshal.FreeHGlobal(citems);

    // On failure the struct copy and the key are freed before throwing, so the caller never
    // receives memory to release.
    if (ret != 0) {
      Marshal.FreeHGlobal(cklv);
      Marshal.FreeHGlobal(klv.key);
      klv.key = IntPtr.Zero;
      throw new MediaException();
    }

    KLVData_s ret_klv = (KLVData_s)Marshal.PtrToStructure(cklv,
                                                          typeof(KLVData_s));
    Marshal.FreeHGlobal(cklv);

    // Only length and value come from the native result. The key remains the block allocated here.
    klv.length = ret_klv.length;
    klv.value = ret_klv.value;

    return klv;
  }
  /// <summary>
  /// The value goes back to the native release call and the key to FreeHGlobal. Zeroing the fields
  /// makes a repeated call do nothing.
  /// </summary>
  public static void releaseEncodedKLVData(ref KLVData_s klv) {
    if (klv.value != IntPtr.Zero) {
      IntPtr cklv = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(KLVData_s)));
      Marshal.StructureToPtr(klv, cklv, false);
      MediaMetadataEncode_releaseEncodedKLVData(cklv);
      Marshal.FreeHGlobal(cklv);
      klv.value = IntPtr.Zero;
      klv.length = 0;
    }
    if (klv.key != IntPtr.Zero) {
      Marshal.FreeHGlobal((IntPtr)klv.key);
      klv.key = IntPtr.Zero;
    }
  }

}
}
