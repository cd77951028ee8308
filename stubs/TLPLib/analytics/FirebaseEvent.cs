// Replacement of the library's FirebaseEvent: building Firebase event parameters (text, whole or real numbers).
using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Android.Bindings.com.google.firebase.analytics {
  public static class FirebaseEvent {
    /// <summary>Firebase keeps text parameters up to this many characters.</summary>
    public const int MAX_PARAM_VALUE_LENGTH = 100;

    /// <summary>Whether a text parameter is cut to <see cref="MAX_PARAM_VALUE_LENGTH"/>.</summary>
    public enum Trim : byte { DONT, DO }

    public static IDictionary<string, OneOf<string, long, double>> createEmptyParams() =>
      new Dictionary<string, OneOf<string, long, double>>();

    public static OneOf<string, long, double> param(long value) => new OneOf<string, long, double>(value);
    public static OneOf<string, long, double> param(double value) => new OneOf<string, long, double>(value);

    public static OneOf<string, long, double> firebaseParam(this string value, Trim length = Trim.DONT) =>
      new OneOf<string, long, double>(
        length == Trim.DO && value.Length > MAX_PARAM_VALUE_LENGTH ? value.Substring(0, MAX_PARAM_VALUE_LENGTH) : value
      );

    public static OneOf<string, long, double> firebaseParam(this long value) => param(value);
  }
}
