// Replacement of the library's RxVal helpers (smallest version, for the sound module's AudioSettings; the reactive
// operators belong with the models' helpers): reactive values that are not set from outside.
namespace com.beltelor.TLPLib.Reactive {
  public static class RxVal {
    /// <summary>A value that stays as given.</summary>
    public static IRxVal<A> cached<A>(A value) => new RxRef<A>(value);
  }
}
