/*
 * Value type pairing a notification's title and text, equal only when both strings match.
 */
using System;

namespace Assets.Code.Daily {
  /// <summary>The title and text of a local notification.</summary>
  public struct NotificationTexts : IEquatable<NotificationTexts> {
    public readonly string title, text;

    public NotificationTexts(string title, string text) {
      this.title = title;
      this.text = text;
    }

    public override string ToString() => $"NotificationTexts(title: {title}, text: {text})";

    public bool Equals(NotificationTexts other) => title == other.title && text == other.text;
    public override bool Equals(object obj) => obj is NotificationTexts other && Equals(other);

    public override int GetHashCode() {
      // Null strings hash as 0; multiplying the title hash by the prime 397 before the XOR keeps
      // swapped title and text from always colliding, and unchecked lets the product wrap instead
      // of throwing.
      unchecked { return ((title?.GetHashCode() ?? 0) * 397) ^ (text?.GetHashCode() ?? 0); }
    }
  }
}
