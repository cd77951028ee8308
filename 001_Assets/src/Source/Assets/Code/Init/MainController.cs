/*
 * Runs the gameplay start-up as a coroutine that yields a frame between stages. It ties the
 * background, gyro scale and music to the selected world and the active screen, then builds the
 * ads, screens and purchases parts in that order, since each factory takes the part made before
 * it. The selected-world ref and the play-screen flag are shared by the background closures. The
 * flag is assigned only after the screens part exists. The last step completes the finish promise
 * with an action that goes to the start screen.
 */
using System.Collections;
using System.Collections.Immutable;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.GyroInput;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Code.Screens.Forwarded;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine;
using com.beltelor.TLPLib.Extensions;
using JetBrains.Annotations;
using Assets.Code.Screens.Forwarded;
using Assets.modules.code_events.Events;
using Assets.modules.screen_controller;
using Code.Screens;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.TLPLib.Data;
using unity_setting_handles;
using com.beltelor.TLPLib.Concurrent;

namespace Assets.Code.Init {
/** Main controller for initing the gameplay part of the game **/
public class MainController<AdsPart, ScreensPart, PurchasesPart> : MainController
where AdsPart : AdsInitPart 
where ScreensPart : ScreensInitPart
where PurchasesPart : PurchasesInitPart
{
  /** Extend this delegate to create custom screen part. **/
  protected delegate ScreensPart CreateScreensPart(IRxRef<WorldModel> selectedWorld, AdsPart ads);
  /** Extend this delegate to create custom purchases part. **/
  protected delegate PurchasesPart CreatePurchasesPart(ScreensPart screensPart);

  /// <summary>
  /// Each factory runs and inits inside its own profiler scope. The screens factory gets the ads
  /// part and the purchases factory gets the screens part, so the order cannot change.
  /// </summary>
  protected static IEnumerator init(
    MainControllerCommonArgs args, System.Fn<AdsPart> createAdsPart,
    CreateScreensPart createScreensPart,
    CreatePurchasesPart createPurchasesPart
  ) {
    // Two scale factors combine into the background scale: the gyro one here and a multiplier that
    // is handed to the screens part.
    var gyroControlledBackgScale = RxRef.a(1f);
    var backgScaleMultiplier = RxRef.a(1f);
    var gyroBackground = args.gyroBackground;
    // The two factors are multiplied. For example, gyro 1.3 times multiplier 1 gives a scale of
    // (1.3, 1.3, 1); z always stays 1.
    gyroControlledBackgScale.zip(backgScaleMultiplier, (gval, cval) => gval * cval).subscribe(totalVal => 
      gyroBackground.localScale = new Vector3(totalVal, totalVal, 1));

    // The play screen uses scale 1 and every other screen uses 1.3.
    void updateGyroScale(bool play) => gyroControlledBackgScale.value = play ? 1f : 1.3f;

    // This tracker holds the subscriptions and objects of the current world's background.
    // Disposing it in bg releases what the previous world set up.
    var bgTracker = new DisposableTracker();
    // This is left unassigned here and is read inside bg, so bg must not run before the screens
    // part assigns it below.
    IRxVal<bool> isPlayScreenRx;
    void bg(WorldModel w) {
      // First clear the sprite to avoid the flickering of the old background texture.
      args.background.sprite = null;

      // Destroy any existing backgrounds
      bgTracker.Dispose();

      // The world gives either a sprite, used directly, or a prefab, which is instantiated.
      w.binding.commonParams.backgroundEither.value.voidFold(
        sprite => {
          args.background.sprite = sprite;
          // The subscription is tracked, so it ends on the next world change. The background is
          // white while playing and uses the world's menu tint elsewhere.
          isPlayScreenRx.subscribe(bgTracker, play => {
            args.background.color = play ? Color.white : w.binding.commonParams.backgroundImageColorInMenu;
            updateGyroScale(play);
          });
        },
        go => {
          // Otherwise instantiate the given gameobject.
          var bgInst = (GameObject)GameObject.Instantiate(go);
          bgInst.transform.SetParent(args.background.transform.parent, false);
          // The instance is destroyed when the tracker is disposed.
          bgTracker.track(new Subscription(() => GameObject.Destroy(bgInst)));

          // This starts as an empty disposable so the first Dispose below does nothing. Later
          // play-state changes free the previously generated sprite.
          var staticBgDisp = F.emptyDisposable;
          isPlayScreenRx.subscribe(bgTracker, play => {
            staticBgDisp.Dispose();

            // The component is optional, so the loop runs zero or one time. Without it nothing
            // happens, not even the gyro scale update.
            var animator = F.opt(bgInst.GetComponentInChildren<BackgroundBinding>());
            foreach (var a in animator) {
              if (play) a.onPlayScreen.invoke();
              else {
                a.outOfPlayScreen.invoke();
                // Position and gyro scale are reset so the capture is taken from a neutral pose.
                // The position is restored after the capture, and the scale is set again to 1.3 by
                // updateGyroScale(false).
                var localPosition = gyroBackground.localPosition;
                gyroBackground.localPosition = Vector3.zero;
                gyroControlledBackgScale.value = 1f;
                // A capture happens only when a static background exists and both texture formats
                // are supported; otherwise the menu keeps the live prefab.
                if (a.staticBackground.value.isSome &&
                    Texture2DExts.isSupported(TextureFormat.RGB24) &&
                    Texture2DExts.isSupported(RenderTextureFormat.ARGB32)) {
                  var staticBackground = a.staticBackground.value.__unsafeGetValue;

                  /* Generate static background from camera. */
                  gyroBackground.localScale = Vector3.one;
                  staticBackground.SetActive(true);

                  var staticBackgroundLayer = Layers.TransparentFX;
                  var camera = args.mainCamera;

                  staticBackground.setLayerRecursively((int)staticBackgroundLayer);
                  foreach (var terrain in staticBackground.GetComponentsInChildren<Ferr2DT_PathTerrain>())
                    terrain.init();

                  // The camera is limited to the TransparentFX layer and fog is turned off, so
                  // only the static background is rendered. Both settings are restored right after
                  // the capture.
                  var tmpCullingMask = camera.cullingMask;
                  camera.cullingMask = staticBackgroundLayer.mask;
                  var tmpFog = RenderSettings.fog;
                  RenderSettings.fog = false;
                  var texture = camera.textureFromCamera(
                    Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32, TextureFormat.RGB24
                  );
                  staticBackground.SetActive(false);
                  camera.cullingMask = tmpCullingMask;
                  RenderSettings.fog = tmpFog;

                  // Pixels per unit is height / 20, so the sprite is always 20 units tall. A
                  // 1080-pixel screen gives 54 per unit.
                  var sprite = texture.toSprite(texture.height / 20f);
                  sprite.name = "Static background (generated)";
                  args.background.sprite = sprite;
                  staticBgDisp = new Subscription(() => {
                    args.background.sprite = null;
                    GameObject.Destroy(sprite);
                    GameObject.Destroy(texture);
                  });
                  // The capture is tracked as well, so a world change frees it even without
                  // another play-state change.
                  bgTracker.track(staticBgDisp);
                }

                gyroBackground.localPosition = localPosition;
              }
              updateGyroScale(play);
            }
          });
        }
      );
    }

    var selectedWorld = Rx.eqRef(WorldModel.DEFAULT);
    // On each world change this updates the menu terrain material, the mixer group and the music
    // clip.
    selectedWorld.subscribe(w => {
      foreach (var terrain in w.binding.commonParams.terrain.value) {
        args.menuTerrain.TerrainMaterial = terrain;
      }
      args.backgroundAudio.outputAudioMixerGroup =  w.binding.backgroundAudioGroup.getOrNull();
      var oldClip = args.backgroundAudio.clip;
      var newClip = w.binding.commonParams.backgroundMusic.value.getOrElse(args.gameData.backgroundAudio);
      // Music restarts only when the clip really changes, and it plays only if music is enabled.
      // The volume is reset every time.
      if (oldClip != newClip) {
        args.backgroundAudio.clip = newClip;
        if(Settings.musicEnabled.value)args.backgroundAudio.Play();
      }
      args.backgroundAudio.volume = args.gameData.backgroundAudioVolume;    
    });
    yield return null;
    
    FrameTimingScope profiler;

    profiler = Profiler.withUnity(nameof(createAdsPart), ApplicationSettings.profileControllerLoading);
    var adsPart = createAdsPart();
    adsPart.init();
    profiler.Dispose();
    yield return null;

    profiler = Profiler.withUnity(nameof(createScreensPart), ApplicationSettings.profileControllerLoading);
    // The screens part gets the same selected-world ref that drives bg and the audio above.
    var screensPart = createScreensPart(selectedWorld, adsPart);
    screensPart.init(
      args.canvasCamera, args.controllerMouseCursor, args.cmcInScreens, args.screenDataP, args.timing,
      args.subscriptionActive, backgScaleMultiplier, args.lawSet
    );
    profiler.Dispose();

    System.Func<GameUsableScreen, bool> isPlayScreen = s => s.screenType == ScreensEnum.Play;
    System.Func<GameUsableScreen, bool> isCarCustomization = s => s.screenType == ScreensEnum.CarCustomization;
    isPlayScreenRx = screensPart.sc.active.map(isPlayScreen);
    // This subscription is made only now that isPlayScreenRx is set.
    selectedWorld.subscribe(bg);
    // Music plays on the play screen when enabled and stops on every other screen.
    isPlayScreenRx.onUpdate((onOff) => {
      if(onOff && Settings.musicEnabled.value)args.backgroundAudio.Play();
      else args.backgroundAudio.Stop();
    });
    yield return null;

    profiler = Profiler.withUnity(nameof(createPurchasesPart), ApplicationSettings.profileControllerLoading);
    var purchasesPart = createPurchasesPart(screensPart);
    purchasesPart.init();
    profiler.Dispose();
    yield return null;

    args.transitionInInstructions.instance.value = null;
    // The gyro offset is switched off on car customization, and the hardware gyro is disabled
    // there too. Nothing in this method turns the hardware gyro back on.
    screensPart.sc.active.map(isCarCustomization).subscribe(disableGyro => {
      GyroOffset.instance.enabled = !disableGyro;
      if(disableGyro) Input.gyro.enabled = false;
    });

    // Go to start screen after everything is loaded.
    args.onInitializationFinishedP.complete(() => screensPart.sc.goToNextScreen(screensPart.screens.start));
  }
}

/// <summary>
/// Binds the generic controller to the basic ads and purchases parts and the advanced screens part.
/// </summary>
public class MainControllerAdvanced : MainController<AdsInitPart, ScreensInitPartAdvanced, PurchasesInitPart> {
  public static IEnumerator init(
    MainControllerInitArgs args, AdvancedMotoGameConfig gameConfig, DataForGameTypeAdvanced gameData    
  ) {
    // One game model is made per init call and handed to the screens part.
    var advancedGameModel = new AdvancedGameModel(gameConfig.advancedSettings, args.somethingEverPurchased);
    // The ads part gets an empty screen set and no optional value. The screens part gets no
    // optional value and false for its flag.
    return init(
      args.commonArgs,
      () => new AdsInitPart(new AdsInitPartArgs(
        args.offerwall,
        args.ads, 
        args.analytics, 
        args.gameConfigCommon, 
        args.adsDisabled, 
        F.none_
      ), ImmutableHashSet<ScreensEnum>.Empty),
      (selectedWorld, adsPart) =>
        new ScreensInitPartAdvanced(new ScreensInitPartArgs(
          args,
          gameData,
          selectedWorld,
          adsPart, 
          gameConfig, 
          F.none_,
          false, 
          args.commonArgs.modelsInitPart.allCars
        ), gameData, advancedGameModel),
      screensPart =>
        new PurchasesInitPart(new PurchasesInitPartArgs(args, gameData.gameIAPs, screensPart))
    );
  }
}
}
