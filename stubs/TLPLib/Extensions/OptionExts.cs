// Replacement of the library's Option extensions.
using System;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class OptionExts {
    /// <summary>voidFold with the library's own action delegate.</summary>
    public static void voidFold<A>(this Option<A> opt, System.Action ifEmpty, System.Act<A> ifNonEmpty) =>
      opt.voidFold(ifEmpty, a => ifNonEmpty(a));

    public static A getOrNull<A>(this Option<A> opt) where A : class => opt.isSome ? opt.__unsafeGetValue : null;
    /// <summary>map with the library's own function delegate.</summary>
    public static Option<B> map<A, B>(this Option<A> opt, Fn<A, B> f) => opt.map(a => f(a));
    /// <summary>The value as a sequence of none or one element.</summary>
    public static System.Collections.Generic.IEnumerable<A> asEnum<A>(this Option<A> opt) => opt;
  }
}
