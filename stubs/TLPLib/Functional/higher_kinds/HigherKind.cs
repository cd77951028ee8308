// Replacement of the library's higher kinds: HigherKind<W, A> is "an A inside the container named by the witness
// type W" (Id.W, Future.W), so that one piece of code can work on any such container through its IMonad<W>.
namespace com.beltelor.TLPLib.Functional.higher_kinds {
  public interface HigherKind<W, A> { }
}
