// Replacement of the library's OperatorUtils: applies an Operator to two values.
using System;

namespace com.beltelor.TLPLib.Compare {
  public static class OperatorUtils {
    /// <summary>Whether "<paramref name="a"/> <paramref name="op"/> <paramref name="b"/>" holds.</summary>
    public static bool compare<A>(Operator op, A a, A b) where A : IComparable<A> {
      var c = a.CompareTo(b);
      switch (op) {
        case Operator.Equal: return c == 0;
        case Operator.NotEqual: return c != 0;
        case Operator.Less: return c < 0;
        case Operator.LessOrEqual: return c <= 0;
        case Operator.More: return c > 0;
        case Operator.MoreOrEqual: return c >= 0;
        default: throw new ArgumentOutOfRangeException(nameof(op), op, null);
      }
    }
  }
}
