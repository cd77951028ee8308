// Replacement of the framework's TLPIAB: in-app billing of the game's products through the platform's store
// (StoreAccount). Billing is supported on phones (Android, iPhone) only. What was purchased is known only from the
// store account (which only a test pays into): by a purchase in this run, or by restoring purchases after a start.
// Nothing is kept in the game's own data, so no saved setting can mark a product purchased. A product the game does
// not sell is never purchased. The game's start gives the platform's billing set-up (InitData); where it has none,
// billing is not supported.
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.tlpiab {
  public static class TLPIAB {
    public class IOSInitData {
      public static readonly IOSInitData instance = new IOSInitData();
      IOSInitData() { }
    }

    public class AndroidInitData {
      /// <summary>The key the store signs the game's purchases with.</summary>
      public readonly string publicKey;
      public AndroidInitData(string publicKey) { this.publicKey = publicKey; }
    }

    /// <summary>The platform's billing set-up.</summary>
    public class InitData {
      public readonly Either<IOSInitData, AndroidInitData> platform;
      public InitData(Either<IOSInitData, AndroidInitData> platform) { this.platform = platform; }
    }

    public static ITLPIAB create(ImmutableArray<IAP> iaps) => new Billing(iaps, true);

    public static ITLPIAB create(
      LORVARELAnalytics analytics, Option<InitData> initData, ImmutableArray<IAP> iaps,
      Option<SweetPricingInitialized> sweetPricing, IAP.Store store
    ) => new Billing(iaps, initData.isSome);

    class Billing : ITLPIAB, ITLPSupportedIAB {
      readonly ImmutableArray<IAP> iaps;
      readonly Dictionary<string, IRxRef<bool>> purchased = new Dictionary<string, IRxRef<bool>>();
      public Future<Option<ITLPSupportedIAB>> billingSupported { get; }

      public Billing(ImmutableArray<IAP> iaps, bool setUp) {
        this.iaps = iaps;
        var platform = Application.platform;
        billingSupported = Future.successful(
          setUp && (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer)
            ? F.some<ITLPSupportedIAB>(this) : Option<ITLPSupportedIAB>.None
        );
      }

      IRxRef<bool> purchasedPref(IAP iap) {
        if (!purchased.TryGetValue(iap.uniqueId, out var pref)) purchased[iap.uniqueId] = pref = RxRef.a(false);
        return pref;
      }

      public IRxVal<bool> isPurchased(IAP iap) => purchasedPref(iap);
      public IAPState getState(IAP iap) => new IAPState(iap, isPurchased(iap));

      public Future<Option<PurchaseResult>> purchase(IAP iap) {
        if (!iaps.Any(sold => sold.uniqueId == iap.uniqueId)) {
          Log.d.error($"Can't purchase {iap}: the game does not sell it");
          return Future.successful(Option<PurchaseResult>.None);
        }
        if (!StoreAccount.pay(iap.uniqueId)) return Future.successful(Option<PurchaseResult>.None);
        purchasedPref(iap).value = true;
        return Future.successful(F.some(new PurchaseResult(iap, () => {
          StoreAccount.consume(iap.uniqueId);
          purchasedPref(iap).value = false;
        })));
      }

      public void trackStoreView() => StoreAccount.viewed();

      public void restorePurchases() {
        foreach (var iap in iaps.Where(iap => StoreAccount.owns(iap.uniqueId))) purchasedPref(iap).value = true;
      }
    }
  }
}
