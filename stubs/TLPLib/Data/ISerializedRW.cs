// Replacement of the library's ISerializedRW: turns a value into bytes and reads it back from a position in bytes.
using System;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Data {
  public interface ISerializedRW<A> {
    byte[] serialize(A a);
    /// <summary>None when the bytes from startIndex on do not hold an A.</summary>
    Option<DeserializeInfo<A>> deserialize(byte[] serialized, int startIndex);
  }

  /// <summary>A value read from bytes, and how many bytes it took.</summary>
  public struct DeserializeInfo<A> {
    public readonly A value;
    public readonly int bytesRead;

    public DeserializeInfo(A value, int bytesRead) {
      this.value = value;
      this.bytesRead = bytesRead;
    }
  }

  sealed class LambdaSerializedRW<A> : ISerializedRW<A> {
    readonly Func<A, byte[]> serializeFn;
    readonly Func<byte[], int, Option<DeserializeInfo<A>>> deserializeFn;

    public LambdaSerializedRW(Func<A, byte[]> serializeFn, Func<byte[], int, Option<DeserializeInfo<A>>> deserializeFn) {
      this.serializeFn = serializeFn;
      this.deserializeFn = deserializeFn;
    }

    public byte[] serialize(A a) => serializeFn(a);

    public Option<DeserializeInfo<A>> deserialize(byte[] serialized, int startIndex) {
      if (startIndex < 0 || startIndex > serialized.Length) return Option<DeserializeInfo<A>>.None;
      return deserializeFn(serialized, startIndex);
    }
  }
}
