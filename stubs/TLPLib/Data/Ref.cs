// Replacement of the library's Ref: a value that can be read and written.
using System;

namespace com.beltelor.TLPLib.Data {
  public interface Ref<A> : Val<A> {
    new A value { get; set; }
  }

  public static class Ref {
    public static Ref<A> a<A>(A value) => new SimpleRef<A> { value = value };

    /// <summary>A view of <paramref name="backing"/> as B: reads convert with <paramref name="get"/>, writes with <paramref name="set"/>.</summary>
    public static Ref<B> map<A, B>(this Ref<A> backing, Func<A, B> get, Func<B, A> set) => new MappedRef<A, B>(backing, get, set);

    sealed class SimpleRef<A> : Ref<A> {
      public A value { get; set; }
    }

    sealed class MappedRef<A, B> : Ref<B> {
      readonly Ref<A> backing;
      readonly Func<A, B> get;
      readonly Func<B, A> set;

      public MappedRef(Ref<A> backing, Func<A, B> get, Func<B, A> set) {
        this.backing = backing;
        this.get = get;
        this.set = set;
      }

      public B value {
        get => get(backing.value);
        set => backing.value = set(value);
      }
    }
  }
}
