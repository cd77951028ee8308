/*
 * Builds the coloring-book screen from a list of image buttons set in the inspector, each paired
 * with a scene reference. Init reads which image is unlocked from a saved player preference and
 * hands every button to the supplied setup function with a lock flag and a click handler. A click
 * loads that image's coloring scene additively. Once it has loaded, a screen-change event carrying
 * a ColoringScreenBinding.Init is pushed. A flag blocks further loads until onEnter runs again.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.modules.screen_controller;
using DefaultScreen = Assets.Code.Screens.DefaultScreen;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.MiniGames {
  public class ColoringBookBinding : ScreenBehaviour {
    [System.Serializable]
    public class MiniGameButtonWithColoringScreenRef : MiniGameButtonWithRuntimeSceneRef<ColoringScreenRef> {}
    
    [SerializeField, NotNull, NonEmpty]
    MiniGameButtonWithColoringScreenRef[] _colorableImages;
    public IEnumerable<MiniGameButtonWithColoringScreenRef> colorableImages => _colorableImages;
    
    public class Init : DefaultScreen, GameUsableScreen, System.IDisposable {
      readonly ColoringBookBinding backing;
      public override Option<IScreenAssociatedScene> associatedScene { get; }
      public override bool useBackground => false;
      
      public Init(
        ColoringBookBinding backing, IObserver<ScreenEvent> eventStream, 
        RuntimeSceneRef sceneRef, MiniGamesScreen.Init.SetupMiniGameLockableButtonFn setupButtonFn
      ) : base(ScreensEnum.MiniGameColoringBook, null) {
        this.backing = backing;
        
        // `.get` unwraps the non-empty wrapper, so the serialized array is expected to hold at
        // least one entry, as its NonEmpty attribute requires.
        var colorableImages = backing._colorableImages.ToImmutableArray().toNonEmpty().get;
        associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));
        var rng = Rng.now;
        // The random index is drawn on every construction and passed as the default value for this
        // key.
        var unlockedImageIndex = PrefVal.player.integer(
          "mini-games-unlocked-coloring-image-index", rng.nextIntInRange(colorableImages.a.indexRange(), ref rng)
        );

        for (var i = 0; i < colorableImages.a.Length; i++) {
          var images = colorableImages.a[i];
          // Only the button whose position equals the stored index is unlocked; with a stored
          // value of 2 and four images, buttons 0, 1 and 3 get lockEnabled true.
          setupButtonFn(images.button, lockEnabled: unlockedImageIndex.value != i, analyticsScreenName: this.analyticsScreenName(), () => {
            if (coloringScreenActive) return;
            // Set before the asynchronous load starts, so more clicks while loading cannot start a
            // second load.
            coloringScreenActive = true;
            
            images.sceneRef.load(LoadSceneMode.Additive).onComplete(binding => eventStream.push(new ScreenEventChangeToScreen(
              new ColoringScreenBinding.Init(binding, images.sceneRef)
            )));
          });
        }
      }
      
      bool coloringScreenActive;
      public override void onEnter() {
        base.onEnter();
        // Clearing the flag on every entry lets a button load its coloring scene again after the
        // player returns to this screen.
        coloringScreenActive = false;
      }

      public void Dispose() {}
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
      public override GameObject gameObject => backing.gameObject;
    }
  }
  
  [System.Serializable] public class ColoringBookSceneRef : RuntimeSceneRefWithComponent<ColoringBookBinding> { }
}
