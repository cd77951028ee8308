// Replacement of the library's FileCachedBlob: an ICachedBlob kept in a file, serialized with an ISerializedRW.
// The last value read or stored is kept in memory.
using System;
using System.IO;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Filesystem;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.caching {
  public static class FileCachedBlob {
    public static ICachedBlob<A> a<A>(ISerializedRW<A> rw, PathStr path, A defaultValue) =>
      new FileCachedBlob<A>(rw, path, defaultValue);
  }

  public sealed class FileCachedBlob<A> : ICachedBlob<A> {
    readonly ISerializedRW<A> rw;
    readonly PathStr path;
    readonly A defaultValue;
    Option<A> cached = Option<A>.None;

    public FileCachedBlob(ISerializedRW<A> rw, PathStr path, A defaultValue) {
      this.rw = rw;
      this.path = path;
      this.defaultValue = defaultValue;
    }

    public Option<Try<A>> read() {
      foreach (var value in cached) return F.some(new Try<A>(value));
      if (!File.Exists(path.path)) return F.some(new Try<A>(defaultValue));
      byte[] bytes;
      try { bytes = File.ReadAllBytes(path.path); }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
        return Option<Try<A>>.None;
      }
      var info = rw.deserialize(bytes, 0);
      if (info.isNone || info.__unsafeGetValue.bytesRead != bytes.Length)
        return F.some(new Try<A>(new InvalidDataException($"{path} does not hold a stored value")));
      cached = F.some(info.__unsafeGetValue.value);
      return F.some(new Try<A>(cached.__unsafeGetValue));
    }

    public Try<Unit> store(A data) {
      try {
        var folder = Path.GetDirectoryName(path.path);
        if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
        File.WriteAllBytes(path.path, rw.serialize(data));
        cached = F.some(data);
        return new Try<Unit>(F.unit);
      }
      catch (Exception e) {
        cached = Option<A>.None;
        return new Try<Unit>(e);
      }
    }

    public Try<Unit> clear() {
      try {
        File.Delete(path.path);
        cached = Option<A>.None;
        return new Try<Unit>(F.unit);
      }
      catch (Exception e) {
        return new Try<Unit>(e);
      }
    }
  }
}
