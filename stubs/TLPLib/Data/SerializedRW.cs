// Replacement of the library's SerializedRW: serializers of the basic values and the combinators that build
// serializers of bigger values from them. Numbers are little-endian; strings, arrays and sets carry their length
// before them; an Option carries a flag byte before its value.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  public static class SerializedRW {
    static Option<DeserializeInfo<A>> read<A>(A value, int bytesRead) => F.some(new DeserializeInfo<A>(value, bytesRead));

    static ISerializedRW<A> fixedSize<A>(int size, Func<A, byte[]> serialize, Func<byte[], int, A> deserialize) =>
      new LambdaSerializedRW<A>(
        serialize,
        (bytes, i) => i + size <= bytes.Length ? read(deserialize(bytes, i), size) : Option<DeserializeInfo<A>>.None
      );

    public static readonly ISerializedRW<byte> byte_ = fixedSize(1, b => new[] { b }, (bytes, i) => bytes[i]);
    public static readonly ISerializedRW<bool> boolean = fixedSize(1, b => new[] { b ? (byte) 1 : (byte) 0 }, (bytes, i) => bytes[i] != 0);
    public static readonly ISerializedRW<ushort> uShort = fixedSize(2, BitConverter.GetBytes, BitConverter.ToUInt16);
    public static readonly ISerializedRW<int> integer = fixedSize(4, BitConverter.GetBytes, BitConverter.ToInt32);
    public static readonly ISerializedRW<uint> uInteger = fixedSize(4, BitConverter.GetBytes, BitConverter.ToUInt32);
    public static readonly ISerializedRW<float> flt = fixedSize(4, BitConverter.GetBytes, BitConverter.ToSingle);
    public static readonly ISerializedRW<Guid> guid =
      fixedSize(16, g => g.ToByteArray(), (bytes, i) => new Guid(new ReadOnlySpan<byte>(bytes, i, 16)));
    public static readonly ISerializedRW<Vector3> vector3 = fixedSize(
      12,
      v => BitConverter.GetBytes(v.x).Concat(BitConverter.GetBytes(v.y)).Concat(BitConverter.GetBytes(v.z)).ToArray(),
      (bytes, i) => new Vector3(BitConverter.ToSingle(bytes, i), BitConverter.ToSingle(bytes, i + 4), BitConverter.ToSingle(bytes, i + 8))
    );

    /// <summary>UTF-8, after its length in bytes.</summary>
    public static readonly ISerializedRW<string> str = new LambdaSerializedRW<string>(
      s => {
        var bytes = Encoding.UTF8.GetBytes(s);
        return BitConverter.GetBytes(bytes.Length).Concat(bytes).ToArray();
      },
      (bytes, i) => integer.deserialize(bytes, i).flatMap(length => {
        var start = i + length.bytesRead;
        return length.value >= 0 && start + length.value <= bytes.Length
          ? read(Encoding.UTF8.GetString(bytes, start, length.value), length.bytesRead + length.value)
          : Option<DeserializeInfo<string>>.None;
      })
    );

    /// <summary>A serializer of B through A: <paramref name="deserializeConversion"/> may refuse a value (None).</summary>
    public static ISerializedRW<B> map<A, B>(
      ISerializedRW<A> rw, Func<A, Option<B>> deserializeConversion, Func<B, A> serializeConversion
    ) => new LambdaSerializedRW<B>(
      b => rw.serialize(serializeConversion(b)),
      (bytes, i) => rw.deserialize(bytes, i).flatMap(info =>
        deserializeConversion(info.value).map(b => new DeserializeInfo<B>(b, info.bytesRead))
      )
    );

    /// <summary>As map; a conversion that throws refuses the value.</summary>
    public static ISerializedRW<B> mapTry<A, B>(
      ISerializedRW<A> rw, Func<A, B> deserializeConversion, Func<B, A> serializeConversion
    ) => map(rw, a => {
      try { return F.some(deserializeConversion(a)); }
      catch (Exception) { return Option<B>.None; }
    }, serializeConversion);

    public static ISerializedRW<Option<A>> opt<A>(ISerializedRW<A> rw) => new LambdaSerializedRW<Option<A>>(
      o => o.fold(new byte[] { 0 }, a => new byte[] { 1 }.Concat(rw.serialize(a)).ToArray()),
      (bytes, i) => boolean.deserialize(bytes, i).flatMap(isSome =>
        isSome.value
          ? rw.deserialize(bytes, i + 1).map(a => new DeserializeInfo<Option<A>>(F.some(a.value), a.bytesRead + 1))
          : read(Option<A>.None, 1)
      )
    );

    /// <summary>A flag byte (0 for Left, 1 for Right), then the value.</summary>
    public static ISerializedRW<Either<A, B>> either<A, B>(ISerializedRW<A> aRW, ISerializedRW<B> bRW) =>
      new LambdaSerializedRW<Either<A, B>>(
        e => e.fold(a => new byte[] { 0 }.Concat(aRW.serialize(a)), b => new byte[] { 1 }.Concat(bRW.serialize(b))).ToArray(),
        (bytes, i) => byte_.deserialize(bytes, i).flatMap(tag =>
          tag.value == 0 ? aRW.deserialize(bytes, i + 1).map(a => new DeserializeInfo<Either<A, B>>(Either<A, B>.Left(a.value), a.bytesRead + 1))
          : tag.value == 1 ? bRW.deserialize(bytes, i + 1).map(b => new DeserializeInfo<Either<A, B>>(Either<A, B>.Right(b.value), b.bytesRead + 1))
          : Option<DeserializeInfo<Either<A, B>>>.None
        )
      );

    static ISerializedRW<C> collection<A, C>(ISerializedRW<A> rw, Func<C, ICollection<A>> items, Func<List<A>, C> create) =>
      new LambdaSerializedRW<C>(
        c => {
          var all = items(c);
          return BitConverter.GetBytes(all.Count).Concat(all.SelectMany(rw.serialize)).ToArray();
        },
        (bytes, i) => integer.deserialize(bytes, i).flatMap(count => {
          if (count.value < 0) return Option<DeserializeInfo<C>>.None;
          var list = new List<A>();
          var read = count.bytesRead;
          for (var n = 0; n < count.value; n++) {
            if (!rw.deserialize(bytes, i + read).valueOut(out var item)) return Option<DeserializeInfo<C>>.None;
            list.Add(item.value);
            read += item.bytesRead;
          }
          return F.some(new DeserializeInfo<C>(create(list), read));
        })
      );

    public static ISerializedRW<ImmutableArray<A>> immutableArray<A>(ISerializedRW<A> rw) =>
      collection<A, ImmutableArray<A>>(rw, a => a, list => list.ToImmutableArray());

    public static ISerializedRW<ImmutableHashSet<A>> immutableHashSet<A>(ISerializedRW<A> rw) =>
      collection<A, ImmutableHashSet<A>>(rw, set => set.ToArray(), list => list.ToImmutableHashSet());

    /// <summary>Several values one after the other, read back into one value by <paramref name="create"/>.</summary>
    static ISerializedRW<R> sequence<R>(Func<object[], R> create, params (Func<R, byte[]> write, Func<byte[], int, Option<DeserializeInfo<object>>> read)[] parts) =>
      new LambdaSerializedRW<R>(
        r => parts.SelectMany(p => p.write(r)).ToArray(),
        (bytes, i) => {
          var values = new object[parts.Length];
          var read = 0;
          for (var n = 0; n < parts.Length; n++) {
            if (!parts[n].read(bytes, i + read).valueOut(out var part)) return Option<DeserializeInfo<R>>.None;
            values[n] = part.value;
            read += part.bytesRead;
          }
          return F.some(new DeserializeInfo<R>(create(values), read));
        }
      );

    static (Func<R, byte[]>, Func<byte[], int, Option<DeserializeInfo<object>>>) part<R, A>(ISerializedRW<A> rw, Func<R, A> get) =>
      (r => rw.serialize(get(r)), (bytes, i) => rw.deserialize(bytes, i).map(a => new DeserializeInfo<object>(a.value, a.bytesRead)));

    public static ISerializedRW<R> and<A, B, R>(
      ISerializedRW<A> aRW, ISerializedRW<B> bRW, Func<A, B, R> mapper, Func<R, A> getA, Func<R, B> getB
    ) => sequence(v => mapper((A) v[0], (B) v[1]), part(aRW, getA), part(bRW, getB));

    public static ISerializedRW<R> and<A, B, C, D, R>(
      ISerializedRW<A> aRW, ISerializedRW<B> bRW, ISerializedRW<C> cRW, ISerializedRW<D> dRW,
      Func<A, B, C, D, R> mapper, Func<R, A> getA, Func<R, B> getB, Func<R, C> getC, Func<R, D> getD
    ) => sequence(
      v => mapper((A) v[0], (B) v[1], (C) v[2], (D) v[3]), part(aRW, getA), part(bRW, getB), part(cRW, getC), part(dRW, getD)
    );

    public static ISerializedRW<Tpl<A, B>> tpl<A, B>(ISerializedRW<A> aRW, ISerializedRW<B> bRW) =>
      and(aRW, bRW, F.t, t => t._1, t => t._2);

    public static ISerializedRW<Tpl<A, B, C>> tpl<A, B, C>(ISerializedRW<A> aRW, ISerializedRW<B> bRW, ISerializedRW<C> cRW) =>
      sequence(v => F.t((A) v[0], (B) v[1], (C) v[2]), part(aRW, (Tpl<A, B, C> t) => t._1), part(bRW, (Tpl<A, B, C> t) => t._2), part(cRW, (Tpl<A, B, C> t) => t._3));
  }
}
