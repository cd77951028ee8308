// Replacement of the library's EnumUtils: the values of an enum type.
using System;
using System.Linq;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Utilities {
  public static class EnumUtils {
    public static A[] GetValues<A>() where A : Enum => Enum.GetValues(typeof(A)).Cast<A>().ToArray();

    /// <summary>Some when the value is one the enum declares (read back from bytes, say), else None.</summary>
    public static Option<A> checkOpt<A>(A value) where A : Enum =>
      Enum.IsDefined(typeof(A), value) ? F.some(value) : Option<A>.None;
  }
}
