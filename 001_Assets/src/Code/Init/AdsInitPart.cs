/*
 * Sets up ads from an AdsInitPartArgs bundle. It picks a rewarded-ad wrapper for whichever backend
 * AdsSubsystem holds, resolves the offerwall future, and mirrors the LORVAREL banner state into a
 * reactive flag. The constructor does all of this except the banner subscription, which waits for
 * init(). AdsInitPartFKRs extends init() with a daily timed unlock of one world model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.TLPLib.Android.Bindings.android.video;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
  public class AdsInitPart {
    public readonly bool alwaysRefreshBanner;
    public readonly ImmutableHashSet<ScreensEnum> showBannerScreens;
    public readonly RewardedAds rewardedAds;
    public readonly Dictionary<ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens;

    public IRxVal<bool> bannerIsShowing => _bannerIsShowing;
    readonly IRxRef<bool> _bannerIsShowing = RxRef.a(false);

    readonly AdsInitPartArgs args;
    readonly IDisposableTracker tracker = new DisposableTracker();
    public OfferwallButtonPositions offerwall => args.offerwall;
    public IRxVal<bool> adsDisabled => args.adsDisabled;
    public AdsSubsystem ads => args.subsystem;

    public readonly Future<LorvarelOfferwall> offerwallF;

    public AdsInitPart(AdsInitPartArgs args, IEnumerable<ScreensEnum> additionalShowBannerScreens) {
      this.args          = args;
      alwaysRefreshBanner= args.gameConfig.general.alwaysRefreshBanner;
      // Banner screens are the configured set plus the caller's extra screens; AdsInitPartFKRs
      // passes an empty set.
      showBannerScreens = args.gameConfig.general.showBannerScreens.Union(additionalShowBannerScreens);
      showOfferwallScreens = args.gameConfig.general.showOfferwallScreens;

      // Exactly one wrapper is built: the LORVAREL side wraps its delayed-init future, and the
      // Beltarix side wraps its API future.
      rewardedAds = ads.either.fold<RewardedAds>(
        @lorvarel => new LORVARELRewarded(@lorvarel.future),
        nsdk => new BeltarixRewarded(nsdk)
      );

      // A GreedyGame promotion with video data takes priority over the ad network offerwall.
      // Without one, a LORVAREL subsystem supplies the offerwall once its ads load, and a Beltarix
      // subsystem gets a future that never completes.
      offerwallF = 
        args.ggPromotion
          .flatMap(_ => _.videoDataOpt)
          .fold(
            () => 
              ads.lorvarel
                .fold(
                  Future.unfulfilled<LorvarelOfferwall>,
                  @lorvarel => {
                    var offerwallFuture =
                      @lorvarel.future
                        .map(_ads => _ads.offerwall)
                        .extract()
                        .map(_ => _.strict);
                    // The button is set up only when the offerwall exposes left-side functions,
                    // and it gets no texture.
                    offerwallFuture.onComplete(lorvarelOfferwall => {
                      foreach (var button in lorvarelOfferwall.fns.leftValue)
                        offerwall.button.init(button, Option<Texture2D>.None, args.analytics);
                    });
                    return offerwallFuture;
                  }
                ),
            promotion => {
              // A click plays the promotion video from streaming assets and sends each tracker URL
              // as a WWW request, one set before watching and one after the video is watched.
              var button = new GameHandledOfferwallFns(
                AdNetwork.NONE, RxRef.a(true), () => {
                var vid = VideoPlayer.create(
                  () => { foreach (var trackers in promotion.trackersBeforeWatch) new WWW(trackers).forSideEffects(); },
                  () => { foreach (var trackers in promotion.trackersOnWatched) new WWW(trackers).forSideEffects(); }
                );
                vid.playFromStreamingAssets(promotion.filePath.basename, promotion.onClickUrl);
              });

              offerwall.button.init(button, promotion.offerwallButtonTexture.some(), args.analytics);
              var lorvarelOfferwall = new LorvarelOfferwall(button, new OfferwallMoreExpensiveThanBanner(true));
              return Future.successful(lorvarelOfferwall);
            }
          );

      // Every time the debug console is shown, a toggle for the banner flag is registered so the
      // flag can be flipped by hand.
      DConsole.instance.onShow += z => {
        z.registrarFor(nameof(AdsInitPart))
         .registerToggle(nameof(bannerIsShowing), _bannerIsShowing);
      };
    }

    /// <summary>
    /// Once the LORVAREL future completes, the banner flag follows bannerShowing and is true while
    /// a banner is present. Under Beltarix nothing subscribes, so the flag stays false.
    /// </summary>
    public virtual void init() =>
      ads.lorvarel.voreach(@lorvarel =>
        @lorvarel.future.onComplete(_ads =>
          _ads.bannerShowing.subscribe(tracker,
            opt => _bannerIsShowing.value = opt.isSome
          )
        )
      );

    class LORVARELRewarded : RewardedAds {
      readonly Future<LORVARELAds> future;

      public IRxVal<bool> rewardedAdAvailable { get; }

      public LORVARELRewarded(Future<LORVARELAds> future) {
        this.future = future;
        // Reports false until the ads future completes, then follows the loaded ads' own
        // availability.
        rewardedAdAvailable = future.toRxVal().flatMap(opt =>
          opt.fold(
          RxVal.cached(false),
          @ads => ((RewardedAds) @ads).rewardedAdAvailable));
      }

      /// <summary>
      /// Returns None while the future is pending, because no loaded ads exist yet to show
      /// anything.
      /// </summary>
      public Option<RewardedAdResult> showRewarded(string analyticsScreenName) =>
        future.value.flatMap(a => ((RewardedAds) a).showRewarded(analyticsScreenName));
    }

    class BeltarixRewarded : RewardedAds {
      readonly Future<IBeltarixApi> future;

      public IRxVal<bool> rewardedAdAvailable { get; }

      public BeltarixRewarded(Future<IBeltarixApi> future) {
        this.future = future;
        rewardedAdAvailable = future.toRxVal().flatMap(opt =>
          opt.fold(
          RxVal.cached(false),
          @ads => @ads.videoAvailable));
      }

      /// <summary>
      /// A shown video counts as rewarded only when it closed with reason FINISHED.
      /// </summary>
      public Option<RewardedAdResult> showRewarded(string analyticsScreenName) =>
        future.value.map(nsdk => nsdk.showVideo()).map(adResultF => new RewardedAdResult(AdNetwork.BELTARIX, adResultF.map(adResult => adResult.reason == BeltarixApi.AdCloseReason.FINISHED)));
    }
  }

  public class AdsInitPartFKRs : AdsInitPart {
    readonly ImmutableArray<Models.WorldModel> wModels;
    readonly FKRsGameConfig gameConfig;

    public AdsInitPartFKRs(AdsInitPartArgs args, ImmutableArray<Models.WorldModel> wModels, FKRsGameConfig gameConfig)
      : base(args, ImmutableHashSet<ScreensEnum>.Empty) {
      this.wModels = wModels;
      this.gameConfig = gameConfig;
    }

    public override void init() {
      base.init();
      if (gameConfig.generalKids.dayUnlocks) doDayUnlocks(wModels);
    }

    /// <summary>
    /// Picks one world model by day of year and unlocks it for the seconds left until midnight. For
    /// example, day 45 with 7 models gives index 3. wModels must be non-empty, because a modulo by
    /// a zero length would throw.
    /// </summary>
    static void doDayUnlocks(ImmutableArray<Models.WorldModel> wModels) {
      var now = DateTime.Now;
      var dayOfYear = now.DayOfYear;
      var index = dayOfYear % wModels.Length;
      var model = wModels[index];
      // Counts the seconds left in the day, from 1 at 23:59:59 up to 86400 at 00:00:00. At
      // 22:30:15 it gives 45 + 29*60 + 1*3600 = 5385.
      var secondsSinceStartOfDay = 60 - now.Second;
      secondsSinceStartOfDay += (59 - now.Minute) * 60;
      secondsSinceStartOfDay += (23 - now.Hour) * 60 * 60;
      model.unlockTimed(secondsSinceStartOfDay);
    }
  }
}
