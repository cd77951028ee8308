// Replacement of the library's ASyncOperationFake: the operation handle of something that was done at once.
namespace com.beltelor.TLPLib.Concurrent {
  public sealed class ASyncOperationFake : IAsyncOperation {
    public static readonly ASyncOperationFake instance = new ASyncOperationFake();
    ASyncOperationFake() { }
  }
}
