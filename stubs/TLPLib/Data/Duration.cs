// Replacement of the library's Duration: a span of time in milliseconds, made from numbers with seconds().
using System;
using com.beltelor.TLPLib.Configuration;

namespace com.beltelor.TLPLib.Data {
  [Serializable]
  public struct Duration : IEquatable<Duration> {
    public readonly int millis;

    public Duration(int millis) { this.millis = millis; }

    public static Duration fromSeconds(float seconds) => new Duration((int) Math.Round(seconds * 1000));

    public float seconds => millis / 1000f;

    /// <summary>A duration in config: a number of seconds.</summary>
    public static readonly Config.Parser<object, Duration> configParser = Config.floatParser.map(fromSeconds);

    public static implicit operator TimeSpan(Duration d) => TimeSpan.FromMilliseconds(d.millis);

    public static Duration operator +(Duration a, Duration b) => new Duration(a.millis + b.millis);
    public static bool operator <(Duration a, Duration b) => a.millis < b.millis;
    public static bool operator >(Duration a, Duration b) => a.millis > b.millis;

    public bool Equals(Duration other) => millis == other.millis;
    public override bool Equals(object obj) => obj is Duration d && Equals(d);
    public override int GetHashCode() => millis;
    public override string ToString() => $"{nameof(Duration)}({millis}ms)";
  }

  public static class DurationExts {
    public static Duration seconds(this float seconds) => Duration.fromSeconds(seconds);
    public static Duration seconds(this int seconds) => new Duration(seconds * 1000);
    public static Duration milli(this int millis) => new Duration(millis);
    public static Duration millis(this int millis) => new Duration(millis);
    public static Duration second(this int seconds) => seconds.seconds();
    public static Duration minutes(this int minutes) => new Duration(minutes * 60 * 1000);
    public static Duration hours(this int hours) => new Duration(hours * 60 * 60 * 1000);
  }
}
