using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>The level finished screen of a world: the world's prefab makes its screen for the world.</summary>
  public abstract class LevelFinishedScreenNormal : LevelFinishedScreenBase {
    public abstract Init createScreen(
      IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config,
      GameConfigCommon commonConfig, LORVARELAnalytics analytics, Option<GameCoinsModel> coinsModelOpt,
      Option<SoundInfo> watchAdToGetMoreCoinsSound, RewardedAds ads, CarMaterialFactory carMaterialFactory,
      Option<CurrencyModule> currencyModuleOpt
    );

    public new abstract class Init : LevelFinishedScreenBase.Init {
      protected readonly RewardedAds ads;

      protected Init(LevelFinishedScreenNormal backing, IObserver<ScreenEvent> eventStream, RewardedAds ads)
        : base(backing, eventStream) {
        this.ads = ads;
      }

      /// <summary>Readies the screen for the level's result.</summary>
      public virtual void prepareForShowing(LevelId levelId, LevelCompletedNormalData data) =>
        prepareForShowingBase(data);

      /// <summary>The end of showing the result: the interstitial, the buttons and the rate-us mascot.</summary>
      protected Future<Unit> showInterstitialAndButtonsAndRateUs() {
        showInterstitialAd();
        showButtons();
        showRateUsDialog();
        return Future.successful(F.unit);
      }
    }
  }
}
