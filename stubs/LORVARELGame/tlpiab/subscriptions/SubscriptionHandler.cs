// Replacement of the framework's SubscriptionHandler: the player's subscription to one of the maker's services, as
// the store's billing knows it. There is no subscription server here: the subscription is active while the player
// owns one of its plans in the store, and checking asks the store account again (restoring purchases).
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.tlpiab.subscriptions {
  public class SubscriptionHandler : ISubscriptionHandler {
    public delegate ISubscriptionHandler Factory(
      ITLPIAB iab, string serviceName, ImmutableList<SubscriptionIAP> plans, LORVARELAnalytics analytics
    );

    /// <summary>Makes the handler, in builds that have subscriptions.</summary>
    public static readonly Option<Factory> factory =
      F.some<Factory>((iab, serviceName, plans, analytics) => new SubscriptionHandler(iab, serviceName, plans));

    readonly ITLPIAB iab;
    readonly string serviceName;

    public IRxVal<bool> subscriptionActive { get; }
    public IRxVal<bool> contactingServer { get; } = RxVal.cached(false);

    SubscriptionHandler(ITLPIAB iab, string serviceName, ImmutableList<SubscriptionIAP> plans) {
      this.iab = iab;
      this.serviceName = serviceName;
      subscriptionActive = RxValOps.anyOf(plans.Select(plan => iab.isPurchased(plan)));
    }

    /// <summary>Some(whether a plan is owned) once the store answered; None where there is no store.</summary>
    public Future<Option<bool>> checkIfSubscribed() =>
      iab.billingSupported.map(supported => supported.map(store => {
        store.restorePurchases();
        if (Log.d.isDebug()) Log.d.debug($"{serviceName} subscription active: {subscriptionActive.value}");
        return subscriptionActive.value;
      }));
  }
}
