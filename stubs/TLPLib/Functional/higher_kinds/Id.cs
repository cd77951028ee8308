// Replacement of the library's Id: a plain value as a higher kind (the container that holds its value at once).
namespace com.beltelor.TLPLib.Functional.higher_kinds {
  public struct Id<A> : HigherKind<Id.W, A> {
    public readonly A a;
    public Id(A a) { this.a = a; }
    public static implicit operator A(Id<A> id) => id.a;
    public override string ToString() => $"Id({a})";
  }

  public static class Id {
    /// <summary>The witness type of <see cref="Id{A}"/>.</summary>
    public struct W { }
    public static Id<A> a<A>(A a) => new Id<A>(a);
  }
}
