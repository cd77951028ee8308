// Replacement of the framework's IDelayedInitSubsystem: a part of the framework that starts when the game first tries
// it (tryInit) and can start; its future completes then.
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.Init {
  public interface IDelayedInitSubsystem<A> {
    Future<A> future { get; }
    /// <summary>Starts the part unless it runs already; None while it can't start yet.</summary>
    Option<A> tryInit();
  }
}
