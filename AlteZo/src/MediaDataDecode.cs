/*
 * Wraps a native metadata decoder behind P/Invoke. An instance holds a native context pointer that
 * the constructor creates and Dispose destroys. Its decode overloads marshal a KLV struct, or a
 * null-terminated array of ESD caption structs, into unmanaged memory and call the native decoder.
 * They then copy each returned item into a dictionary keyed by item id and release the native
 * pointer array. The static decodeKLV and decodeESD do the same work without a context: they fill
 * a caller array and remember the native buffer, so releaseDecodedMetadataItemArray can later free
 * it with the matching native release call. The extract helpers turn an item's 64-bit value or raw
 * buffer back into a typed managed value, and the struct constructors build items the other way.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AlteZo {
/* We use a C# native class as an opaque handle for the coder context.
 * The contructor contains the creator, and Dispose cleans it up.
 */
public class MediaMetadataDecode {
  /// <summary>
  /// Native context used by every instance method. Dispose passes it to the destroy call but leaves
  /// the field set.
  /// </summary>
  private IntPtr cmetadata;
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern IntPtr MediaMetadataDecode_create();
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern void MediaMetadataDecode_destroy(IntPtr iface);
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern void MediaMetadataDecode_clear(IntPtr iface);
  /// <summary>
  /// Returns the number of decoded items and sets decoded to a native array holding that many item
  /// pointers, which decode walks one pointer at a time.
  /// </summary>
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern int MediaMetadataDecode_decode(IntPtr iface,
                                      MetadataSourceTypes source_type,
                                      IntPtr srcData,
                                      ref IntPtr decoded);
  /// <summary>
  /// Returns a pointer to one native item struct for the id. The indexer copies that struct.
  /// </summary>
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern IntPtr MediaMetadataDecode_get(IntPtr iface,
                            MetadataItemIDs id);
  /// <summary>
  /// Same contract as the decode call: the return is a count, and decoded becomes a native array of
  /// item pointers.
  /// </summary>
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern int MediaMetadataDecode_getCurrentItems(IntPtr iface,
                                                 ref IntPtr decoded);
  /// <summary>
  /// Unlike the other decoders, decodeKLV reads this result as a contiguous array of item structs
  /// rather than pointers.
  /// </summary>
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern int MediaMetadataDecode_decodeKLV(IntPtr klv,
                                                  ref IntPtr decoded);
  /// <summary>
  /// Result is read as an array of item pointers, so it is tracked for release with the
  /// pointer-array flag.
  /// </summary>
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern int MediaMetadataDecode_decodeESD(IntPtr esd,
                                                  ref IntPtr decoded);

  /// <summary>
  /// Frees a contiguous struct array, such as the one produced by the static KLV decode.
  /// </summary>
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern void MediaMetadataDecode_releaseDecodedMetadataItemArray(
                                                      IntPtr decoded);

  /// <summary>
  /// Frees a native array of item pointers. It is used by the instance decoders and by the static
  /// ESD decode.
  /// </summary>
  [DllImport("altezo.dll", CallingConvention = CallingConvention.Cdecl)]
  static extern void MediaMetadataDecode_releaseDecodedMetadataItemPointerArray(
                                                      IntPtr decoded);



