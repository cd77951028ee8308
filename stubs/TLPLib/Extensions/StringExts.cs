// Replacement of the library's string extensions.
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class StringExts {
    /// <summary>The string, or None when it is null or empty.</summary>
    public static Option<string> nonEmptyOpt(this string s) => string.IsNullOrEmpty(s) ? Option<string>.None : F.some(s);
  }
}
