// Replacement of the library's EnumUtils: the values of an enum type.
using System;
using System.Linq;

namespace com.beltelor.TLPLib.Utilities {
  public static class EnumUtils {
    public static A[] GetValues<A>() where A : Enum => Enum.GetValues(typeof(A)).Cast<A>().ToArray();
  }
}