  public MediaMetadataDecode () {
    cmetadata = MediaMetadataDecode_create();
  }
  public void Dispose() {MediaMetadataDecode_destroy(cmetadata);}
  public void clear() {MediaMetadataDecode_clear(cmetadata);}
  #region Extraction methods
  /// <summary>
  /// Every scalar lives in the 64-bit value field. For floats those bits are the IEEE double, so
  /// the GetBytes round trip reinterprets them without numeric conversion: 0x3FF0000000000000 comes
  /// back as 1.0.
  /// </summary>
  public static double extractDouble(DecodedMetadataItem_s value)
  {
    if (value.value_type == MetadataValueTypes.METADATA_VALTYPE_FLOAT)
      return BitConverter.ToDouble(BitConverter.GetBytes(value.value), 0);
    throw new ArgumentException("type did not match request: expected float");
  }
  /// <summary>
  /// GetBytes yields 8 bytes and ToInt32 reads the first four, the low 32 bits on little-endian.
  /// Value 0xFFFFFFFFFFFFFFFF, written by the Int32 constructor for -1, gives back -1.
  /// </summary>
  public static int extractInt(DecodedMetadataItem_s value)
  {
    if (value.value_type == MetadataValueTypes.METADATA_VALTYPE_INT)
      return BitConverter.ToInt32(BitConverter.GetBytes(value.value), 0);
    throw new ArgumentException("type did not match request: expected int");
  }
  /// <summary>
  /// Reinterprets all 8 bytes as a signed long, so a stored 0xFFFFFFFFFFFFFFFF yields -1.
  /// </summary>
  public static long extractLong(DecodedMetadataItem_s value)
  {
    if (value.value_type == MetadataValueTypes.METADATA_VALTYPE_LONG)
      return BitConverter.ToInt64(BitConverter.GetBytes(value.value), 0);
    throw new ArgumentException("type did not match request: expected long");
  }
  /// <summary>
  /// The length comes from raw_len, so no terminator is needed. A zero raw pointer yields an empty
  /// string instead of a copy.
  /// </summary>
  public static string extractString(DecodedMetadataItem_s value)
  {
    if (value.value_type == MetadataValueTypes.METADATA_VALTYPE_ASCII) {
      if (value.raw == IntPtr.Zero)
        return "";
      byte[] convert = new byte[value.raw_len];
      Marshal.Copy(value.raw, convert, 0, value.raw_len);
      return System.Text.Encoding.UTF8.GetString(convert);
    }
    throw new ArgumentException("type did not match request: expected string");
  }
  /// <summary>
  /// Returns a new managed copy of raw_len bytes, which does not depend on the native buffer
  /// afterwards.
  /// </summary>
  public static byte[] extractRaw(DecodedMetadataItem_s value)
  {
    if (value.value_type == MetadataValueTypes.METADATA_VALTYPE_BINARY) {
      byte[] raw = new byte[value.raw_len];
      Marshal.Copy(value.raw, raw, 0, value.raw_len);
      return raw;
    }
    throw new ArgumentException("type did not match request: expected string");
  }
  #endregion
  #region individual decode methods
  /// <summary>
  /// Copies the KLV struct into a temporary unmanaged block, has the context decode it, and gathers
  /// the results by id.
  /// </summary>
  public Dictionary<MetadataItemIDs, DecodedMetadataItem_s>
  decode(KLVData_s klv)
  {
    Dictionary<MetadataItemIDs, DecodedMetadataItem_s> ret;
    ret = new Dictionary<MetadataItemIDs, DecodedMetadataItem_s>();
    IntPtr dec = new IntPtr();
    IntPtr csrcData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(KLVData_s)));
    Marshal.StructureToPtr(klv, csrcData, false);
    // The unmanaged copy is freed only after this call returns, because the native decoder reads
    // from it.
    int ndecoded = MediaMetadataDecode_decode(cmetadata,
                                              MetadataSourceTypes.METADATA_SRCTYPE_KLV,
                                              csrcData, ref dec);
    // A zero count means no array came back, so release is called only when items were returned.
    if (ndecoded != 0) {
      for (int i = 0; i < ndecoded; i++) {
        // Entry i of the pointer array sits at i times the pointer size. On 64-bit, item 2 is at
        // offset 16.
        IntPtr item = Marshal.ReadIntPtr(dec,
                                        Marshal.SizeOf(typeof(IntPtr)) * i);
        DecodedMetadataItem_s res;
        res = (DecodedMetadataItem_s)
                     Marshal.PtrToStructure(item,
                                            typeof(DecodedMetadataItem_s));
        // Indexer assignment lets a later item with a repeated id overwrite the earlier one, where
        // Add would throw.
        ret[res.id] = res;
      }
      // Runs after every item has been copied into a managed struct by PtrToStructure.
      MediaMetadataDecode_releaseDecodedMetadataItemPointerArray(
                                                  dec);
    }
    Marshal.FreeHGlobal(csrcData);

    return ret;
  }

  public Dictionary<MetadataItemIDs, DecodedMetadataItem_s>
  decode(ESDClosedCaptionData_s[] esd)
  {
    IntPtr dec = new IntPtr();
    // Allocates esd.Length + 1 pointer slots. For 3 elements on 64-bit that is 32 bytes, with the
    // last slot zeroed; no count is passed, so that zero is the only end marker.
    IntPtr csrcData =
      Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)) * (esd.Length + 1));
    int i;
    IntPtr ptr;
    for (i = 0; i < esd.Length; i++) {
      // Each element gets its own unmanaged block, freed by the cleanup loop after decoding.
      ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ESDClosedCaptionData_s)));
      Marshal.StructureToPtr(esd[i], ptr, false);
      Marshal.WriteIntPtr(csrcData, i * Marshal.SizeOf(typeof(IntPtr)), ptr);
    }

    /* write last entry as a null pointer */
    Marshal.WriteIntPtr(csrcData, esd.Length * Marshal.SizeOf(typeof(IntPtr)),
                        IntPtr.Zero);
    int ndecoded = MediaMetadataDecode_decode(cmetadata,
                                              MetadataSourceTypes.METADATA_SRCTYPE_ESD,
                                              csrcData, ref dec);
    Dictionary<MetadataItemIDs, DecodedMetadataItem_s> ret;
    ret = new Dictionary<MetadataItemIDs, DecodedMetadataItem_s>();
    // Copies items and releases the native pointer array exactly as the KLV overload does.
    if (ndecoded != 0) {
      for (i = 0; i < ndecoded; i++) {
        IntPtr item = Marshal.ReadIntPtr(dec,
                                        Marshal.SizeOf(typeof(IntPtr)) * i);
        DecodedMetadataItem_s res;
        res = (DecodedMetadataItem_s) Marshal.PtrToStructure(item,
                                typeof(DecodedMetadataItem_s));
        ret[res.id] = res;
      }
      MediaMetadataDecode_releaseDecodedMetadataItemPointerArray(dec);
    }

    /* free all allocated memory */
    for (i = 0; i < esd.Length; i++) {
      // Reads back each element pointer to free it. The terminator slot is never visited.
      IntPtr temp =
        Marshal.ReadIntPtr(csrcData, i * Marshal.SizeOf(typeof(IntPtr)));
      if (temp != IntPtr.Zero) {
        Marshal.FreeHGlobal(temp);
      }
    }
    Marshal.FreeHGlobal(csrcData);

    return ret;
  }
  #endregion
  #region get item methods
  public DecodedMetadataItem_s
  this[MetadataItemIDs id] {
    get {
      // Each read returns a fresh copy of the native struct, so later native changes are not
      // reflected in earlier results.
      IntPtr p = MediaMetadataDecode_get(cmetadata, id);
      DecodedMetadataItem_s decoded = (DecodedMetadataItem_s)
          Marshal.PtrToStructure(p, typeof(DecodedMetadataItem_s));
      return decoded;
    }
  }
  public Dictionary<MetadataItemIDs, DecodedMetadataItem_s>
  getCurrentItems()
  {
    Dictionary<MetadataItemIDs, DecodedMetadataItem_s> ret;
    ret = new Dictionary<MetadataItemIDs, DecodedMetadataItem_s>();
    IntPtr dec = new IntPtr();
    // With a zero count the loop body never runs and nothing is released.
    int ndecoded = MediaMetadataDecode_getCurrentItems(cmetadata,
                                                       ref dec);
    for (int i = 0; i < ndecoded; i++) {
      IntPtr item = Marshal.ReadIntPtr(dec, Marshal.SizeOf(typeof(IntPtr)) * i);
      DecodedMetadataItem_s res;
      res = (DecodedMetadataItem_s)
        Marshal.PtrToStructure(item, typeof(DecodedMetadataItem_s));
      ret[res.id] = res;
    }
    if (ndecoded != 0) {
      MediaMetadataDecode_releaseDecodedMetadataItemPointerArray(dec);
    }

    return ret;
  }

  #endregion
