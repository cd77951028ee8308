// Replacement of the maker's Google Analytics event: category, action and an optional label.
using System;

namespace com.beltelor.GoogleAnalytics {
  public struct GAEvent : IEquatable<GAEvent> {
    public readonly string category, action, label;

    public GAEvent(string category, string action, string label = null) {
      this.category = category;
      this.action = action;
      this.label = label;
    }

    public bool Equals(GAEvent other) => category == other.category && action == other.action && label == other.label;
    public override bool Equals(object obj) => obj is GAEvent other && Equals(other);
    public override int GetHashCode() => (category, action, label).GetHashCode();
    public override string ToString() => $"{nameof(GAEvent)}({category}, {action}, {label})";
  }
}
