// Replacement of the library's monad type class over higher kinds: put a value into a container, map and flatMap it.
using System;

namespace com.beltelor.TLPLib.Functional.higher_kinds {
  public interface IMonad<W> {
    HigherKind<W, A> point<A>(A a);
    HigherKind<W, B> map<A, B>(HigherKind<W, A> data, Func<A, B> mapper);
    HigherKind<W, B> flatMap<A, B>(HigherKind<W, A> data, Func<A, HigherKind<W, B>> mapper);
  }
}
