// Replacement of the library's operations on lazy values.
using com.beltelor.TLPLib.Concurrent;

namespace com.beltelor.TLPLib.Functional {
  public static class LazyValExts {
    /// <summary>Completes with the value when it is computed (at once if it is already); it does not compute it.</summary>
    public static Future<A> asFuture<A>(this LazyVal<A> lazy) => Future.a<A>(promise => lazy.onComplete(promise.complete));

    /// <summary>The value once it is computed, else null (it is not computed by asking).</summary>
    public static A getOrNull<A>(this LazyVal<A> lazy) where A : class => lazy.isCompleted ? lazy.strict : null;

    /// <summary>The same lazy value, as one of a base type.</summary>
    public static LazyVal<B> upcast<A, B>(this LazyVal<A> lazy) where A : class, B => lazy;
  }
}
