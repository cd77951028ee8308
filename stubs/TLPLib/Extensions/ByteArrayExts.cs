// Replacement of the library's extensions on byte arrays.
using System;

namespace com.beltelor.TLPLib.Extensions {
  public static class ByteArrayExts {
    /// <summary>A 16-byte guid folded into 64 bits: its two halves xor-ed.</summary>
    public static ulong guidAsULong(this byte[] guid) => BitConverter.ToUInt64(guid, 0) ^ BitConverter.ToUInt64(guid, 8);
  }
}
