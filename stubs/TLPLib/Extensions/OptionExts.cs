// Replacement of the library's Option extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class OptionExts {
    /// <summary>voidFold with the library's own action delegate.</summary>
    public static void voidFold<A>(this Option<A> opt, System.Action ifEmpty, System.Act<A> ifNonEmpty) =>
      opt.voidFold(ifEmpty, a => ifNonEmpty(a));

    public static A getOrNull<A>(this Option<A> opt) where A : class => opt.isSome ? opt.__unsafeGetValue : null;
    /// <summary>Runs the action on the value, if there is one.</summary>
    public static void voreach<A>(this Option<A> opt, Action<A> action) => opt.forEach(action);
    /// <summary>The sequence inside, or an empty one.</summary>
    public static IEnumerable<A> extract<A>(this Option<IEnumerable<A>> opt) => opt.isSome ? opt.__unsafeGetValue : Enumerable.Empty<A>();
    /// <summary>map with the library's own function delegate.</summary>
    public static Option<B> map<A, B>(this Option<A> opt, Fn<A, B> f) => opt.map(a => f(a));
  }
}
