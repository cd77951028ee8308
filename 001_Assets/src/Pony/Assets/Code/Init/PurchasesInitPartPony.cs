/*
 * Sets up purchases for this variant. On the world unlock screen, the rewarded video unlocks the
 * selected world for a fixed 600 and returns to world select, and the coin button is hidden. Once
 * billing is supported, the pony screen's buy-all button starts the buy-all flow.
 */
using System.Collections.Immutable;
using Assets.Code.Models;
using Assets.Code.Screens;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Init {
  public class PurchasesInitPartPony : PurchasesInitPart {
    private readonly ScreensInitPartPony screensInitPart;

    /// <summary>
    /// Replaces the base's screen shown after buying a world with level select.
    /// </summary>
    protected override GameUsableScreen afterBuyingWorld =>
      screens.levelSelect.strict.value;

    public PurchasesInitPartPony(
      PurchasesInitPartArgs baseArgs, ScreensInitPartPony screensInitPart
    ) : base(baseArgs) {
      this.screensInitPart = screensInitPart;
    }

    public override void init() {
      base.init();
      screens.worldUnlock.onComplete(screen => {
        screen.watchedIncentivized.subscribe(screen.gameObject, _ => {
          analytics.report(
            new AE_RVWatchedForWorld(selectedWorld.value.name)
          );
          selectedWorld.value.unlockTimed(600);
          sc.backTo(screens.worldSelect.strict);
        });
        screen.buyWithCoins.gameObject.SetActive(false);
      });
    }

    protected override void onBillingSupported(
        Option<ISubscriptionHandler> subscriptions, ITLPSupportedIAB iab,
        ImmutableArray<WorldModel> wModels, LazyVal<UIClickForwarder> noAdsButton
    ) {
      base.onBillingSupported(subscriptions, iab, wModels, noAdsButton);
      // Ties the buy-all subscription to the pony screen's game object, so it is dropped together
      // with that object.
      var screenDestroyed = screensInitPart.ponyScreen.gameObject.asDisposableTracker();
      screensInitPart.ponyScreen.buyAll.onClick.subscribe(
        screenDestroyed, _ => buyAllClicked(iab, false)
      );
    }
  }
}
