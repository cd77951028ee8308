// Replacement of the library's SerializedRW combinators written after a serializer (rw.map(...), rw.opt(), ...):
// they are the ones of SerializedRW.
using System;
using System.Collections.Immutable;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Data {
  public static class SerializedRWOps {
    public static ISerializedRW<B> map<A, B>(
      this ISerializedRW<A> rw, Func<A, Option<B>> deserializeConversion, Func<B, A> serializeConversion
    ) => SerializedRW.map(rw, deserializeConversion, serializeConversion);

    public static ISerializedRW<Option<A>> opt<A>(this ISerializedRW<A> rw) => SerializedRW.opt(rw);

    public static ISerializedRW<ImmutableHashSet<A>> immutableHashSet<A>(this ISerializedRW<A> rw) =>
      SerializedRW.immutableHashSet(rw);

    public static ISerializedRW<R> and<A, B, R>(
      this ISerializedRW<A> aRW, ISerializedRW<B> bRW, Func<A, B, R> mapper, Func<R, A> getA, Func<R, B> getB
    ) => SerializedRW.and(aRW, bRW, mapper, getA, getB);

    public static ISerializedRW<R> and<A, B, C, D, R>(
      this ISerializedRW<A> aRW, ISerializedRW<B> bRW, ISerializedRW<C> cRW, ISerializedRW<D> dRW,
      Func<A, B, C, D, R> mapper, Func<R, A> getA, Func<R, B> getB, Func<R, C> getC, Func<R, D> getD
    ) => SerializedRW.and(aRW, bRW, cRW, dRW, mapper, getA, getB, getC, getD);
  }
}