#region static decode functions
  /* These static functions are used for simple cases, to reduce
   * dependency chain.  */
  public static int decodeKLV(KLVData_s klv,
                              ref DecodedMetadataItem_s[] decoded)
  {
    // Runs without a context. The native call returns a count and the base of a contiguous struct
    // array.
    IntPtr dec = new IntPtr();
    IntPtr csrcData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(KLVData_s)));
    Marshal.StructureToPtr(klv, csrcData, false);
    int ndecoded = MediaMetadataDecode_decodeKLV(csrcData, ref dec);
    // The array is sized to the count. A zero count gives an empty array that is never tracked, so
    // releasing it does nothing.
    decoded = new DecodedMetadataItem_s[ndecoded];
    // Records the base address before the loop advances dec, so release later receives the start
    // of the array; false marks the contiguous layout.
    if (ndecoded != 0)
      trackNativeArray(decoded, dec, false);
    for (int i = 0; i < ndecoded; i++) {
      DecodedMetadataItem_s res;
      res = (DecodedMetadataItem_s) Marshal.PtrToStructure(dec,
                                typeof(DecodedMetadataItem_s));
      // Steps one struct size per item. With a 32-byte struct, item 2 starts 64 bytes past the
      // base.
      dec = dec + Marshal.SizeOf(typeof(DecodedMetadataItem_s));
      decoded[i] = res;
    }
    Marshal.FreeHGlobal(csrcData);

    return ndecoded;
  }
  public static int decodeESD(ESDClosedCaptionData_s[] esd,
                              ref DecodedMetadataItem_s[] decoded)
  {
    IntPtr dec = new IntPtr();
    // Builds the same null-terminated pointer array as the instance ESD decode.
    IntPtr csrcData =
      Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)) * (esd.Length + 1));
    int i;
    IntPtr ptr;
    for (i = 0; i < esd.Length; i++) {
      ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ESDClosedCaptionData_s)));
      Marshal.StructureToPtr(esd[i], ptr, false);
      Marshal.WriteIntPtr(csrcData, i * Marshal.SizeOf(typeof(IntPtr)), ptr);
    }

    /* write last entry as a null pointer */
    Marshal.WriteIntPtr(csrcData, esd.Length * Marshal.SizeOf(typeof(IntPtr)),
                        IntPtr.Zero);

    int ndecoded = MediaMetadataDecode_decodeESD(csrcData, ref dec);
    decoded = new DecodedMetadataItem_s[ndecoded];
    if (ndecoded != 0)
      trackNativeArray(decoded, dec, true);
    for (i = 0; i < ndecoded; i++) {
      // Reads pointer i and then copies the struct it points to, unlike decodeKLV's stride walk.
      IntPtr item = Marshal.ReadIntPtr(dec,
                                      Marshal.SizeOf(typeof(IntPtr)) * i);
      DecodedMetadataItem_s res;
      res = (DecodedMetadataItem_s)
                      Marshal.PtrToStructure(item,
                                            typeof(DecodedMetadataItem_s));
      decoded[i] = res;
    }
    /* free all allocated memory */
    for (i = 0; i < esd.Length; i++) {
      IntPtr temp =
        Marshal.ReadIntPtr(csrcData, i * Marshal.SizeOf(typeof(IntPtr)));
      if (temp != IntPtr.Zero) {
        Marshal.FreeHGlobal(temp);
      }
    }

    Marshal.FreeHGlobal(csrcData);
    return ndecoded;
  }

  /// <summary>
  /// Keys are the managed arrays themselves, compared by reference. Each maps to its native base
  /// pointer and a flag that is true for pointer arrays. Because it is static, all access goes
  /// through a lock.
  /// </summary>
  private static readonly Dictionary<DecodedMetadataItem_s[], KeyValuePair<IntPtr, bool>>
    nativeArrays = new Dictionary<DecodedMetadataItem_s[], KeyValuePair<IntPtr, bool>>();

  private static void trackNativeArray(DecodedMetadataItem_s[] decoded, IntPtr dec,
                                       bool pointerArray)
  {
    lock (nativeArrays) {
      // A repeated array reference overwrites its earlier entry.
      nativeArrays[decoded] = new KeyValuePair<IntPtr, bool>(dec, pointerArray);
    }
  }

  /// <summary>
  /// Looks up and removes the entry under the lock, then calls the native release outside it.
  /// Untracked or already released arrays return early, so a second release is a no-op.
  /// </summary>
  public static void releaseDecodedMetadataItemArray(DecodedMetadataItem_s[]decoded)
  {
    KeyValuePair<IntPtr, bool> entry;
    lock (nativeArrays) {
      if (!nativeArrays.TryGetValue(decoded, out entry))
        return;
      nativeArrays.Remove(decoded);
    }
    if (entry.Value)
      MediaMetadataDecode_releaseDecodedMetadataItemPointerArray(entry.Key);
    else
      MediaMetadataDecode_releaseDecodedMetadataItemArray(entry.Key);
  }
