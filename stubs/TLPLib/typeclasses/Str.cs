// Replacement of the library's Str typeclass: s() gives a value's text as shown to the player.
using System.Globalization;

namespace com.beltelor.TLPLib.Data.typeclasses {
  public static class Str {
    public static string s(this int a) => a.ToString(CultureInfo.InvariantCulture);
  }
}
