// Replacement of the library's tuples.
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Functional {
  public sealed class Tpl<A, B> : IEquatable<Tpl<A, B>> {
    public readonly A _1;
    public readonly B _2;
    public Tpl(A a, B b) { _1 = a; _2 = b; }
    public void Deconstruct(out A a, out B b) { a = _1; b = _2; }
    /// <summary>Runs the action with both values.</summary>
    public void ua(Action<A, B> action) => action(_1, _2);

    public bool Equals(Tpl<A, B> other) =>
      other != null && EqualityComparer<A>.Default.Equals(_1, other._1) && EqualityComparer<B>.Default.Equals(_2, other._2);
    public override bool Equals(object obj) => Equals(obj as Tpl<A, B>);
    public override int GetHashCode() => (_1, _2).GetHashCode();
    public override string ToString() => $"({_1}, {_2})";
  }

  public sealed class Tpl<A, B, C> : IEquatable<Tpl<A, B, C>> {
    public readonly A _1;
    public readonly B _2;
    public readonly C _3;
    public Tpl(A a, B b, C c) { _1 = a; _2 = b; _3 = c; }
    public void Deconstruct(out A a, out B b, out C c) { a = _1; b = _2; c = _3; }

    public bool Equals(Tpl<A, B, C> other) =>
      other != null && EqualityComparer<A>.Default.Equals(_1, other._1) && EqualityComparer<B>.Default.Equals(_2, other._2)
      && EqualityComparer<C>.Default.Equals(_3, other._3);
    public override bool Equals(object obj) => Equals(obj as Tpl<A, B, C>);
    public override int GetHashCode() => (_1, _2, _3).GetHashCode();
    public override string ToString() => $"({_1}, {_2}, {_3})";
  }

  public sealed class Tpl<A, B, C, D> : IEquatable<Tpl<A, B, C, D>> {
    public readonly A _1;
    public readonly B _2;
    public readonly C _3;
    public readonly D _4;
    public Tpl(A a, B b, C c, D d) { _1 = a; _2 = b; _3 = c; _4 = d; }
    public void Deconstruct(out A a, out B b, out C c, out D d) { a = _1; b = _2; c = _3; d = _4; }

    public bool Equals(Tpl<A, B, C, D> other) =>
      other != null && EqualityComparer<A>.Default.Equals(_1, other._1) && EqualityComparer<B>.Default.Equals(_2, other._2)
      && EqualityComparer<C>.Default.Equals(_3, other._3) && EqualityComparer<D>.Default.Equals(_4, other._4);
    public override bool Equals(object obj) => Equals(obj as Tpl<A, B, C, D>);
    public override int GetHashCode() => (_1, _2, _3, _4).GetHashCode();
    public override string ToString() => $"({_1}, {_2}, {_3}, {_4})";
  }

  /// <summary>Makes tuples (as F.t does).</summary>
  public static class Tpl {
    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    /// <summary>The tuple with its second element mapped.</summary>
    public static Tpl<A, C> map2<A, B, C>(this Tpl<A, B> tpl, Func<B, C> mapper) => t(tpl._1, mapper(tpl._2));
    /// <summary>Runs the action on the tuple's elements.</summary>
    public static void apply<A, B>(this Tpl<A, B> tpl, Action<A, B> action) => action(tpl._1, tpl._2);
  }
}
