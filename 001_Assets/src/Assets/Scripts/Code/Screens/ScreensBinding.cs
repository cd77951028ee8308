/*
 * Turns the serialized screen references into initialized screen objects, most of them wrapped in
 * lazy values that are given a screen name. The start screen is built right away. The other fixed
 * screens and any extra screens passed in are collected into allScreens, and each one is
 * deactivated and passed to runOnEveryScreen once it is created. The car select, level select and
 * level finished screens are reactive values rebuilt for each selected world by
 * worldBoundedScreen. That method destroys the previous instance and clones the world's prefab
 * under the start screen's parent. The about screen is instantiated from a prefab and is left out
 * of allScreens.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Init;
using static Assets.Code.Init.ScreensInitPart;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Unlock;
using Assets.Code.UI;
using Assets.modules.module_sounds;
using Assets.modules.screen_controller;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using UnityEngine;
using UnityEngine.UI;
using static com.beltelor.TLPLib.Functional.F;
using Object = UnityEngine.Object;
 
namespace Assets.Code.Screens {

/// <summary>
/// Holds the inspector-assigned screens and backgrounds; the nested Init reads them through its
/// backing reference instead of copying them.
/// </summary>
public class ScreensBinding : MonoBehaviour {
  [SerializeField] StartScreen start;
  [SerializeField] WorldSelectScreen worldSelect;
  [SerializeField] WorldUnlockScreen worldUnlock;
  [SerializeField] NoAdsScreen noAds;
  [SerializeField] PlayScreen play;
  [SerializeField] ParentalGateScreen parentalGate;
  [SerializeField] SettingsScreen settings;
  /// <summary>
  /// Unlike the other screen fields, this one is cloned with Object.Instantiate by the about lazy
  /// value, next to the start screen.
  /// </summary>
  [SerializeField] AboutScreen aboutPrefab;

  [SerializeField] Image blackBackground;
  [SerializeField] Image whiteBackground;
  /// <summary>
  /// Only exposed through Init; nothing here instantiates it.
  /// </summary>
  [SerializeField] SubscriptionBinding subscriptionPrefab;

  /// <summary>
  /// Builds all screen Init objects from one ScreensBinding and the game services each screen
  /// needs.
  /// </summary>
  public class Init {
    readonly ScreensBinding backing;

    public StartScreen.Init start { get; }
    public Image blackBackground => backing.blackBackground;
    public Image whiteBackground => backing.whiteBackground;
    public readonly LazyVal<IRxVal<CarSelectScreenBase.Init>> carSelect;
    public readonly LazyVal<IRxVal<LevelSelectScreen.Init>> levelSelect;
    public readonly LazyVal<IRxVal<LevelFinishedScreenBase.Init>> levelFinished;
    /// <summary>
    /// Kept as a field because worldBoundedScreen calls it again for every screen rebuilt on a
    /// world change.
    /// </summary>
    readonly Act<IScreen<ScreensEnum>> runOnEveryScreen;
    /// <summary>
    /// Holds start, the six fixed lazy screens and the additional screens; it does not hold about,
    /// carSelect, levelSelect or levelFinished.
    /// </summary>
    public readonly ImmutableArray<LazyVal<IScreen<ScreensEnum>>> allScreens;
    public readonly LazyVal<WorldSelectScreen.Init> worldSelect;
    public readonly LazyVal<WorldUnlockScreen.Init> worldUnlock;
    public readonly LazyVal<NoAdsScreen.Init> noAds;
    public readonly LazyVal<PlayScreen.Init> play;
    public readonly LazyVal<ParentalGateScreen.Init> parentalGate;
    public readonly LazyVal<SettingsScreen.Init> settings;
    public readonly LazyVal<AboutScreen.Init> about;
    public SubscriptionBinding subscriptionPrefab => backing.subscriptionPrefab;

    public Init(
      ScreensBinding backing,
      IEnumerable<LazyVal<IScreen<ScreensEnum>>> additionalScreens,
      Fn<StartScreen, StartScreen.Init> startScreenInit,
      Fn<SettingsScreen, SettingsScreen.Init> settingsScreenInit,
      Fn<ParentalGateScreen, ParentalGateScreen.Init> parentalGateInit,
      ImmutableArray<WorldModel> worlds, IRxVal<WorldModel> selectedWorld,
      LORVARELAnalytics analytics,
      IGameSpecificConfig gameConfig,
      GameConfigCommon commonConfig,
      RewardedAds ads,
      Act<IScreen<ScreensEnum>> runOnEveryScreen, 
      com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream,
      Option<TagPrefab<RevivePopupBinding>> revivePopupPrefab,
      Option<GameCoinsModel> coinsModelOpt,
      Option<SoundInfo> watchAdToGetMoreCoinsSound,
      Camera mainCamera, 
      Camera canvasCamera,
      IRxVal<ScreenPosition> mouse,
      LazyVal<DialogFactory> dialogFactory,
      Option<CarUnlocksController> carUnlocksControllerOpt,
      Option<GreedyGamePromotion.Init> ggPromotion,
      Option<CreateMiniGamesWorldFn> createMiniGamesWorldFn,
      Option<ITLPIAB> lorvarelIabOpt,
      Cars.Customizable.CarMaterialFactory carMaterialFactory,
      Option<GameType.CurrencyModule> currencyModuleOpt,
      DataCollectionConsent lawSet
    ) {
      this.backing = backing;
      this.runOnEveryScreen = runOnEveryScreen;

      // Built eagerly, unlike the rest, because its transform's parent is the container that the
      // additional, cloned and about screens are attached to.
      start = startScreenInit(backing.start);
      this.worldSelect = loggedLazy(
        "WorldSelectScreen",
        () => new WorldSelectScreen.Init(
          backing.worldSelect, worlds,
          canvasCamera, mouse, createMiniGamesWorldFn, carMaterialFactory
        )
      );
      worldUnlock = loggedLazy(
        "WorldUnlockScreen",
        () => new WorldUnlockScreen.Init(backing.worldUnlock, ads, analytics, selectedWorld)
      );

      noAds = loggedLazy("NoAdsScreen", () => new NoAdsScreen.Init(backing.noAds));

      play = loggedLazy(
        "PlayScreen",
        () => new PlayScreen.Init(
          mainCamera, backing.play, 
          revivePopupPrefab, ads, coinsModelOpt, 
          carMaterialFactory, canvasCamera, currencyModuleOpt,
          dialogFactory
        )
      );
      settings = loggedLazy("SettingsScreen", () => settingsScreenInit(backing.settings));
      parentalGate = loggedLazy("ParentalGateScreen", () => parentalGateInit(backing.parentalGate));
      // The instantiation happens only when this lazy value is first forced, so the About object
      // does not exist until then.
      about = loggedLazy("AboutScreen", () => new AboutScreen.Init(
        Object.Instantiate(this.backing.aboutPrefab, backing.start.transform.parent), 
        eventStream, dialogFactory, lawSet
      ));

      // The start screen is already built, so lazyLift wraps it as a lazy value that is already
      // computed, and it can sit in the same list as the others.
      var screens = list<LazyVal<IScreen<ScreensEnum>>>(
        lazyLift((IScreen<ScreensEnum>) start),
        worldSelect.upcast<WorldSelectScreen.Init, IScreen<ScreensEnum>>(),
        worldUnlock.upcast<WorldUnlockScreen.Init, IScreen<ScreensEnum>>(),
        noAds.upcast<NoAdsScreen.Init, IScreen<ScreensEnum>>(),
        this.play.upcast<PlayScreen.Init, IScreen<ScreensEnum>>(),
        parentalGate.upcast<ParentalGateScreen.Init, IScreen<ScreensEnum>>(),
        settings.upcast<SettingsScreen.Init, IScreen<ScreensEnum>>()
      );
      foreach (var additionalScreen in additionalScreens) {
        // Passing false to SetParent keeps the screen's local transform values instead of its
        // world position, and sibling index 1 places it right after the container's first child.
        additionalScreen.onComplete(screen => {
          screen.gameObject.transform.SetParent(start.gameObject.transform.parent, false);
          screen.gameObject.transform.SetSiblingIndex(1);
        });
        // Additional screens are appended after the fixed ones, so they also receive the
        // deactivate and runOnEveryScreen callback below.
        screens.Add(additionalScreen);
      }
      allScreens = screens.ToImmutableArray();
      foreach (var screen in allScreens) {
        // This callback is registered on every entry, including the start screen, whose value
        // already exists.
        screen.onComplete(s => {
          s.gameObject.SetActive(false); // We want to disable the object first to wake by activating later.
          runOnEveryScreen(s);
        });
      }

      // Each of these three fields is a lazy value holding a reactive value, so nothing is cloned
      // until the first access, and after that the screen is replaced each time selectedWorld
      // changes.
      carSelect = loggedLazy("CarSelectScreen", () => worldBoundedScreen(
        selectedWorld, w => w.binding.carSelectScreenPrefab, 
        (p, w) => p.createScreen(
          w, 
          gameConfig,
          ads, 
          analytics, 
          carUnlocksControllerOpt, 
          canvasCamera, 
          mouse, 
          ggPromotion, 
          lorvarelIabOpt.fold(
            RxVal.cached(false), 
            iab => iab.billingSupported.toRxVal().map(a => a.flatten().isSome)
          ),
          carMaterialFactory
        )
      ));
      levelSelect = loggedLazy("LevelSelectScreen", () => worldBoundedScreen(
        selectedWorld, w => w.binding.levelSelectScreenPrefab,
        (p, w) => p.createScreen(eventStream, w, canvasCamera, mouse)
      ));
      levelFinished = loggedLazy("LevelFinishedScreen", () => worldBoundedScreen(
        selectedWorld, w => w.binding.finishScreenPrefab,
        (p, w) => p.createScreen(
          eventStream, w, gameConfig, commonConfig, analytics, coinsModelOpt, 
          watchAdToGetMoreCoinsSound, ads, carMaterialFactory, currencyModuleOpt
        ).upcast<LevelFinishedScreenNormal.Init, LevelFinishedScreenBase.Init>()
      ));
    }

    /// <summary>
    /// Rebuilds a world-specific screen whenever selectedWorld emits. It uses extract to pick the
    /// world's prefab and create to build its Init.
    /// </summary>
    IRxVal<Scr> worldBoundedScreen<Prefab, Scr>(
      IRxVal<WorldModel> selectedWorld, 
      Fn<WorldModel,Prefab> extract, 
      Fn<Prefab,WorldModel, Scr> create
    ) 
    where Prefab : ScreenBehaviour
    where Scr : class, IUsableScreen<ScreensEnum>, IWorldBoundedScreen {
      // Captured by the map lambda and shared across emissions; it stays null until the first
      // world arrives, so the first pass has nothing to dispose.
      Scr currentScreen = null;
      return selectedWorld.map(world => {
        if (currentScreen != null) {
          // The dispose call runs before Object.Destroy, while the old screen's game object still
          // exists.
          currentScreen.diposeWorldBoundedScreen();
          Object.Destroy(currentScreen.gameObject);
        }
        // Cloned under the same parent as the start screen, so world screens sit beside the fixed
        // ones.
        var prefab = extract(world).clone(parent: backing.start.transform.parent);
        var transform = prefab.gameObject.transform;
        // Move the env to the beginning
        transform.SetSiblingIndex(1);

        currentScreen = create(prefab, world);
        // includeInactive is true, so elements on disabled children also receive the world.
        foreach (var worldBoundedScreenElement in currentScreen.gameObject.GetComponentsInChildren<IWorldBoundedScreenElement>(includeInactive: true)) {
          worldBoundedScreenElement.init(world);
        }
        // Here runOnEveryScreen runs before the screen is deactivated, the reverse of the order
        // used for allScreens.
        runOnEveryScreen(currentScreen);
        
        currentScreen.gameObject.SetActive(false);
        return currentScreen;
      });
    }
  }

  /// <summary>
  /// Implemented by world-bound screen Inits so worldBoundedScreen can release a screen before
  /// destroying its object.
  /// </summary>
  public interface IWorldBoundedScreen {
    void diposeWorldBoundedScreen();
  }

}
}
