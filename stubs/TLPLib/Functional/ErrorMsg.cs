// Replacement of the library's ErrorMsg: an error message, with the engine object it is about if any.
using System;

namespace com.beltelor.TLPLib.Functional {
  public struct ErrorMsg : IEquatable<ErrorMsg> {
    public readonly string s;
    public readonly UnityEngine.Object context;

    public ErrorMsg(string s, UnityEngine.Object context = null) {
      this.s = s;
      this.context = context;
    }

    public bool Equals(ErrorMsg other) => s == other.s && ReferenceEquals(context, other.context);
    public override bool Equals(object obj) => obj is ErrorMsg other && Equals(other);
    public override int GetHashCode() => s?.GetHashCode() ?? 0;
    public override string ToString() => context ? $"{nameof(ErrorMsg)}({s}, context: {context})" : $"{nameof(ErrorMsg)}({s})";
  }
}
