// Replacement of the library's extensions on strings.
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class StringExts {
    /// <summary>StartsWith comparing the characters as they are (no culture rules).</summary>
    public static bool StartsWithFast(this string s, string prefix) => s.StartsWith(prefix, System.StringComparison.Ordinal);
    /// <summary>The string without the suffix at its end, when it has it.</summary>
    public static string ensureDoesNotEndWith(this string s, string suffix) =>
      s.EndsWith(suffix, System.StringComparison.Ordinal) ? s.Substring(0, s.Length - suffix.Length) : s;

    /// <summary>Both joined by the separator, or the one that is not empty.</summary>
    public static string joinOpt(this string s, string other, string separator) =>
      string.IsNullOrEmpty(other) ? s : string.IsNullOrEmpty(s) ? other : s + separator + other;

    /// <summary>The string, or None when it is null or empty.</summary>
    public static Option<string> nonEmptyOpt(this string s) => string.IsNullOrEmpty(s) ? Option<string>.None : F.some(s);

    public static bool isNullOrEmpty(this string s) => string.IsNullOrEmpty(s);
    public static bool isEmpty(this string s) => s.Length == 0;
    /// <summary>Whether it starts or ends with white space.</summary>
    public static bool isTrimmable(this string s) => s.Trim().Length != s.Length;
  }
}
