// Replacement of the library's IAsyncOperation: the handle of an operation that may still be going on (the scripts
// only pass it along).
namespace com.beltelor.TLPLib.Concurrent {
  public interface IAsyncOperation { }
}
