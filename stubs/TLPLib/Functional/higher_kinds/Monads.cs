// Replacement of the library's monad instances: Monads.i is the IMonad of each higher kind the code uses.
using System;
using com.beltelor.TLPLib.Concurrent;

namespace com.beltelor.TLPLib.Functional.higher_kinds {
  public sealed class Monads : IMonad<Id.W>, IMonad<Future.W> {
    public static readonly Monads i = new Monads();
    Monads() { }

    HigherKind<Id.W, A> IMonad<Id.W>.point<A>(A a) => Id.a(a);
    HigherKind<Id.W, B> IMonad<Id.W>.map<A, B>(HigherKind<Id.W, A> data, Func<A, B> mapper) =>
      Id.a(mapper(data.narrowK().a));
    HigherKind<Id.W, B> IMonad<Id.W>.flatMap<A, B>(HigherKind<Id.W, A> data, Func<A, HigherKind<Id.W, B>> mapper) =>
      mapper(data.narrowK().a);

    HigherKind<Future.W, A> IMonad<Future.W>.point<A>(A a) => Future.successful(a);
    HigherKind<Future.W, B> IMonad<Future.W>.map<A, B>(HigherKind<Future.W, A> data, Func<A, B> mapper) =>
      data.narrowK().map(mapper);
    HigherKind<Future.W, B> IMonad<Future.W>.flatMap<A, B>(
      HigherKind<Future.W, A> data, Func<A, HigherKind<Future.W, B>> mapper
    ) => data.narrowK().flatMap(a => mapper(a).narrowK());
  }
}