#endregion
}

/* extra convenience constructors for knowlege of how decoded items are
 * traditionally populated */
public struct DecodedMetadataItem_s {
  /// <summary>
  /// Key used by every dictionary built here.
  /// </summary>
  public MetadataItemIDs id;
  /// <summary>
  /// Decides which field carries the data and which extract method accepts the item.
  /// </summary>
  public MetadataValueTypes value_type;
  /// <summary>
  /// Points to raw_len bytes for binary and ASCII items, and is zero for scalar items.
  /// </summary>
  public readonly IntPtr raw;
  public int raw_len;
  /// <summary>
  /// Scalar bits: ints and longs are stored sign-extended, doubles as their IEEE bit pattern.
  /// </summary>
  public UInt64 value;
  public DecodedMetadataItem_s(MetadataItemIDs itemId, byte[] rawBytes)
  {
    id = itemId;
    value_type = MetadataValueTypes.METADATA_VALTYPE_BINARY;
    // The struct never frees this unmanaged block, so whoever builds the item owns it.
    raw = Marshal.AllocHGlobal(rawBytes.Length);
    Marshal.Copy(rawBytes, 0, raw, rawBytes.Length);
    raw_len = rawBytes.Length;
    value = 0;
  }
  public DecodedMetadataItem_s(MetadataItemIDs itemId, string rawString)
  {
    id = itemId;
    value_type = MetadataValueTypes.METADATA_VALTYPE_ASCII;
    // Counts UTF-8 bytes, not characters. "é" gives raw_len 2, and no terminator is appended.
    raw_len = System.Text.Encoding.UTF8.GetByteCount(rawString);
    raw = Marshal.AllocHGlobal(raw_len);
    Marshal.Copy(System.Text.Encoding.UTF8.GetBytes(rawString),
                 0, raw, raw_len);
    value = 0;
  }
  public DecodedMetadataItem_s(MetadataItemIDs itemId, Int32 val)
  {
    id = itemId;
    value_type = MetadataValueTypes.METADATA_VALTYPE_INT;
    raw = new IntPtr();
    raw_len = 0;
    // Widening to Int64 first sign-extends: -1 is stored as 0xFFFFFFFFFFFFFFFF, which extractInt
    // reads back as -1.
    value = BitConverter.ToUInt64(BitConverter.GetBytes((Int64)val), 0);
  }
  public DecodedMetadataItem_s(MetadataItemIDs itemId, Int64 val)
  {
    id = itemId;
    value_type = MetadataValueTypes.METADATA_VALTYPE_LONG;
    raw = new IntPtr();
    raw_len = 0;
    value = BitConverter.ToUInt64(BitConverter.GetBytes((Int64)val), 0);
  }
  public DecodedMetadataItem_s(MetadataItemIDs itemId, double val)
  {
    id = itemId;
    value_type = MetadataValueTypes.METADATA_VALTYPE_FLOAT;
    raw = new IntPtr();
    raw_len = 0;
    // Stores the double's bits unchanged, matching how extractDouble reinterprets them.
    value = BitConverter.ToUInt64(BitConverter.GetBytes((double)val), 0);
  }
}
}
