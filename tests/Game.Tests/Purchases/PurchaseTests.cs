/*
 * Tests the game's in-app purchases through billing built from the game's own product list for a
 * chosen store. A product is refused until the store account approves a payment for it, and it
 * comes back through restore after the engine's data is reset. Products are offered per store, and
 * billing is absent on a platform without one. A subscribe button shows a plan's price and billing
 * period. The constructor runs before each test, clears the store account, sets the platform to
 * Android and fills the products, so every test starts with no payments and with billing
 * supported.
 */
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using Assets.Code.GameType;
using Assets.Code.UI;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Components;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Purchases {
  public class PurchaseTests : EngineTest {
    /// <summary>
    /// Its private product fields start unset and are filled through `set` in the constructor
    /// before any test reads `noAds`, `fullGame` or `subscriptionPlans`.
    /// </summary>
    readonly GameIAPs gameIAPs = new GameIAPs();

    public PurchaseTests() {
      // xUnit builds a new instance for each test, so this reset runs before each one and leaves
      // no approved payment from an earlier test.
      StoreAccount.reset();
      EngineLoop.platform = RuntimePlatform.Android;
      set(gameIAPs, "_noAds", new GameIAPs.NoAdsIAP());
      set(gameIAPs, "_fullGame", new GameIAPs.FullGameIAP());
      set(gameIAPs, "_subscriptionPlans", ScriptableObject.CreateInstance<SubscriptionPlans>());
    }

    /// <summary>
    /// Builds billing over only the products that `all(store)` lists for that store. App Store
    /// billing therefore never sees the subscription plans, which is why a paid plan is refused
    /// there.
    /// </summary>
    ITLPIAB billing(IAP.StoreKind store) =>
      TLPIAB.create(gameIAPs.all(store).Select(p => p.iap).ToImmutableArray());

    /// <summary>
    /// Unwraps the support check and assumes billing is supported. The last test shows a platform
    /// where it is none, so call this only on Android.
    /// </summary>
    static ITLPSupportedIAB supported(ITLPIAB iab) => iab.billingSupported.value.get.get;

    [Fact]
    public void aProductIsRefusedUntilThePlayerPaysAndComesBackByRestoreAfterAReinstall() {
      var iab = billing(IAP.StoreKind.GooglePlay);
      var noAds = gameIAPs.noAds;
      // With no approved payment the purchase completes with None and nothing is marked purchased.
      Assert.True(supported(iab).purchase(noAds).value.get.isNone);
      Assert.False(iab.isPurchased(noAds).value);

      // The approval names only no_ads's id, so the full game stays unpurchased after this
      // purchase succeeds.
      StoreAccount.approvePayment(noAds.uniqueId);
      Assert.True(supported(iab).purchase(noAds).value.get.isSome);
      Assert.True(iab.isPurchased(noAds).value);
      Assert.False(iab.isPurchased(gameIAPs.fullGame).value);
      // a payment buys one purchase
      Assert.True(supported(iab).purchase(noAds).value.get.isNone);

      // Stands for a reinstall: the engine is reset and its data path moved to a new folder, so
      // nothing saved before is found. The platform is set again after the reset so billing stays
      // supported.
      EngineLoop.reset();
      EngineLoop.dataPath = Path.Combine(EngineLoop.dataPath, "reinstalled");
      EngineLoop.platform = RuntimePlatform.Android;
      var reinstalled = billing(IAP.StoreKind.GooglePlay);
      Assert.False(reinstalled.isPurchased(noAds).value);
      // Restore brings back what the store account paid for, no_ads, and nothing it did not pay
      // for.
      supported(reinstalled).restorePurchases();
      Assert.True(reinstalled.isPurchased(noAds).value);
      Assert.False(reinstalled.isPurchased(gameIAPs.fullGame).value);
    }

    [Fact]
    public void subscriptionsAreSoldOnGooglePlayOnlyAndThereIsNoBillingWithoutAStore() {
      var plans = gameIAPs.subscriptionPlans;
      Assert.Equal(
        new[] { "GameIAPs._noAds", "GameIAPs._fullGame" },
        gameIAPs.all(IAP.StoreKind.AppStore).Select(p => p.name));
      // Google Play's list is the two products followed by the three subscription plans, in this
      // order.
      Assert.Equal(
        new[] { "no_ads", "all_content", "subscription_plan_0", "subscription_plan_1", "subscription_plan_2" },
        gameIAPs.all(IAP.StoreKind.GooglePlay).Select(p => p.iap.uniqueId));
      // Index 3 is the second plan, after no_ads, all_content and plan 0. Its name is the field
      // path inside GameIAPs.
      Assert.Equal("GameIAPs._subscriptionPlans.plan1", gameIAPs.all(IAP.StoreKind.GooglePlay)[3].name);
      Assert.Equal(7u, plans.plan0.freeTrialDays.get);

      StoreAccount.approvePayment(plans.plan0.uniqueId);
      // The payment is approved, yet App Store billing refuses plan 0 because the plan is not
      // among that store's products.
      Assert.True(supported(billing(IAP.StoreKind.AppStore)).purchase(plans.plan0).value.get.isNone);
      var googlePlay = billing(IAP.StoreKind.GooglePlay);
      Assert.True(supported(googlePlay).purchase(plans.plan0).value.get.isSome);
      Assert.True(googlePlay.isPurchased(plans.plan0).value);

      // A Linux player has no store, so billing support itself is None.
      EngineLoop.platform = RuntimePlatform.LinuxPlayer;
      Assert.True(billing(IAP.StoreKind.GooglePlay).billingSupported.value.get.isNone);
    }

    [Fact]
    public void aSubscribeButtonShowsItsPlansPricePerPeriod() {
      // The button object stays inactive while its private fields are set, and is turned on only
      // after they are all in place.
      var go = inactive("subscribe");
      Text text(string name) => new GameObject(name).AddComponent<Text>();
      var button = add<SubscriptionWindowSubscribeButton>(go,
        ("price", text("price")), ("period", text("period")), ("_clickForwarder", go.AddComponent<UIClickForwarder>()));
      go.SetActive(true);
      var plans = gameIAPs.subscriptionPlans;

      // The price gets a trailing slash so that it reads as price per period. Plan 0's billing
      // period shows as Month and plan 1's as Year.
      button.setPriceText("$1.49");
      button.setPeriod(plans.plan0.googlePlayBillingPeriod);
      Assert.Equal("$1.49/", get<Text>(button, "price").text);
      Assert.Equal("Month", get<Text>(button, "period").text);
      button.setPeriod(plans.plan1.googlePlayBillingPeriod);
      Assert.Equal("Year", get<Text>(button, "period").text);
    }
  }
}
