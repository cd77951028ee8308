// Replacement of the library's Range: whole numbers from `from` to `to`, both included.
using System;

namespace com.beltelor.TLPLib.Data {
  [Serializable]
  public struct Range : IEquatable<Range> {
    public int from, to;

    public Range(int from, int to) {
      this.from = from;
      this.to = to;
    }

    /// <summary>The number that far along the range, rounded.</summary>
    public int this[Percentage p] => from + (int) Math.Round((to - from) * p.value);

    public bool Equals(Range other) => from == other.from && to == other.to;
    public override bool Equals(object obj) => obj is Range r && Equals(r);
    public override int GetHashCode() => from * 397 ^ to;
    public override string ToString() => $"{nameof(Range)}({from} to {to})";
  }
}
