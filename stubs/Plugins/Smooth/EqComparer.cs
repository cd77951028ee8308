// Stand-in for Smooth.Foundations' EqComparer: the default equality comparer of a type.
using System.Collections.Generic;

namespace Smooth.Collections {
  public static class EqComparer<T> {
    public static readonly IEqualityComparer<T> Default = EqualityComparer<T>.Default;
  }
}
