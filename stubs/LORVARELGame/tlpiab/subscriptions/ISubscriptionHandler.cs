// Replacement of the framework's ISubscriptionHandler: the player's subscription as its server knows it: whether one
// is active now, whether the server is being asked, and asking it (None when it can't be reached).
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.tlpiab.subscriptions {
  public interface ISubscriptionHandler {
    IRxVal<bool> subscriptionActive { get; }
    IRxVal<bool> contactingServer { get; }
    Future<Option<bool>> checkIfSubscribed();
  }
}
