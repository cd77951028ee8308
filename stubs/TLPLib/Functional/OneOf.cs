// Replacement of the library's OneOf: a value of one of three kinds.
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Functional {
  public struct OneOf<A, B, C> : IEquatable<OneOf<A, B, C>> {
    enum Kind : byte { A, B, C }

    readonly Kind kind;
    readonly A a;
    readonly B b;
    readonly C c;

    public OneOf(A a) : this() { kind = Kind.A; this.a = a; }
    public OneOf(B b) : this() { kind = Kind.B; this.b = b; }
    public OneOf(C c) : this() { kind = Kind.C; this.c = c; }

    public R fold<R>(Func<A, R> onA, Func<B, R> onB, Func<C, R> onC) =>
      kind == Kind.A ? onA(a) : kind == Kind.B ? onB(b) : onC(c);

    public bool Equals(OneOf<A, B, C> other) =>
      kind == other.kind && (
        kind == Kind.A ? EqualityComparer<A>.Default.Equals(a, other.a) :
        kind == Kind.B ? EqualityComparer<B>.Default.Equals(b, other.b) :
        EqualityComparer<C>.Default.Equals(c, other.c)
      );
    public override bool Equals(object obj) => obj is OneOf<A, B, C> other && Equals(other);
    public override int GetHashCode() => fold(x => x?.GetHashCode() ?? 0, x => x?.GetHashCode() ?? 0, x => x?.GetHashCode() ?? 0);
    public override string ToString() => fold(x => $"{x}", x => $"{x}", x => $"{x}");
  }
}
