/*
 * Bundles everything the purchases setup step needs into one object whose fields are all readonly.
 * The public constructor takes most values from MainControllerInitArgs, adds the caller's IAP set
 * and screens part, and chains to the private constructor. The private constructor stores these
 * values and derives two more fields from the screens part.
 */
using System.Collections.Immutable;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Init {
  public class PurchasesInitPartArgs {
    public readonly ModelsInitPart.AllCars cModels;
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly UnlockedFeatures unlockedFeatures;
    public readonly ScreensBinding.Init screens;
    public readonly GameIAPs iaps;
    /// <summary>
    /// Option-typed, like subscriptions below, so code that reads it has to handle the case where
    /// no value is present.
    /// </summary>
    public readonly Option<ITLPIAB> lorvarelIab;
    public readonly ScreensInitPart screensInitPart;
    public readonly LazyVal<UIClickForwarder> noAds;
    public readonly LORVARELAnalytics analytics;
    public readonly LazyVal<DialogFactory> dialogFactory;
    public readonly Option<ISubscriptionHandler> subscriptions;
    public readonly IRxVal<bool> adsDisabled;

    private PurchasesInitPartArgs(
      ModelsInitPart.AllCars cModels,
      ImmutableArray<WorldModel> wModels,
      UnlockedFeatures unlockedFeatures,
      GameIAPs iaps,
      Option<ITLPIAB> lorvarelIab,
      ScreensInitPart screensInitPart,
      LORVARELAnalytics analytics,
      LazyVal<DialogFactory> dialogFactory,
      Option<ISubscriptionHandler> subscriptions,
      IRxVal<bool> adsDisabled
    ) {
      this.cModels = cModels;
      this.wModels = wModels;
      this.unlockedFeatures = unlockedFeatures;
      this.iaps = iaps;
      this.lorvarelIab = lorvarelIab;
      this.screensInitPart = screensInitPart;
      this.analytics = analytics;
      this.dialogFactory = dialogFactory;
      this.subscriptions = subscriptions;
      this.adsDisabled = adsDisabled;
      // Taken from screensInitPart instead of passed in separately, so it always matches the
      // stored screens part.
      screens = screensInitPart.screens;
      // Derived from the settings screen with project, so noAds stays tied to that lazy settings
      // value.
      noAds = screens.settings.project(t => t.noAds);
    }

    /// <summary>
    /// Only gameIAPs and screensPart come from the caller; the car and world models come from
    /// args.commonArgs.modelsInitPart.
    /// </summary>
    public PurchasesInitPartArgs(MainControllerInitArgs args, GameIAPs gameIAPs, ScreensInitPart screensPart) : this(
      args.commonArgs.modelsInitPart.allCars, args.commonArgs.modelsInitPart.wModels,
      args.unlockedFeatures, gameIAPs, args.iab, screensPart, args.analytics, args.dialogFactory,
      args.subscriptions, args.adsDisabled
    ) { }
  }
}
