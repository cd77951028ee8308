// Replacement of the library's double extensions.
using System;

namespace com.beltelor.TLPLib.Extensions {
  public static class DoubleExts {
    public static long roundToLong(this double d) => (long) Math.Round(d);
  }
}
