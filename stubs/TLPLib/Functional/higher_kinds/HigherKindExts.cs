// Replacement of the library's narrowing of higher kinds back to their containers.
using com.beltelor.TLPLib.Concurrent;

namespace com.beltelor.TLPLib.Functional.higher_kinds {
  public static class HigherKindExts {
    public static Id<A> narrowK<A>(this HigherKind<Id.W, A> hkt) => (Id<A>) hkt;
    public static Future<A> narrowK<A>(this HigherKind<Future.W, A> hkt) => (Future<A>) hkt;
  }
}
