// Replacement of the library's These: a first value and maybe a second one ("this", or "this and that"),
// the only shapes the game builds (a dialog's one or two buttons).

namespace com.beltelor.TLPLib.Functional {
  public sealed class These<A, B> {
    readonly A thisValue;
    readonly Option<B> thatValue;

    internal These(A thisValue, Option<B> thatValue) {
      this.thisValue = thisValue;
      this.thatValue = thatValue;
    }

    /// <summary>The first value and the second if there is one.</summary>
    public Tpl<A, Option<B>> asTuple() => F.t(thisValue, thatValue);

    public override string ToString() => thatValue.isSome ? $"Both({thisValue}, {thatValue})" : $"This({thisValue})";
  }

  public static class These {
    /// <summary>`a.thiz().t&lt;B&gt;()`: only a first value, the second's type named later.</summary>
    public static ThisBuilder<A> thiz<A>(this A a) => new ThisBuilder<A>(a);

    public struct ThisBuilder<A> {
      readonly A value;
      public ThisBuilder(A value) { this.value = value; }
      public These<A, B> t<B>() => F.thiz<A, B>(value);
    }
  }
}
