// Replacement of the library's IObserver: what events can be pushed into (a Subject is one). Files that also use
// the System namespace must name it in full (com.beltelor.TLPLib.Reactive.IObserver), as System has an IObserver too.
namespace com.beltelor.TLPLib.Reactive {
  public interface IObserver<in A> {
    void push(A value);
  }
}
