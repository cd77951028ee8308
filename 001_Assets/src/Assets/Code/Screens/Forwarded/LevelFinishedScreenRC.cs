/*
 * Turns a race result into the coin data of the coin-paying finish screen. The finish place picks
 * a trophy, and the trophy's percent scales the coin multiplier. The place name and trophy are
 * shown in the winning box. On entering, the place and trophy animations restart before the base
 * screen's own entry runs.
 */
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.LevelFinish;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// The level finished screen of a race: the place the player finished in, with its trophy, before the prize box.
  /// The place decides the share of the coins for the distance that the player gets (none without a trophy).
  /// </summary>
  public class LevelFinishedScreenRC : LevelFinishedScreenWithCoins {
    [SerializeField, NotNull] WinningBoxRc winningBoxRc;

    /// <summary>
    /// The cast throws InvalidCastException if the game config is not a race config.
    /// </summary>
    public override LevelFinishedScreenNormal.Init createScreen(
      IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config,
      GameConfigCommon commonConfig, LORVARELAnalytics analytics, Option<GameCoinsModel> coinsModelOpt,
      Option<SoundInfo> watchAdToGetMoreCoinsSound, RewardedAds ads, CarMaterialFactory carMaterialFactory,
      Option<CurrencyModule> currencyModuleOpt
    ) => new Init(
      this, eventStream, world, (FKRsGameConfig) config, commonConfig, analytics,
      coinsModelOpt, watchAdToGetMoreCoinsSound, ads, carMaterialFactory, currencyModuleOpt
    );

    public new class Init : LevelFinishedScreenWithCoins.Init {
      readonly LevelFinishedScreenRC backing;

      public Init(
        LevelFinishedScreenRC backing, IObserver<ScreenEvent> eventStream, WorldModel world, FKRsGameConfig config,
        GameConfigCommon commonConfig, LORVARELAnalytics analytics, Option<GameCoinsModel> coinsModelOpt,
        Option<SoundInfo> watchAdToGetMoreCoinsSound, RewardedAds ads, CarMaterialFactory carMaterialFactory,
        Option<CurrencyModule> currencyModuleOpt
      ) : base(
        backing, eventStream, world, config, commonConfig, analytics, coinsModelOpt,
        watchAdToGetMoreCoinsSound, ads, carMaterialFactory, currencyModuleOpt
      ) {
        this.backing = backing;
      }

      public void prepareForShowing(LevelId levelId, LevelCompletedRcData data) {
        var box = backing.winningBoxRc;
        // Places without a trophy get none, which hides the trophy image.
        var trophy = box.trophies.trophyByPlace(data.finishPlace);
        box.placeText.text = placeName(data.finishPlace.place);
        box.placeTrophy.gameObject.SetActive(trophy.isSome);
        foreach (var t in trophy) box.placeTrophy.sprite = t.trophySprite;

        // The trophy's percent becomes a share: 50 gives 0.5. Without a trophy the share is 0.
        var placeShare = trophy.fold(0f, t => t.percentFromCoinsReward / 100f);
        var fkrData = data.fkrData;
        // Hands the result on as fkr data with a scaled multiplier. With no multiplier and a 50
        // percent trophy, 1 × 0.5 gives 0.5. With no trophy it gives 0, so no distance coins.
        prepareForShowing(levelId, new LevelCompletedFkrData(
          fkrData.levelCompleteData, F.some(fkrData.coinMultiplier.getOrElse(1) * placeShare)
        ));
      }

      public override void onEnter() {
        var box = backing.winningBoxRc;
        // Passing true to DORestart also replays each tween's delay.
        box.placeTextAnimation.DORestart(true);
        box.trophyAnimation.DORestart(true);
        // Runs after the restarts so the base entry starts with the animations already playing.
        base.onEnter();
      }

      static string placeName(uint place) {
        // The tens check catches 11–13 in every hundred: 11 gives "11th", 112 gives "112th".
        // Otherwise the last digit decides: 22 gives "22nd", 3 gives "3rd", 0 gives "0th".
        var suffix = place % 100 / 10 == 1 ? "th" : (place % 10) switch { 1 => "st", 2 => "nd", 3 => "rd", _ => "th" };
        return $"{place}{suffix}";
      }
    }
  }
}
