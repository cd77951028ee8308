/*
 * Inspector-editable purchase setup for a game: a permanent no-ads purchase, a permanent full-game
 * purchase and a subscription plans asset. all() tags each purchase with an id built from the
 * class and field names, and adds the subscription plans only for the Google Play store.
 * OnValidate runs the editor checks on the same items.
 */
using System;
using System.Linq;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.GameType {
  [Serializable, AdvancedInspector.AdvancedInspector(true)]
  public class GameIAPs : IMB_OnValidate {
    #region Nested types

    [Serializable, AdvancedInspector.AdvancedInspector(true)]
    public class NoAdsIAP : PermanentIAP {
      /// <summary>
      /// These constructor arguments are defaults for a newly created object; serialized inspector
      /// values replace them when the object is loaded.
      /// </summary>
      public NoAdsIAP() : base(
        new IAPListing { title = "Turn Ads Off - Forever!" },
        new Price(149),
        "no_ads",
        Option<SweetPricingGroup>.None
      ) { }

      public override bool onPurchaseDisablesAds => true;
    }

    [Serializable, AdvancedInspector.AdvancedInspector(true)]
    public class FullGameIAP : PermanentIAP {
      public FullGameIAP() : base(
        new IAPListing() { title = "Unlock All Content - Full Game Experience!" },
        new Price(599),
        "all_content",
        Option<SweetPricingGroup>.None
      ) {}

      /// <summary>
      /// Like the no-ads purchase, buying the full game also turns ads off.
      /// </summary>
      public override bool onPurchaseDisablesAds => true;
    }
    #endregion
    
    [SerializeField, FormerlySerializedAs("noAds")] NoAdsIAP _noAds;
    [SerializeField, FormerlySerializedAs("fullGame")] FullGameIAP _fullGame;
    [SerializeField, NotNull] SubscriptionPlans _subscriptionPlans;

    public NoAdsIAP noAds => _noAds;
    public FullGameIAP fullGame => _fullGame;
    public SubscriptionPlans subscriptionPlans => _subscriptionPlans;

    /// <summary>
    /// Rebuilt on each read, so every call gets a fresh two-element array with ids GameIAPs._noAds
    /// and GameIAPs._fullGame.
    /// </summary>
    UnvalidatedIAP[] baseIaps => new[] {
      new UnvalidatedIAP($"{nameof(GameIAPs)}.{nameof(_noAds)}", _noAds),
      new UnvalidatedIAP($"{nameof(GameIAPs)}.{nameof(_fullGame)}", _fullGame),
    };

    public UnvalidatedIAP[] all(IAP.StoreKind store) {
      var iaps = baseIaps;

      // Other stores get only the two base items; on Google Play the plans asset goes through
      // assertIsSet, and each plan is given the prefix GameIAPs._subscriptionPlans.
      if (store == IAP.StoreKind.GooglePlay)
        iaps = iaps.concat(
          _subscriptionPlans.assertIsSet(nameof(_subscriptionPlans)).all
            .Select(a => a.withPrefix($"{nameof(GameIAPs)}.{nameof(_subscriptionPlans)}.")).ToArray()
        );
      
      return iaps;
    }

    public void OnValidate() {
      foreach (var item in baseIaps) item.iap.onValidate();
      // The null-conditional skips plan validation when no plans asset is assigned.
      _subscriptionPlans?.onValidate();
    }
  }
}
