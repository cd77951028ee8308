/*
 * ScriptableObject holding the more-games and finished-all-levels screen prefabs, plus an Init
 * class that wires them to analytics, the cross-promo config, screen events, the canvas camera and
 * mouse position. Init creates each screen lazily, cloning the prefab's screen only when its lazy
 * value is first forced, and lists both as generic screens. isReady reports whether the
 * cross-promo config can be initialized yet.
 */
using System.Collections.Immutable;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.MoreGames;
using Assets.modules.module_sounds;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.GameType {
  [AdvancedInspector.AdvancedInspector(true)]
  [CreateAssetMenu(menuName = "Build/More Games Module")]
  public class TryMoreGamesLORVARELModule : ScriptableObject {
    [SerializeField] LORVARELMoreGamesScreen moreGamesScreen;
    [SerializeField] FinishedAllLevelsScreen finishedAllLevelsScreen;

    public class Init {
      /// <summary>
      /// Kept so isReady can poll it; the more-games screen receives the same subsystem directly.
      /// </summary>
      readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;

      public readonly LazyVal<FinishedAllLevelsScreen.Init>
        finishedAllLevels;
      
      public readonly LazyVal<LORVARELMoreGamesScreen.InitBase>
        moreGamesScreen;
      
      public readonly ImmutableList<LazyVal<IScreen<Screens.enums.ScreensEnum>>> screens;
      
      public Init(
        TryMoreGamesLORVARELModule prefab,
        LORVARELAnalytics analytics,
        IDelayedInitSubsystem<TLPXPromoStatefulConfig> xpromoConfig,
        IObserver<ScreenEvent> eventStream,
        Camera canvasCamera,
        IRxVal<ScreenPosition> mouse, 
        Option<SoundInfo> finishedAllLevelsSound,
        IRxVal<bool> subscribedToValsaViaKids
      ) {
        lorvarelXPromoConfig = xpromoConfig;
        // Neither screen is built here; each is constructed from a clone of the prefab's screen
        // the first time its lazy value is forced.
        finishedAllLevels = F.loggedLazy(
          "FinishedAllLevelsScreen",
          () => new FinishedAllLevelsScreen.Init(
            prefab.finishedAllLevelsScreen.clone(),
            eventStream,
            finishedAllLevelsSound
          )
        );
        
        moreGamesScreen = F.loggedLazy(
          "LORVARELMoreGamesScreen",
          () => new LORVARELMoreGamesScreen.InitBase(
            backing: prefab.moreGamesScreen.clone(),
            analytics: analytics,
            xpromoConfig: xpromoConfig,
            eventStream: eventStream,
            canvasCamera: canvasCamera,
            mouse: mouse, 
            subscribedToValsaViaKids: subscribedToValsaViaKids
          )
        );
        
        // Fixed order: finished-all-levels first, then more-games; upcast retypes each lazy value
        // to a lazy IScreen so both fit in one list.
        screens = ImmutableList.Create(
          finishedAllLevels.upcast<FinishedAllLevelsScreen.Init, IScreen<Screens.enums.ScreensEnum>>(),
          moreGamesScreen.upcast<LORVARELMoreGamesScreen.InitBase, IScreen<Screens.enums.ScreensEnum>>()
        );
      }

      /// <summary>
      /// Calls tryInit on every read and is true only when that call returns Some.
      /// </summary>
      public bool isReady => lorvarelXPromoConfig.tryInit().isSome;
    }
  }
}
