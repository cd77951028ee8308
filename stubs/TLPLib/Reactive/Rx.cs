// Replacement of the library's Rx constructors: eqRef is a reactive value that tells its subscribers only of values
// not equal to the one it has.
namespace com.beltelor.TLPLib.Reactive {
  public static class Rx {
    public static IRxRef<A> eqRef<A>(A value) => RxRef.a(value);
  }
}
