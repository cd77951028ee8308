/*
 * Runs one level of play. PlayScreen is the scene component that forwards Unity's Update and
 * FixedUpdate into private events. Init holds the per-screen cameras, factories, coin models and
 * an optional revive popup, and LevelInit builds a level on top of it. The LevelInit constructor
 * finds the level object, runs a normal-mode or advanced-mode setup that spawns the car and its
 * play UI, places the car, and wires triggers, collisions, sounds and coin counters before
 * registering onFixedUpdate and onUpdate. Each physics step feeds UI input into the car; each
 * frame moves the camera and checks for death, which goes through the revive popup to either
 * continueGame or noRevive. Finishing, losing, the test shortcuts and the console command all end
 * in finishAct, and disposing the tracker undoes the wiring, loads the empty scene and clears the
 * static instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using Assets.Code.Advanced;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Cars.events;
using Assets.Code.Cars.Projectiles;
using Assets.Code.Currency;
using Assets.Code.Endless;
using Assets.Code.GameType;
using Assets.Code.GamePlugins;
using Assets.Code.Models;
using static Assets.Code.Models.WorldModel;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.play;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Screens.PlayUI.Modules;
using Assets.Code.Transformers;
using Assets.Code.Utils;
using Assets.modules.camera_chase;
using Assets.modules.code_events.Events;
using Assets.modules.module_sounds;
using Assets.modules.screen_controller;
using Code.Blocks;
using Code.LevelBlocks;
using DG.Tweening;
using JetBrains.Annotations;
using InControl;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Tween.fun_tween;
using com.beltelor.TLPLib.Utilities;
using com.beltelor.TLPLib.Extensions;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.UI;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using static Assets.Code.Init.ScreensInitPart;

#pragma warning disable 0162

namespace Assets.Code.Screens {

    /// <summary>
    /// Scene-side component that holds serialized references and exposes Unity's FixedUpdate and
    /// Update as private events, which the active LevelInit subscribes to while a level runs.
    /// </summary>
    public class PlayScreen : ScreenBehaviour, IMB_FixedUpdate, IMB_Update {
        /// <summary>
        /// Callback type handed to several play UI Inits; the instance built by
        /// movementControlsEnableFn switches the go and tilt buttons together and leaves the action
        /// buttons alone.
        /// </summary>
        public delegate void EnableMovementControls(bool enabled);
        
        /// <summary>
        /// Keys for getCollectibleRx; each value selects its own reactive counter on LevelInit.
        /// </summary>
        public enum Collectible : byte { HEALTH, AMMO, COINS }

        /// <summary>
        /// Screen-level state that each LevelInit wraps: cameras, car material factory, optional
        /// currency and coin models, ads and the revive popup created once here.
        /// </summary>
        public class Init : DefaultScreen {
            public override bool useBackground => false;
            /// <summary>
            /// Only a move to the parental gate keeps this screen in history, so the player can
            /// return to play from it; any other next screen drops it.
            /// </summary>
            public override bool recordInHistory(IScreen<ScreensEnum> nextScreen) =>
                nextScreen.screenType == ScreensEnum.ParentalGate;

            /// <summary>
            /// The generic back button stays off; LevelInit supplies its own handleBack, which asks
            /// the revive popup first and then the play UI.
            /// </summary>
            public override bool backButtonEnabled => false;
            public override GameObject gameObject => backing.gameObject;

            private readonly PlayScreen backing;
            private readonly Option<RevivePopupBinding.Init> revivePopupOpt;
            private readonly Camera mainCamera;
            private readonly Camera canvasCamera;
            private readonly CarMaterialFactory carMaterialFactory;
            private readonly Option<CurrencyModule> currencyModuleOpt;
            private readonly Option<GameCoinsModel> coinsModelOpt;
            private readonly Future<LORVARELAds> adsF;
            private readonly LazyVal<DialogFactory> dialogFactory;

            public Init(
                Camera mainCamera, PlayScreen backing, Option<TagPrefab<RevivePopupBinding>> revivePrefab,
                RewardedAds ads, Option<GameCoinsModel> coinsModelOpt, CarMaterialFactory carMaterialFactory, Camera canvasCamera,
                [NotNull] Option<CurrencyModule> currencyModuleOpt, [NotNull] LazyVal<DialogFactory> dialogFactory
            ) : base(ScreensEnum.Play) {
                this.mainCamera = mainCamera;
                this.canvasCamera = canvasCamera;
                this.backing = backing;
                this.coinsModelOpt = coinsModelOpt;
                this.carMaterialFactory = carMaterialFactory;
                this.currencyModuleOpt = currencyModuleOpt;
                this.dialogFactory = dialogFactory;
                // With a revive prefab, the popup is cloned under reviveParent once and hidden
                // here; onDeath later shows it only when car.canRevive accepts it. Without a
                // prefab every death goes straight to noRevive.
                revivePopupOpt = revivePrefab.map(prefab => {
                    var popup = new RevivePopupBinding.Init(
                        // ReSharper disable once AccessToStaticMemberViaDerivedType
                        prefab.prefab.clone(parent: backing.reviveParent), 
                        ads
                    );
                    popup.setActive(false);
                    return popup;
                });
                // Orthographic sorting orders transparent renderers by distance along the camera's
                // view axis rather than from the camera's position, so sprite order does not
                // change as the camera slides sideways.
                mainCamera.transparencySortMode = TransparencySortMode.Orthographic;
            }

            // This class represents an initialized PlayScreen with a specific level.
            public sealed class LevelInit : ForwardedScreen<Init>, GameUsableScreen {
                /** Reference to container for disposable objects in this screen
                 * so that all held objects are released on dispose(). */
                [NotNull] private readonly DisposableTracker tracker = new DisposableTracker();
                /// <summary>
                /// While its state is not None this controller overrides the normal follow camera;
                /// it is driven by the camera events, setChase, resetChase and the revive flow.
                /// </summary>
                [NotNull] private readonly CameraChaseController chaseController = new CameraChaseController();
                /// <summary>
                /// The spawned player vehicle from the mode-specific setup; its body position
                /// drives the camera, the death check, the distance counter and the bottom-line
                /// updater.
                /// </summary>
                [NotNull] public readonly BaseCar car;
                /// <summary>
                /// startFrame and realStartTime are captured in the constructor so
                /// createCompletedCommonData can compute average frames per second over real,
                /// unscaled time.
                /// </summary>
                private readonly int startFrame;
                private readonly float realStartTime;
                /// <summary>
                /// Wait between touching the finish and calling finishAct: the level's own value
                /// when useFinishDelay is set, otherwise 0.5 seconds.
                /// </summary>
                private readonly float finishDelaySeconds;

                /// <summary>
                /// Both level references are tracked, tying them to the screen's lifetime.
                /// </summary>
                [NotNull] private readonly UnityRef<Level> level;
                [NotNull] private readonly UnityRef<WorldBindingLevelPart> worldLp;

                [NotNull] public readonly PlayUI.PlayUI.Init playUIInit;
                /// <summary>
                /// Hit sounds keyed by a sprite's instance ID; filled from the world's hitSoundData
                /// and read by carCollision once the sprite of whatever was hit is resolved.
                /// </summary>
                [NotNull] private readonly Dictionary<int, SoundInfo> collisionSounds;

                public readonly LevelInitParams levelParams;

                public override PlayerAction backAction { get; } = InputController.playerActions.back;

                public Option<IScreenWithCoinsView> asScreenWithCoinsView => Option<IScreenWithCoinsView>.None;

                /// <summary>
                /// Created with 0 and false; made active while the revive popup waits for an answer
                /// and inactive again once it resolves.
                /// </summary>
                private readonly TimeScaleMultiplier stopTimeRevive = TimeScaleMultiplier.a(0, false);
                /// <summary>
                /// Built from levelParams.carInitData when present and passed to whichever car init
                /// runs in the mode-specific setup.
                /// </summary>
                private readonly Option<BaseCar.CarInitData> carInitData;

                public override string nameSuffix { get; }

                /// <summary>
                /// Level state: PLAYING goes to REVIVING on death and then back to PLAYING or on to
                /// LOST; PLAYING goes to FINISHED at the finish trigger; levelEnded sets WON.
                /// finish, noRevive and continueGame read it to ignore calls that arrive out of
                /// order.
                /// </summary>
                private readonly RxRef<PlayState> _playState = RxRef.a(PlayState.PLAYING);
                public IRxVal<PlayState> playState => _playState;

                /// <summary>
                /// Button states shared with the play UI Init objects; onFixedUpdate reads go and
                /// tilt to mask input, while setControlsState and movementControlsEnableFn write
                /// them.
                /// </summary>
                private readonly IRxRef<PlayUI.PlayUI.ButtonState> _goEnabled = RxRef.a(PlayUI.PlayUI.ButtonState.Enabled);
                private readonly IRxRef<PlayUI.PlayUI.ButtonState> _tiltEnabled = RxRef.a(PlayUI.PlayUI.ButtonState.Enabled);
                private readonly IRxRef<PlayUI.PlayUI.ButtonState> _actionsEnabled = RxRef.a(PlayUI.PlayUI.ButtonState.Enabled);

                /// <summary>
                /// Incremented once per AchievementStar touched; the star component is destroyed
                /// after counting so the same object stops matching later contacts.
                /// </summary>
                private readonly IRxRef<int> _achievementStars = RxRef.a(0);
                public IRxVal<int> achievementStars => _achievementStars;

                /// <summary>
                /// Set by the FinishPlace callback in normal mode when a placement is reported;
                /// None means a plain finish. levelEnded clears it.
                /// </summary>
                private Option<FinishData> finishedPlace;
                /// <summary>
                /// Countdown in fixed steps: gotForce sets 5, each step checks it and then
                /// decrements it, and a shake can start only when it is already below zero. After
                /// gotForce, six physics steps pass without velocity-jump shakes.
                /// </summary>
                private int pauseShake;
                /// <summary>
                /// Remaining time of the automatic shake; onFixedUpdate sets 0.5 and onUpdate
                /// counts it down by dt.
                /// </summary>
                private float shakeSeconds;
                /// <summary>
                /// Origin of the level timer: set at construction and, for an AdvancedCar, kept at
                /// the current time until startedDriving turns true.
                /// </summary>
                private float startedDrivingTime;
                /// <summary>
                /// Last Time.time seen while PLAYING, so the level timer freezes in every other
                /// state.
                /// </summary>
                private float currentTime;

                public IRxVal<PlayUI.PlayUI.PauseState> pauseState => playUIInit.pauseState;

                public Camera mainCamera => backing.mainCamera;
                private Camera canvasCamera => backing.canvasCamera;
                
                /// <summary>
                /// Accumulated from body movement in onFixedUpdate, shown in the editor label with
                /// an m suffix, reported in the completed data and reset by levelEnded.
                /// </summary>
                private float distance;
                /// <summary>
                /// The same reactive value as levelParams.backgroundScale; onLeave passes it to
                /// CameraScaleMode.resetValues.
                /// </summary>
                private readonly IRxRef<float> _cameraBackgroundScale;

                /// <summary>
                /// Body velocity from the previous physics step, compared with the current one to
                /// detect sudden impacts.
                /// </summary>
                private Vector2 prevVelocity;
                private Vector3 carLastPos;
                /// <summary>
                /// Smoothed camera target before the custom offset and chase are applied; it starts
                /// on the start point with the initial zoom as z.
                /// </summary>
                private Vector3 currentCameraPos;
                /// <summary>
                /// SmoothDamp state that moves currentCameraOffset toward customCameraOffset.offset
                /// over customCameraOffset.duration.
                /// </summary>
                private Vector3 currentCameraOffset;
                private Vector3 cameraOffsetVelocity;
                /// <summary>
                /// Toggled by the A key when TestingShortcuts is on; while go is enabled it forces
                /// AccelerateForward.
                /// </summary>
                private bool autoMovementOn;

                /// <summary>
                /// When false, onUpdate computes the target but does not write the camera position;
                /// onDeath sets it back to true.
                /// </summary>
                public bool moveCamera = true;
                /// <summary>
                /// Offset and smoothing time set by MoveCameraOffsetOverTime events; until one
                /// arrives it holds the struct's default.
                /// </summary>
                private CameraOffsetData customCameraOffset;
                /// <summary>
                /// When Some, replaces the speed-based zoom; onDeath clears this and the two speed
                /// overrides below.
                /// </summary>
                public Option<float> customCameraZoom = Option<float>.None;
                public Option<float> customCameraZoomSpeed = Option<float>.None;
                public Option<float> customCameraMoveSpeed = Option<float>.None;

                /// <summary>
                /// Externally set shake, counted down in onUpdate like shakeSeconds and applied
                /// only when the world enables camera shake.
                /// </summary>
                public float customShakeSeconds;
                public float customShakeMagnitude;

                /// <summary>
                /// The camera target's y is kept at least this far above level.bottomLineY.
                /// </summary>
                private const float MIN_CAMERA_Y = 4f;
                /// <summary>
                /// The car dies when its y drops below bottomLineY plus this value; a bottom line
                /// at 3 gives a death line of -17.
                /// </summary>
                private const float DEATH_Y = -20f;
                private const float RACE_START_WHEEL_FORCE = 100f;
                /// <summary>
                /// Seconds the camera takes to chase to the revive point while the popup is open.
                /// </summary>
                private const float REVIVE_CAMERA_TWEEN_DURATION = 1f;

                /// <summary>
                /// Disposing the tracker runs every tracked subscription, including the cleanup
                /// registered at the end of the constructor that detaches the frame handlers and
                /// loads the empty scene.
                /// </summary>
                public void Dispose() => tracker.Dispose();

                public LevelInit([NotNull] Init backing, LevelInitParams levelParams) : base(backing) {
                    // Camera events are subscribed on the tracker, so they stop with the screen;
                    // chase and reset forward straight into chaseController.
                    CameraChaseEvent.onEvent_.subscribe(tracker, evt => setChase(
                        evt.transformToChase, 
                        evt.duration, 
                        evt.zoom));
                    
                    CameraResetChaseEvent.onEvent_.subscribe(tracker, evt => resetChase(evt.duration));

                    MoveCameraOffsetOverTime.onEvent_.subscribe(tracker, evt => {
                        customCameraOffset = new CameraOffsetData(evt.offset, evt.duration);
                    });

                    // The coin animation pool exists only with a currency module; without it
                    // tryShowCoinCollectedAnimation does nothing. Instances are cloned on demand
                    // from the level's prefab and are not reparented.
                    coinCollectedAnimationPoolOpt =
                        backing.currencyModuleOpt.map(module => GameObjectPool.a(
                            GameObjectPool.Init<CoinCollectedAnimation>.noReparenting(
                                "coin collected animation",
                                () => module.levelCoinsData.coinCollectedAnimationPrefab.prefab.clone()
                            )
                        ));

                    // The loop body runs once, and only when both a currency module and a coins
                    // model exist; zip yields nothing if either is None.
                    foreach (var (currencyModule, gameCoinsModel) in backing.currencyModuleOpt.zip(backing.coinsModelOpt)) {
                        var levelCoins = currencyModule.levelCoinsData;

                        // changesOpt turns each new coinsCollected value into the increase since
                        // the previous one, with 0 as the previous value on the first emission;
                        // going from 4 to 5 yields 1.
                        coinsCollected
                            .changesOpt((Option<uint> maybeOld, uint current) => current - maybeOld.getOrElse(0u))
                            .subscribe(backing.gameObject, diff => {
                                // In InstantlyAddedToPlayerCoins mode each pickup goes straight
                                // into the player's total; in CollectedForLevelReward mode the
                                // count is instead handed to CoinsReward in
                                // createCompletedCommonData.
                                if (levelCoins.coinsCollectOptions == CoinsCollectOptions.InstantlyAddedToPlayerCoins)
                                    gameCoinsModel.coins += (int) diff;
                            });

                        // The counter shows either this level's pickups or the player's whole
                        // balance converted to uint by toUIntClamped.
                        IRxVal<uint> shownCoins = levelCoins.coinsCounterOptions == CoinsCounterOptions.OnlyLevelCoinsCounter
                                        ? this.coinsCollected
                                        : gameCoinsModel.rx.map(a => a.toUIntClamped());

                        // The counter view is created on the first value that passes the filter,
                        // at once when alwaysShowCoinsCounter is set and otherwise on the first
                        // non-zero count; subscribeForOneEvent keeps it to a single view, tracked
                        // for disposal.
                        shownCoins
                            .filter(c => levelCoins.alwaysShowCoinsCounter || c != 0)
                            .subscribeForOneEvent(tracker, _ => tracker.track(new LevelCoinsCounterView.Init(
                                levelCoins.coinsCounterPrefab.prefab.clone(parent: backing.backing.transform),
                                shownCoins, currencyModule.gameCoinSprite
                            )));
                    }

                    this.levelParams = levelParams;
                    var eventStream = levelParams.eventStream;
                    nameSuffix = levelParams.levelLabel;
                    _cameraBackgroundScale = levelParams.backgroundScale;

                    // The distance label is shown only in the editor, matching the editor-only
                    // text update in onUpdate.
                    backing.backing.distanceText.gameObject.SetActive(Application.isEditor);

                    var specificParams = levelParams.specificParams;

                    var worldParams = levelParams.worldParams;

                    mainCamera.farClipPlane = worldParams.cameraFarClip;

                    // The level root must be a top-level object named Level in a loaded scene.
                    var levelComponent = GameObject.Find("/Level").GetComponent<Level>();
                    level = UnityRef.a(levelComponent);
                    tracker.track(level);

                    worldLp = UnityRef.a(level.reference.worldBindingLp);
                    tracker.track(worldLp);
                    // Applies the level's camera scale mode with the shared background scale;
                    // onLeave reverses it through resetValues.
                    level.reference.cameraScaleMode.apply(mainCamera, levelParams.backgroundScale);

                    // The player-specific car data bundles the car audio, the world's car audio
                    // group and the car binding; it must exist before the mode-specific setup
                    // below, which passes carInitData into the car's init.
                    carInitData = levelParams.carInitData.map(data => new BaseCar.CarInitData(
                        data.carBinding.sprites, data.parts, backing.carMaterialFactory,
                        new BaseCar.PlayerCarSpecificInitData(
                            data.carAudio.some(), worldLp.reference.carAudioGroup, data.carBinding
                        ).some()
                    ));

                    // Hands the world's splash particles to WaterSplash for this level.
                    WaterSplash.initWorld(worldLp.reference.splashParticles);

                    finishDelaySeconds = level.reference.useFinishDelay
                        ? level.reference.finishDelaySeconds
                        : 0.5f;

                    // specificParams is an either with normal mode on the left and advanced mode
                    // on the right; both branches spawn the car and play UI and return the finish
                    // action, so car, playUIInit and finishAct all come from one result.
                    var specificInitData = specificParams.fold<SpecificLevelInitData>(
                        normalMode => normalModeSpecificLevelInitData(levelParams, normalMode, worldParams),
                        advancedModeSpecificLevelInitData
                    );

                    playUIInit = specificInitData.playUI;
                    car = specificInitData.car;
                    // Home and restart only push events onto eventStream; restart also carries
                    // whether this run is the first-time experience.
                    playUIInit.home.onClick.subscribe(backing.backing.gameObject, _ =>
                        eventStream.push(ScreenEventHomeClicked.instance));
                    playUIInit.restart.onClick.subscribe(backing.backing.gameObject, _ =>
                        eventStream.push(ScreenEventRestartClicked.instance(levelParams.isFirstTimeExperience)));

                    tracker.track(playUIInit);

                    // Without block level data, the start is the child named Start Position and
                    // the revive points come from the level, with no bottom-line updater; with it,
                    // the level is assembled from block scenes by
                    // calculateStartAndRevivePositions.
                    var calculateStartAndRevivePositionsResult = 
                            // normal mode may not specify levelLoadData
                            specificParams.leftValue.flatMap(nlp => nlp.levelLoadData).fold(
                        () => new CalculateStartAndRevivePositionsResult(
                            levelComponent.transform.Find("Start Position"),
                            level.reference.getRevivePoints,
                            Option<UpdateLevelBottomY>.None
                        ),
                        ld => calculateStartAndRevivePositions(ld)
                    );

                    var startPosition = calculateStartAndRevivePositionsResult.startPosition;

                    // The car takes the start point's x and y and the world's car z.
                    car.transform.position = startPosition.transform.position.with3(z: worldParams.carZ);

                    // Update the level bottom Y from the car position.
                    foreach (var updater in calculateStartAndRevivePositionsResult.updateBottomY) {
                        // Runs every frame on the level object and returns true to keep running;
                        // it exists only for block-built levels, where the bottom line follows the
                        // block under the car.
                        tracker.track(ASync.EveryFrame(levelComponent.gameObject, () => {
                            updater(car.body.position.x);
                            return true;
                        }));
                    }

                    finishAct = specificInitData.finishAct;

                    // Construction stops here with the scene name when the level component or
                    // start position is missing.
                    if (!levelComponent || !startPosition)
                        throw new Exception(
                         $"Can't initialize level. [scene name={SceneManager.GetActiveScene().name}]"
                        +$"[levelComponent={levelComponent}][startPos={startPosition}]"
                        );

                    // The real-time and frame counters start here for the FPS figure, and
                    // Time.time starts the level timer.
                    realStartTime = Time.realtimeSinceStartup;
                    startedDrivingTime = Time.time;
                    startFrame = Time.frameCount;

                    // Revive points are validated first; invalid input is logged with the level
                    // label and leaves the manager None, so deaths then end the run without a
                    // revive popup.
                    revivePointsManagerOpt = calculateStartAndRevivePositionsResult.revivePositions
                        .flatMap(points => {
                            var res = CarPathProgressManager.ValidatedInput.create(points);
                            if (res.isLeft) Log.d.error($"{res.__unsafeGetLeft} at {nameSuffix}");
                            return res.rightValue.map(a => new CarPathProgressManager(a));
                        });

                    carLastPos = car.body.transform.position;
                    
                    // None for cars without wheels; the wheel-touch sounds and the sound gate in
                    // onFixedUpdate depend on it.
                    baseCarWithWheels = F.opt(car as BaseCarWithWheels);
                                       
                    revivePointsManagerOpt = calculateStartAndRevivePositionsResult.revivePositions
                        .flatMap(points => {
                            var res = CarPathProgressManager.ValidatedInput.create(points);
                            if (res.isLeft) Log.d.error($"{res.__unsafeGetLeft} at {nameSuffix}");
                            return res.rightValue.map(a => new CarPathProgressManager(a));
                        });

                    // The start marker is hidden once it has been used to place the car and
                    // camera.
                    startPosition.gameObject.SetActive(false);
                    // The camera and its smoothed target both start on the start point at
                    // initialCameraZoom depth, so the first frames do not lerp in from elsewhere.
                    mainCamera.transform.position = currentCameraPos =
                                                        startPosition.transform.position.with3(z: worldParams.initialCameraZoom);
                    
                    // Touching the finish trigger calls finish, which ignores repeats once the
                    // state has left PLAYING.
                    tracker.track(car.finishTrigger.subscribe(tracker, _ => finish()));

                    // Handle random collectibles
                    tracker.track(car.carTrigger.subscribe(tracker, (Collider2D c) => {
                        var cgo = c.gameObject;
                        // Coins are recognised by tag and only while active; deactivating the
                        // object right after the pickup keeps a second trigger contact from
                        // counting it again.
                        if (cgo.activeSelf && c.CompareTag(Tags.coin)) {
                               // we got a coin!
                            tryShowCoinCollectedAnimation(1, cgo.transform.position);
                               cgo.SetActive(false);
                               coinsCollected.value++;
                               // A world-specific coin sound takes precedence over the screen's
                               // default coin audio.
                               var sound = worldLp.reference.customCoinSound;
                               if (sound) sound.play();
                               else AudioPlayer.play(backing.backing.coinAudio);
                           }
                        else {
                               // Any other trigger is checked for an AchievementStar component.
                               var star = cgo.GetComponent<AchievementStar>();
                               if (star) {
                                   _achievementStars.value++;
                                   UnityEngine.Object.Destroy(star);
                               }
                           }
                    }));

                    prevVelocity = Vector2.zero;
                    
                    // Entries with a missing sprite or sound are logged and skipped; a later entry
                    // with the same sprite overwrites an earlier one.
                    collisionSounds = new Dictionary<int, SoundInfo>();
                    foreach (var hitSound in worldLp.reference.hitSoundData) {
                        if (hitSound.sprite == null || hitSound.sound == null) {
                            Log.d.error($"Hit Sound Data element is not set in [{worldLp.reference.name}]");
                        }
                        else {
                            var id = hitSound.sprite.GetInstanceID();
                            collisionSounds[id] = hitSound.sound;
                        }
                    }

                    car.collisionEnters.subscribe(tracker, carCollision);

                    // One looping player per surface sprite is added to the car body up front;
                    // prevSound holds the one currently audible.
                    var driveSounds = new Dictionary<int, ContinuousSoundPlayer>();
                    Option<ContinuousSoundPlayer> prevSound = Option<ContinuousSoundPlayer>.None;

                    foreach (var driveSound in worldLp.reference.driveSoundData) {
                        if (!driveSound.sprite || !driveSound.sound) {
                            Log.d.error($"Drive Sound Data element is not set in [{worldLp.reference.name}]");
                        }
                        else {
                            var spriteId = driveSound.sprite.GetInstanceID();
                            // Entries with a missing sprite or sound are logged and skipped, as
                            // for hit sounds.
                            var player = car.body.gameObject.AddComponent<ContinuousSoundPlayer>();
                            player.init(driveSound.sound, false, false);
                            driveSounds[spriteId] = player;
                        }
                    }

                    // Only wheeled cars report wheel contact. On each change the previous surface
                    // sound stops and the new surface's player, if one exists, starts at the
                    // current speed ratio; None leaves the car silent.
                    foreach (var @do in baseCarWithWheels) {
                        Option<ContinuousSoundPlayer> getSound(Sprite spr) =>
                            driveSounds.get(spr.GetInstanceID()).tap(sp => sp.playWithVolume(car.getCurrentSpeedRatio()));

                        @do.wheelTouch.subscribe(tracker, (Option<Sprite> opt) => {
                            foreach (var sp in prevSound) sp.stop();
                            prevSound = opt.flatMap(getSound);
                        });
                    }

                    // Each physics step keeps the active surface sound's volume at the car's speed
                    // ratio.
                    car.onFixedUpdate.subscribe(tracker, _ => {
                        if (prevSound.isSome) {
                            prevSound.get.setVolume(car.getCurrentSpeedRatio());
                        }
                    });

                    var finishMarker = GameObject.Find("Level/Finish");
                    if (finishMarker != null) {
                        finishMarker.transform.localPosition = finishMarker.transform.localPosition.withZ(0.1f);
                    }
                    
                    // Interpolation is switched on for every Rigidbody2D in every loaded scene, so
                    // bodies render smoothly between physics steps while the camera moves every
                    // frame.
                    var allRigidbodies = Enumerable.Range(0, SceneManager.sceneCount)
                        .Select(SceneManager.GetSceneAt)
                        .SelectMany(s => s.findObjectsOfTypeAll<Rigidbody2D>());
                    foreach (var rb in allRigidbodies) rb.interpolation = RigidbodyInterpolation2D.Interpolate;

                    // Optional screen dirt effect bound to the car and disposed with the screen.
                    foreach (var screenDirtData in worldLp.reference.screenDirtOpt.value) {
                        tracker.track(new ScreenDirtData.Init(screenDirtData, car));
                    }
                    
                    foreach (var disposable in F.opt(playUIInit)) {
                        tracker.track(disposable);
                    }

                    // The frame handlers run from PlayScreen.FixedUpdate and Update only from here
                    // on; the cleanup below removes them.
                    backing.backing.onFixedUpdate += onFixedUpdate;
                    backing.backing.onUpdate += onUpdate;

                    // Each time the debug console opens, onDConsoleShow registers a Finish
                    // command.
                    DConsole.instance.onShow += onDConsoleShow;

                    // Publishing the instance lets rxInstance and rxCarInstance subscribers see
                    // this level.
                    _instance.value = this.some();
                    // Cleanup order: detach the frame and console handlers first so they cannot
                    // run against a torn-down level, then destroy the play UI, apply the default
                    // mixer snapshots, load the empty scene and finally clear the static instance.
                    tracker.track(new Subscription(() => {
                        if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
                        backing.backing.onFixedUpdate -= onFixedUpdate;
                        backing.backing.onUpdate -= onUpdate;
                        DConsole.instance.onShow -= onDConsoleShow;
                        UnityEngine.Object.Destroy(specificInitData.playUI.backing.gameObject);

                        // Adjusting sounds fast before changing scene
                        foreach (var mixerSnapshot in worldParams.defaultAMSnapshot) {
                            // A transition time of 0 applies the snapshot immediately.
                            mixerSnapshot.TransitionTo(0);
                        }

                        SceneManager.LoadScene(GeneratedBuildInfo.emptyScene);
                        #pragma warning disable 4014
                        _instance.value = _instance.value.none;
                        #pragma warning restore 4014
                    }));

                    // Positional volume for sound effects is swapped for this level's function,
                    // and the previous one is restored when the tracker is disposed.
                    var oldVolumeFromPosition = SoundEffectPlayer.volumeFromPosition;
                    SoundEffectPlayer.volumeFromPosition = soundEffectVolume;
                    tracker.track(new Subscription(() => SoundEffectPlayer.volumeFromPosition = oldVolumeFromPosition));

                    worldLp.reference.startSound.playIfSet();

                    // Callbacks queued through onPlayScreenInitialized run once with this instance
                    // and are then cleared, so a later level calls only newly queued ones.
                    if (_onPlayScreenInitialized != null) {
                        _onPlayScreenInitialized(this);
                        _onPlayScreenInitialized = null;
                    }
                }

                /** RC & others **/
                private CalculateStartAndRevivePositionsResult calculateStartAndRevivePositions(
                    [NotNull] BlockLevelData ld
                ) {
                    // Assembles the level from loaded block scenes placed end to end, and returns
                    // the first block's spawn point as the start, one revive point per block, and
                    // an updater that tracks which block the car is over.
                    Transform spawnPosIn = null;
                    var startPosIn = Vector3.zero;
                    // Scene paths already used; a repeated block scene is cloned so each
                    // appearance gets its own objects, while the first use keeps the loaded root.
                    var alreadyCloned = new HashSet<string>();
                    var levelParts = new List<LevelBlockBinding>();
                    var currentDrivingIdx = 0;

                    foreach (var part in ld.levelData) {
                        var scenePath = part.scenePath;
                        var clonedScene = SceneManager.GetSceneByPath(scenePath);
                        var rootGameObjects = clonedScene.GetRootGameObjects();
                        // Each block scene should have exactly one root; in the editor a mismatch
                        // throws, in builds it is only logged and the first root with a
                        // LevelBlockBinding is used.
                        if (rootGameObjects.Length != 1) {
                            var exc = new Exception($"Scene has more than one object [{scenePath}]");
                            if (Application.isEditor) throw exc;
                            Log.d.error(exc);
                        }

                        var lpBindingOpt = rootGameObjects.collectFirst(o => o.GetComponent<LevelBlockBinding>().opt());
                        // In builds a scene without a binding is logged and skipped, so the level
                        // is built from the remaining blocks.
                        if (!lpBindingOpt.isSome) {
                            var exc = new Exception($"Scene has no {nameof(LevelBlockBinding)} [{scenePath}]");
                            if (Application.isEditor) throw exc;
                            Log.d.error(exc);
                            continue;
                        }

                        var lpOriginal = lpBindingOpt.get;
                        // Enemy bikers are removed from the loaded block before any clone is
                        // taken, so clones inherit the removal.
                        if (!ld.supportsEnemyBikers) lpOriginal.destroyEnemyBikers();

                        var lp = (alreadyCloned.Contains(scenePath))
                            ? lpOriginal.clone()
                            : lpOriginal;

                        alreadyCloned.Add(scenePath);

                        levelParts.Add(lp);
                        // Shifts the block so its startPos lands on the previous end plus the part
                        // offset. With the block at (0,0), its startPos at (3,1), the previous end
                        // at (50,2) and no offset, the block moves to (47,1) and its startPos to
                        // (50,2).
                        lp.transform.position = lp.transform.position - lp.startPos.position + startPosIn +
                                                (Vector3) part.offset;
                        // The next block attaches at this block's end, read after the move.
                        startPosIn = lp.endPos.position;

                        // Only the first block's spawn point becomes the car's start.
                        if (spawnPosIn == null) spawnPosIn = lp.spawnPos;
                    }

                    // Boundary points along the track: every block's start plus the last block's
                    // end, so three blocks give four points.
                    var blocksBounds = new List<Vector3>();

                    blocksBounds
                        .AddRange(levelParts.Select(lp => lp.startPos.position)
                            .Concat(levelParts.Last().endPos.position));

                    // If the level has a background terrain generator, it is rebuilt over those
                    // bounds starting from the spawn point.
                    foreach (var backgrounds in level.reference.GetComponentInChildren<BlockLevelBackgroundTerrains>().opt()) {
                        backgrounds.regenerateBackgrounds(blocksBounds, spawnPosIn.position, force: true);
                    }

                    // Blocks are activated only after all of them are placed and the backgrounds
                    // are built.
                    foreach (var levelPart in levelParts) {
                        levelPart.activate();
                    }

                    // Walks currentDrivingIdx one block at a time toward the block containing
                    // carPosX, stopping at the first or last block, then sets the bottom line to
                    // that block's start y plus its deathOffset. With blocks spanning x 0–50 and
                    // 50–120, the car at 60 and index 0, the index moves to 1 and stops there.
                    void updateLevelBottomY(float carPosX) {
                        // Update the level diff backing based on car position
                        while (carPosX < startX() && currentDrivingIdx - 1 >= 0) currentDrivingIdx--;
                        while (carPosX > endX() && currentDrivingIdx + 1 < levelParts.Count) currentDrivingIdx++;
                        var startY = levelParts[currentDrivingIdx].startPos.position.y;
                        var deathLevelOffset = levelParts[currentDrivingIdx].deathOffset;
                        level.reference.bottomLineY = startY + deathLevelOffset;
                    }

                    // These read currentDrivingIdx at call time, so each step of the walk above
                    // compares against the block just selected.
                    float startX() => levelParts[currentDrivingIdx].startPos.position.x;
                    float endX() => levelParts[currentDrivingIdx].endPos.position.x;

                    // The delegate captures levelParts and currentDrivingIdx, so the current block
                    // persists between per-frame calls.
                    var updateBottomY = new UpdateLevelBottomY(updateLevelBottomY);
                    
                    // The revive points are each block's spawn point in block order, reduced to
                    // 2D.
                    return new CalculateStartAndRevivePositionsResult(
                        spawnPosIn,
                        levelParts.Select(a => (Vector2) a.spawnPos.position).ToImmutableArray().some(),
                        updateBottomY.some()
                    );
                }

                /// <summary>
                /// Bundle returned by both mode setups: the spawned car, its play UI Init, the
                /// action that ends the level and the Time.time at setup.
                /// </summary>
                public struct SpecificLevelInitData : IEquatable<SpecificLevelInitData> {
                    public readonly BaseCar car;
                    public readonly PlayUI.PlayUI.Init playUI;
                    public readonly Act<FinishCommonData> finishAct;
                    public readonly float startedDrivingTime;

                    public SpecificLevelInitData(
                        BaseCar car,
                        PlayUI.PlayUI.Init playUI, Act<FinishCommonData> finishAct,
                        float startedDrivingTime
                    ) {
                        this.car = car;
                        this.playUI = playUI;
                        this.finishAct = finishAct;
                        this.startedDrivingTime = startedDrivingTime;
                    }

                    #region Equality

                    public override string ToString() {
                        return string.Concat("SpecificLevelInitData(car: ", car, ", playUI: ", playUI, ", finishAct: ", finishAct, ", startedDrivingTime: ", startedDrivingTime, ")");
                    }

                    /// <summary>
                    /// Mixes fields by multiplying by 397 and XOR-ing; unchecked lets the
                    /// multiplication wrap instead of throwing in a checked build.
                    /// </summary>
                    public override int GetHashCode() {
                        var hashCode = 0;
                        unchecked
                        {
                            hashCode = (hashCode * 397) ^ ((car != null ? ((object) car).GetHashCode() : 0));
                            hashCode = (hashCode * 397) ^ ((playUI != null ? playUI.GetHashCode() : 0));
                            hashCode = (hashCode * 397) ^ ((finishAct != null ? ((object) finishAct).GetHashCode() : 0));
                            hashCode = (hashCode * 397) ^ (startedDrivingTime.GetHashCode());
                        }
                        return hashCode;
                    }

                    /// <summary>
                    /// Compares the same fields that GetHashCode mixes, so equal values hash alike.
                    /// </summary>
                    public bool Equals(SpecificLevelInitData other) {
                        return ((object) car).Equals(other.car) && playUI.Equals(other.playUI) && ((object) finishAct).Equals(other.finishAct) && startedDrivingTime.Equals(other.startedDrivingTime);
                    }

                    public override bool Equals(object obj) {
                        if (obj == null) return false;
                        // The is check rejects boxed values of other types before the unboxing
                        // cast.
                        return obj is SpecificLevelInitData && Equals((SpecificLevelInitData) obj);
                    }

                    public static bool operator ==(SpecificLevelInitData left, SpecificLevelInitData right) {
                        return left.Equals(right);
                    }

                    public static bool operator !=(SpecificLevelInitData left, SpecificLevelInitData right) {
                        return !left.Equals(right);
                    }

                    #endregion
                }

                /// <summary>
                /// Outcome handed to finishAct: an optional coin multiplier, whether the level was
                /// finished rather than lost, and the test restart flag. finish passes its cargo
                /// multiplier with true and false; noRevive passes None, false and false.
                /// </summary>
                public struct FinishCommonData : IEquatable<FinishCommonData> {
                    public readonly Option<float> coinMultiplier;
                    public readonly bool finished;
                    public readonly bool testModeRestart;

                    public FinishCommonData(Option<float> coinMultiplier, bool finished, bool testModeRestart) {
                        this.coinMultiplier = coinMultiplier;
                        this.finished = finished;
                        this.testModeRestart = testModeRestart;
                    }

                    #region Equality

                    public override string ToString() =>
                        $"FinishCommonData(coinMultiplier: {coinMultiplier}, finished: {finished}, testModeRestart: {testModeRestart})";

                    /// <summary>
                    /// Same 397 multiply-and-XOR scheme as the other value types in this class.
                    /// </summary>
                    public override int GetHashCode() {
                        unchecked
                        {
                            var hashCode = 0;
                            hashCode = (hashCode * 397) ^ (coinMultiplier.GetHashCode());
                            hashCode = (hashCode * 397) ^ (finished.GetHashCode());
                            hashCode = (hashCode * 397) ^ (testModeRestart.GetHashCode());
                            return hashCode;
                        }
                    }

                    public bool Equals(FinishCommonData other) {
                        return coinMultiplier.Equals(other.coinMultiplier) && finished.Equals(other.finished) && testModeRestart.Equals(other.testModeRestart);
                    }

                    public override bool Equals(object obj) {
                        if (obj == null) return false;
                        return obj is FinishCommonData && Equals((FinishCommonData) obj);
                    }

                    public static bool operator ==(FinishCommonData left, FinishCommonData right) => left.Equals(right);

                    public static bool operator !=(FinishCommonData left, FinishCommonData right) => !left.Equals(right);

                    #endregion
                }

                /// <summary>
                /// Each read returns a new lambda that switches go and tilt only, so action buttons
                /// keep their state when a UI module disables movement.
                /// </summary>
                private EnableMovementControls movementControlsEnableFn => (bool enabled) => {
                    #pragma warning disable 4014
                    _goEnabled.value    = enabled ? PlayUI.PlayUI.ButtonState.Enabled : PlayUI.PlayUI.ButtonState.Disabled;
                    _tiltEnabled.value  = enabled ? PlayUI.PlayUI.ButtonState.Enabled : PlayUI.PlayUI.ButtonState.Disabled;
                    #pragma warning restore 4014
                };

                /// <summary>
                /// Start transform, optional revive points for CarPathProgressManager, and the
                /// optional per-frame bottom-line updater that only block-built levels provide.
                /// </summary>
                private struct CalculateStartAndRevivePositionsResult : IEquatable<CalculateStartAndRevivePositionsResult> {
                    public readonly Transform startPosition;
                    public readonly Option<ImmutableArray<Vector2>> revivePositions;
                    public readonly Option<UpdateLevelBottomY> updateBottomY;

                    public CalculateStartAndRevivePositionsResult(Transform startPosition,
                        Option<ImmutableArray<Vector2>> revivePositions, Option<UpdateLevelBottomY> updateBottomY) {
                        this.startPosition = startPosition;
                        this.revivePositions = revivePositions;
                        this.updateBottomY = updateBottomY;
                    }

                    #region Equality

                    public override string ToString() =>
                        $"CalculateStartAndRevivePositionsResult(startPosition: {startPosition}, revivePositions: {revivePositions}, updateBottomY: {updateBottomY})";

                    public override int GetHashCode() {
                        unchecked
                        {
                            var hashCode = 0;
                            hashCode = (hashCode * 397) ^ ((startPosition != null) ? ((object) startPosition).GetHashCode() : 0);
                            hashCode = (hashCode * 397) ^ (revivePositions.GetHashCode());
                            hashCode = (hashCode * 397) ^ (updateBottomY.GetHashCode());
                            return hashCode;
                        }
                    }

                    public bool Equals(CalculateStartAndRevivePositionsResult other) {
                        return ((object) startPosition).Equals(other.startPosition) && revivePositions.Equals(other.revivePositions) && updateBottomY.Equals(other.updateBottomY);
                    }

                    public override bool Equals(object obj) {
                        if (obj == null) return false;
                        return obj is CalculateStartAndRevivePositionsResult && Equals((CalculateStartAndRevivePositionsResult) obj);
                    }

                    public static bool operator ==(CalculateStartAndRevivePositionsResult left,
                        CalculateStartAndRevivePositionsResult right) => left.Equals(right);

                    public static bool operator !=(CalculateStartAndRevivePositionsResult left,
                        CalculateStartAndRevivePositionsResult right) => !left.Equals(right);

                    #endregion
                }

                /// <summary>
                /// Called every frame with the car body's x position.
                /// </summary>
                private delegate void UpdateLevelBottomY(float bottomY);

                /// <summary>
                /// Normal mode: instantiates the car, runs the first init that fits it, builds the
                /// standard UI parameters and the matching play UI Init, and returns a finish
                /// action that completes the shared finished promise and pushes a finished event.
                /// </summary>
                private SpecificLevelInitData normalModeSpecificLevelInitData(
                    [NotNull] LevelInitParams levelParams,
                    [NotNull] NormalLevelInitParams normalMode,
                    [NotNull] WorldCommonParams worldParams
                ) {
                    var car = UnityEngine.Object.Instantiate(normalMode.carPrefab.prefab);
                    
                    // A MinecraftCar and a MinecraftLevel must come together; a mismatch is logged
                    // and the car falls through to the other init paths.
                    var carMin = car as Cars.MinecraftCar;
                    var lvlMin = level.reference as MinecraftLevel;
                    if ((lvlMin == null && carMin != null) || (lvlMin != null && carMin == null))
                        Log.d.error($"Unable to initialize {nameof(Cars.MinecraftCar)} in {nameof(MinecraftLevel)} with {car} and {level.reference}");

                    if (carMin != null && lvlMin != null) {
                        carMin.init(true, normalMode.startingHealth, carInitData, lvlMin);
                    }
                    else if (car.asCarUsingLevelNumber.valueOut(out var carUsingLevelNumber)) {
                        carUsingLevelNumber.init(
                            true, normalMode.startingHealth, carInitData, (LevelNumber) normalMode.levelId
                        );
                    }
                    else { 
                        car.init(true, normalMode.startingHealth, carInitData);
                    }

                    // Cloned under playUIParent; the generic type keeps the concrete UI class for
                    // the checks in initializeNormalPlayUI.
                    var playUI     = createPlayUI(normalMode.playUI);
                    // Health is passed only when the car has it; the three shared button states
                    // let the UI show and change what the player may use.
                    var stPlayUIParams = new StandardPlayUIBase.StandardPlayUIBaseParameters(
                        levelParams.moveGUIUp,
                        car.healthOpt.map(a => a.currentHealth.asVal()),
                        car,
                        worldParams.tricksGraphicStyleOpt,
                        _goEnabled, _tiltEnabled, _actionsEnabled, 
                        worldParams.tiltControlsColorsBeingUsed,
                        worldParams.tiltControlsColor
                    );
                    // One active flag switches all three control groups together; the second
                    // callback creates a FinishPlace for each finishPlaceData entry, which writes
                    // the reported placement into finishedPlace.
                    var stPuiParams = new StandardPlayUI.StandardPlayUIParameters(
                        stPlayUIParams,
                        active => setControlsActive(active, active, active),
                        finishCounterOpt => {
                            foreach (var finishPlaceData in levelParams.finishPlaceData) {
                                FinishPlace.create(tracker, gameObject, finishCounterOpt, 
                                    finishPlaceData.requireFirstPlace, playState, place =>
                                        finishedPlace = place.some());
                            }
                        }
                    );

                    // Future.async yields both the future and its promise; the finish action below
                    // completes the promise, and the future goes to the play UI so it can react to
                    // the level's end.
                    var finished = Future.async(out Promise<FinishCommonData> _finished);
                    var playUIInit = initializeNormalPlayUI(
                        playUI, stPuiParams, normalMode, normalMode.goIcon, car,
                        backing.coinsModelOpt, levelParams.createBuyCoinsDialog, levelParams.showNoAdsButton, levelParams.eventStream,
                        levelParams.iab, finished,
                        backing.dialogFactory
                    );

                    // finishedPlace decides the event: without a placement the level ends with
                    // ScreenEventFinishedFkrLevel, with one it ends with
                    // ScreenEventFinishedRcLevel carrying the place.
                    return new SpecificLevelInitData(car, playUIInit,
                        finish => {
                            _finished.complete(finish);
                            
                            var completedData = new LevelCompletedFkrData(
                                createCompletedData(finish.finished, finish.testModeRestart),
                                finish.coinMultiplier
                            );
                            levelEnded(finishedPlace.fold<ScreenEvent>(
                                () => new ScreenEventFinishedFkrLevel(completedData),
                                place => new ScreenEventFinishedRcLevel(new LevelCompletedRcData(completedData, place))));
                        },
                        Time.time);
                }

                /// <summary>
                /// Advanced mode clones the car and calls initAdvanced with no player HP and the
                /// shared play state, builds an AdvancedPlayUI.Init with the level achievements,
                /// and on finish reports backflips, frontflips and perfectRun together with the
                /// normal completed data.
                /// </summary>
                private SpecificLevelInitData advancedModeSpecificLevelInitData(AdvancedLevelInitParams advancedMode) {
                    var playUI = createPlayUI(advancedMode.playUI);

                    var car = advancedMode.carPrefab.prefab.clone();
                    car.initAdvanced(true, Option<WorldBinding.PlayerHp>.None, carInitData, _playState);

                    var playUIInit = initializeAdvancedPlayUI(playUI, car, advancedMode.achievements);

                    return new SpecificLevelInitData(car, playUIInit, finish => {
                        levelEnded(new ScreenEventFinishedAdvancedLevel(new LevelCompletedAdvancedData(
                            car.backflips.value,
                            car.frontflips.value,
                            car.perfectRun.value,
                            createCompletedData(finish.finished, finish.testModeRestart)
                        )));
                    }, Time.time);
                }

                private pUI createPlayUI<pUI>(pUI playUIPrefab) where pUI : PlayUI.PlayUI {
                    return playUIPrefab.clone(parent: backing.backing.playUIParent);
                }

                private AdvancedPlayUI.Init initializeAdvancedPlayUI(
                    AdvancedPlayUI binding,
                    AdvancedCar advCar,
                    WorldBinding.LevelAchievments achievements
                ) => new AdvancedPlayUI.Init(binding,
                    this, advCar, achievements, 
                    levelParams.worldParams.tricksGraphicStyleOpt,
                    _goEnabled, _tiltEnabled, _actionsEnabled
            );

                /// <summary>
                /// Picks the Init type by testing the binding against each concrete play UI class
                /// in a fixed order, with StandardPlayUI as the last match; a branch whose car
                /// components cannot be found logs through the helpers and falls through to the
                /// remaining checks, and an unmatched binding throws.
                /// </summary>
                private PlayUI.PlayUI.Init initializeNormalPlayUI(
                    PlayUI.PlayUI binding, StandardPlayUI.StandardPlayUIParameters stPlayUIParams, 
                    NormalLevelInitParams normalModeParams, Sprite goIcon, BaseCar car,
                    Option<GameCoinsModel> coinsModelOpt, 
                    Option<BuyCoinsDialog> createBuyCoinsDialogOpt, IRxVal<bool> showNoAdsButton,
                    com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream,
                    Option<ITLPIAB> iab, Future<FinishCommonData> finished,
                    LazyVal<DialogFactory> dialogFactory
                ) {
                    // Looks the component up on the car; a failure is logged and returned as None,
                    // so the caller's foreach body simply does not run.
                    Option<A> getComponentOpt<A>() where A : UnityEngine.Object {
                        var componentEither = car.getComponent<A>();
                        if (componentEither.isLeft) Log.d.error(componentEither.__unsafeGetLeft);
                        return componentEither.rightValue;
                    }

                    // Asks the tank module for the projectile binding, passing the player car's
                    // sprites when the car has player data.
                    Option<CarProjectileBinding> findProjectileBinding(TankPlayUIModule tankModule) {
                        var bindingEither = tankModule.findCarProjectileBinding(
                            car, car.maybePlayerCar.map(playerCar => playerCar.sprites)
                        );
                        if (bindingEither.isLeft) Log.d.error(bindingEither.__unsafeGetLeft);
                        return bindingEither.rightValue;
                    }

                    // Any standard UI gets the mode's go icon before its Init is created.
                    if (binding is StandardPlayUI v) v.goButtonImage.sprite = goIcon;

                    if (binding is RCPlayUI rcBinding2)
                        return new RCPlayUI.Init(rcBinding2, stPlayUIParams);
                    if (binding is JumpPlayUI jumpUi)
                        return new JumpPlayUI.Init(jumpUi, stPlayUIParams);
                    if (binding is AutomatronsPlayUI automatronsBinding) {
                        foreach (var transformStarter in getComponentOpt<TransformingModule>()) {
                            foreach (var binding2 in getComponentOpt<CarSeekingProjectileBinding>()) {
                                return new AutomatronsPlayUI.Init(automatronsBinding, transformStarter, binding2,
                                    stPlayUIParams,
                                    mainCamera, movementControlsEnableFn
                                );
                            }
                        }
                    }
                    if (binding is SeekingProjectilePlayUI seekingProjectileBinding) {
                        foreach (var seekStarter in getComponentOpt<SeekingProjectileModule>()) {
                            foreach (var binding2 in getComponentOpt<CarSeekingProjectileBinding>()) {
                                return new SeekingProjectilePlayUI.Init(
                                    seekingProjectileBinding,
                                    binding2,
                                    stPlayUIParams,
                                    mainCamera, RxVal.a(true), seekStarter.shootingDirection,
                                    seekStarter.colliderTargetArea, car, movementControlsEnableFn
                                );
                            }
                        }
                    }
                    // The inner switch on the same binding picks the most specific tank UI; the
                    // subclass cases come before the default.
                    if (binding is TankPlayUI tankPlayUi) {
                        foreach (var binding2 in findProjectileBinding(tankPlayUi.tankPlayUiModule)) {
                            switch (binding) {
                                case TankCannonTiltPlayUI tankCannonTiltPlayUI:
                                    return new TankCannonTiltPlayUI.Init(
                                        tankCannonTiltPlayUI, 
                                        stPlayUIParams,
                                        binding2, movementControlsEnableFn
                                    );
                                // Receives ammoCollected, so ammo reported through
                                // getCollectibleRx reaches this UI.
                                case TankPlayUIWithAmmo tankPlayUiWithAmmo:
                                    return new TankPlayUIWithAmmo.Init(
                                        tankPlayUiWithAmmo, 
                                        stPlayUIParams,
                                        ammoCollected,
                                        binding2
                                    , movementControlsEnableFn);
                                default:
                                    return new TankPlayUI.Init(
                                        tankPlayUi, 
                                        stPlayUIParams,
                                        binding2, movementControlsEnableFn
                                    );
                            }
                        }
                    }
                    if (binding is AutomatronTankPlayUI automatronTankPlayUi) {
                        foreach (var transformStarter in getComponentOpt<TransformingModule>()) {
                            foreach (var seekingBinding in getComponentOpt<CarSeekingProjectileBinding>()) {
                                foreach (var tankBinding in findProjectileBinding(automatronTankPlayUi.tankPlayUiModule)) {
                                    return new AutomatronTankPlayUI.Init(automatronTankPlayUi, transformStarter,
                                        seekingBinding,
                                        stPlayUIParams,
                                        tankBinding, mainCamera, movementControlsEnableFn
                                    );
                                }
                            }
                        }
                    }
                    if (binding is FirefighterPlayUI firefighterPlayUi)
                        return new FirefighterPlayUI.Init(firefighterPlayUi, stPlayUIParams);
                    if (binding is TrainsPlayUI trainsPlayUi)
                        return new TrainsPlayUI.Init(
                            trainsPlayUi, 
                            stPlayUIParams
                            );
                    // The car is cast to BaseCarWithWheels; a car of another type throws
                    // InvalidCastException here.
                    if (binding is SkateboardPlayUI skateboardPlayUi)
                        return new SkateboardPlayUI.Init(
                            skateboardPlayUi,  
                            stPlayUIParams, (BaseCarWithWheels) car, ammoCollected
                        );
                    // Needs a MinecraftLevel, a buy coins dialog and a coins model; the last two
                    // throw with a message when absent, while a wrong level type is logged and
                    // falls through to the standard check.
                    if (binding is MinecraftPlayUI minecraftPlayUi) {
                        if (level.reference is MinecraftLevel mcLevel) {
                            var buyCoinsDialog = createBuyCoinsDialogOpt.getOrThrow(
                                $"Current {nameof(GameFlavor)} doesn't support {nameof(BuyCoinsDialog)}. " +
                                $"{nameof(MinecraftPlayUI)} can't exist without it."
                            );

                            var coinsModel = coinsModelOpt.getOrThrow(
                                $"Current {nameof(GameFlavor)} " +
                                $"doesn't support {nameof(GameCoinsModel)}. " +
                                $"{nameof(MinecraftPlayUI)} can't exist without it."
                            );

                            // The Minecraft pause panel is cloned as a child of the play UI.
                            var mcMPPB = minecraftPlayUi.minecraftPausePanel.prefab.clone(parent: binding.transform);

                            return new MinecraftPlayUI.Init(
                                minecraftPlayUi, 
                                stPlayUIParams, 
                                mainCamera,
                                mcMPPB,
                                buyCoinsDialog, showNoAdsButton, iab, 
                                coinsModel, 
                                backing,
                                eventStream,
                                mcLevel, 
                                (Cars.MinecraftCar) car, 
                                normalModeParams, levelParams.levelLabel, 
                                levelParams.isFirstTimeExperience, 
                                finished,
                                dialogFactory
                            );
                        }

                        Log.d.error(
                            $"play UI is {nameof(MinecraftPlayUI)}, but level was not {nameof(MinecraftLevel)} {level.reference}!"
                        );
                    }
                    if (binding is StandardPlayUI standardPlayUi)
                        return new StandardPlayUI.Init(
                            standardPlayUi,
                            stPlayUIParams
                        );
                    throw new Exception($"Unhandled PlayUI initialization: {binding}");
                }

                /// <summary>
                /// Per physics step: turns UI input into a drive mode and tilt, steps the car,
                /// keeps the timer clocks, gates the engine audio, detects hard impacts for the
                /// shake, and adds up distance.
                /// </summary>
                private void onFixedUpdate() {
                    var playUICarInput = playUIInit.carInput;

                    // Disabled go means no drive at all; with go enabled, the test auto-drive
                    // overrides the player's drive mode.
                    var driveMode = _goEnabled.value.isEnabled()
                        ? autoMovementOn
                            ? BaseCar.DriveMode.AccelerateForward
                            : playUICarInput.driveMode
                        : BaseCar.DriveMode.Nothing;

                    // Tilt is clamped to [-1, 1], so 1.4 becomes 1; disabled tilt sends 0.
                    var tiltValue = _tiltEnabled.value.isEnabled()
                        ? Mathf.Clamp(playUICarInput.tilt, -1f, 1f)
                        : 0f;

                    car.updatePhysics(driveMode, tiltValue);

                    // Until an advanced car reports that it has started driving, the timer origin
                    // keeps moving with Time.time, so waiting at the start is not counted.
                    if (car is AdvancedCar advCar) {
                        if (advCar.startedDriving == false) {
                            startedDrivingTime = Time.time;
                        }
                    }

                    if (_playState.value == PlayState.PLAYING)
                        currentTime = Time.time;

                    // Engine audio plays only when the car has a drive mode for sounds and, for
                    // wheeled cars, its wheels are not locked; cars without wheels count as
                    // unlocked.
                    var enableSound = !(car.driveModeForSounds == BaseCar.DriveMode.Nothing) &&
                                      baseCarWithWheels.fold(true, c => !c.wheelPositionsLocked);

                    if (car.maybePlayerCar.valueOut(out var carConfig) &&
                        carConfig.maybeCarAudioPlayer.valueOut(out var audioPlayer)) {
                        audioPlayer.everyFrame(enableSound);
                    }


                    var velocity = car.body.velocity;
                    // A velocity change between steps larger than cameraShakeThreshold starts a
                    // 0.5 s shake and the shake sound, unless gotForce paused it; going from
                    // (12,0) to (0,0) is a change of 12, above the default threshold of 10.
                    if (pauseShake < 0 && (prevVelocity - velocity).magnitude >
                        backing.backing.cameraShakeThreshold) {
                        shakeSeconds = 0.5f;
                        worldLp.reference.carShakeSound.playIfSet();
                    }

                    pauseShake--;
                    prevVelocity = velocity;
                    // Adds the straight-line movement of the body since the previous step.
                    distance += (carLastPos - car.body.transform.position).magnitude;
                    carLastPos = car.body.transform.position;
                }

                /// <summary>
                /// Per frame: test shortcuts, level timer, camera target and smoothing, the
                /// sick-car state machine, then the death check.
                /// </summary>
                private void onUpdate() {
                    // During REVIVING unscaled delta is used, so camera smoothing and shake timers
                    // keep running while the revive time multiplier is active.
                    var dt = playState.value == PlayState.REVIVING
                        ? Time.unscaledDeltaTime
                        : Time.deltaTime;
                    
                    // With TestingShortcuts on, A toggles auto-drive, F finishes at once through
                    // finishAct, and G marks the car as lost so the death check fires on the next
                    // frame.
                    if (TestingShortcuts.enabled) {
                        if (Input.GetKeyDown(KeyCode.A)) autoMovementOn = !autoMovementOn;
                        if (Input.GetKeyDown(KeyCode.F)) {
                          var finCommon = new FinishCommonData(Option<float>.None, true, false);
                          finishAct(finCommon); return;
                        }
                        if (Input.GetKeyDown(KeyCode.G)) {
                          car.lost = true;
                          return;
                        }
                    }

                    var p = levelParams.worldParams;

                    #region Moving the camera

                    // Level time is currentTime minus the driving start, held at 0 before the car
                    // starts.
                    _levelPlayTime.value = Mathf.Max(currentTime - startedDrivingTime, 0);

                    var xyPos = car.body.transform.position;
                    // The z target moves with speed: initialCameraZoom minus cameraSpeedZoom times
                    // either x speed or full speed. An initial zoom of -10, factor 0.2 and speed
                    // 15 give -13.
                    var defaultCamZoom = p.initialCameraZoom -
                                         p.cameraSpeedZoom * (p.cameraSpeedZoomMode == WorldBinding.CameraSpeedZoomMode.OnlyX
                                             ? car.body.velocity.x
                                             : car.body.velocity.magnitude);

                    var camZoom = defaultCamZoom;
                    // A custom zoom, when set, replaces the speed-based value entirely.
                    foreach (var zoom in customCameraZoom) {
                        camZoom = zoom;
                    }

                    var pos = new Vector3(xyPos.x, xyPos.y, camZoom);

                    // A line that isn't allowed to go under.
                    if (pos.y < MIN_CAMERA_Y + level.reference.bottomLineY)
                        pos.y = MIN_CAMERA_Y + level.reference.bottomLineY;

                    // Offset the camera by additional position
                    pos += p.cameraOffset;

                    // Move the camera to specified constraints
                    foreach (var boundaries in level.reference.cameraTracker.value) {
                        // For each camera tracker area, x is shifted and the car's y is remapped
                        // from [yMin, yMax] into [yMin + yOffset, yMax - yOffset]; that y replaces
                        // the clamped and offset y computed above, while a NaN or infinite result
                        // keeps it.
                        pos.x += boundaries.xOffset;
                        var remappedY = MathUtils.remap(
                            xyPos.y,
                            boundaries.yMin,
                            boundaries.yMax,
                            boundaries.yMin + boundaries.yOffset,
                            boundaries.yMax - boundaries.yOffset
                        );
                        if (!float.IsNaN(remappedY) && !float.IsInfinity(remappedY)) {
                            pos.y = remappedY;
                        }
                    }

                    // Shake offsets are drawn from the unit sphere every frame and scaled, so z
                    // jitters too and the zoom shakes along with the position.
                    if (p.enableCameraShake) {
                        // Move the camera by the some shake magnitude
                        if (shakeSeconds > 0) {
                            shakeSeconds -= dt;
                            pos += UnityEngine.Random.onUnitSphere * backing.backing.cameraShakeMagnitude;
                        }

                        if (customShakeSeconds > 0) {
                            customShakeSeconds -= dt;
                            pos += UnityEngine.Random.onUnitSphere * customShakeMagnitude;
                        }
                    }

                    // In the editor, holding the right mouse button freezes the camera, and the
                    // distance label is refreshed every frame.
                    var move = moveCamera;
                    if (Application.isEditor) {
                        if (Input.GetMouseButton(1)) move = false;
                        backing.backing.distanceText.text = $"{distance:F} m";
                    }

                    // Position and zoom approach the target by a lerp factor of dt times speed; dt
                    // 0.02 and speed 5 close 10% of the gap each frame, and Mathf.Lerp clamps a
                    // factor above 1 so the camera snaps.
                    if (move) {
                        var moveChangeSpeed = p.cameraMoveChangeSpeed;
                        foreach (var customMoveChangeSpeed in customCameraMoveSpeed)
                            moveChangeSpeed = customMoveChangeSpeed;

                        var zoomChangeSpeed = p.cameraZoomChangeSpeed;
                        foreach (var cameraZoomSpeed in customCameraZoomSpeed) zoomChangeSpeed = cameraZoomSpeed;

                        // Move the camera
                        currentCameraPos = new Vector3(
                            Mathf.Lerp(currentCameraPos.x, pos.x, dt * moveChangeSpeed),
                            Mathf.Lerp(currentCameraPos.y, pos.y, dt * moveChangeSpeed),
                            Mathf.Lerp(currentCameraPos.z, pos.z, dt * zoomChangeSpeed)
                        );

                        // The custom offset is smoothed separately and added after the lerp, so it
                        // is not slowed by the follow speed.
                        currentCameraOffset = Vector3.SmoothDamp(currentCameraOffset, customCameraOffset.offset,
                            ref cameraOffsetVelocity, customCameraOffset.duration);
                        var cameraPosWithOffset = currentCameraPos + currentCameraOffset;

                        // With an active chase, the controller moves from the camera's current
                        // position toward its own target and also receives the normal target.
                        var newPos =
                            chaseController.state == CameraChaseController.ChaseState.None
                                ? cameraPosWithOffset
                                : chaseController.getCameraPos(
                                    mainCamera.transform.position,
                                    cameraPosWithOffset,
                                    dt
                                );
                        mainCamera.transform.position = newPos;
                    }

                    #endregion

                    // The sick-car state machine runs only in normal mode when sick car audio is
                    // configured; its state lives in the field passed by ref.
                    foreach (var normalParams in levelParams.specificParams.leftValue) {
                        foreach (var audioData in normalParams.maybeSickCarAudioData) {
                            SickCarStateMachine.run(ref sickCarStateMachine, car, audioData);
                        }
                    }

                    // did the car die?
                    if (_playState.value == PlayState.PLAYING) {
                        // The death line sits DEATH_Y below the bottom line, which block levels
                        // move from block to block; only PLAYING is checked, so death cannot
                        // trigger again while reviving.
                        var deathLine = DEATH_Y + level.reference.bottomLineY;
                        var carBelowDeathLine = xyPos.y < deathLine;
                        if (carBelowDeathLine || car.lost) {
                            if (Log.d.isDebug()) Log.d.debug(
                                $"Player died, {nameof(carBelowDeathLine)}={carBelowDeathLine}, " +
                                $"car position = {xyPos.y}, {nameof(deathLine)} = {deathLine} " +
                                $"car lost = {car.lost}",
                                gameObject
                            );

                            onDeath();
                        }
                    }
                }

                /// <summary>
                /// Enters REVIVING, clears camera overrides and turns the play UI canvas and camera
                /// following back on, then offers a revive only when a popup exists, the car allows
                /// it, a revive point is found and showPopup returns a future; otherwise the run
                /// ends through noRevive.
                /// </summary>
                private void onDeath() {
                    _playState.value = PlayState.REVIVING;

                    customCameraMoveSpeed = customCameraZoom = customCameraZoomSpeed = Option<float>.None;

                    playUiEnabled = true;
                    moveCamera    = true;

                    var revivePopup =
                        backing.revivePopupOpt.filter(car.canRevive);
                    // The revive point is the closest segment end to the car, taken from the
                    // previous segment when the level sets reviveInPreviousSegment.
                    var revivePointOpt =
                        revivePointsManagerOpt.map(a =>
                            a.getClosestSegmentEnd(car.body.position,
                                level.reference.reviveInPreviousSegment));

                    var maybeShow = revivePopup.zip(revivePointOpt).flatMap(tpl => {
                        var (popup, revivePoint) = tpl;
                        return popup.showPopup().map(future => F.t(future, revivePoint));
                    });

                    maybeShow.voidFold(
                        noRevive, 
                        tpl => {
                            // While the popup is open the car is hidden, the camera chases the
                            // revive point at initial zoom and the time multiplier is active; the
                            // answer either revives at that point or ends the run, and the
                            // multiplier is switched off in both cases.
                            var (revivedFuture, revivalPosition) = tpl;
                            
                            car.body.gameObject.SetActive(false);
                            setChase((Vector3) revivalPosition, REVIVE_CAMERA_TWEEN_DURATION, levelParams.worldParams.initialCameraZoom);
                            stopTimeRevive.active = true;
                            revivedFuture.onComplete(revived => {
                                if (revived) continueGame(revivalPosition);
                                else noRevive();
                                stopTimeRevive.active = false;
                            });
                        }
                    );
                }

                /// <summary>
                /// Ends a lost run only from PLAYING or REVIVING, so repeated calls do nothing; it
                /// moves to LOST and calls finishAct with finished set to false.
                /// </summary>
                private void noRevive() {
                    if (_playState.value != PlayState.PLAYING && _playState.value != PlayState.REVIVING) return;
                    _playState.value = PlayState.LOST;
                    finishAct(new FinishCommonData(Option<float>.None, false, false));
                }

                /// <summary>
                /// Stops any camera rotation tween and restores camera scale and rotation before
                /// the base leave logic runs.
                /// </summary>
                public override void onLeave() {
                    foreach (var anim in currentRotationAnim) anim.Kill();

                    Level.CameraScaleMode.resetValues(mainCamera, _cameraBackgroundScale);
                    mainCamera.transform.localRotation = Quaternion.identity;

                    base.onLeave();
                }

                /// <summary>
                /// Acts only in REVIVING. Resets the chase to a 0.2 s blend toward the revive
                /// point, places the car upright there, resets its state, re-enables it and all
                /// controls, unlocks wheels, and notifies every IOnCarRevive in the car hierarchy,
                /// inactive ones included.
                /// </summary>
                private void continueGame(Vector3 pos) {
                    if (_playState.value != PlayState.REVIVING) return;

                    _playState.value = PlayState.PLAYING;

                    // center the camera on the car with a smooth startup effect
                    chaseController.resetChase(0.2f, pos.withZ(levelParams.worldParams.initialCameraZoom));

                    // bring car on the player revive position and unlocks the control
                    car.body.transform.rotation = Quaternion.identity;
                    car.body.transform.position = pos;
                    car.resetState();

                    car.body.gameObject.SetActive(true);
                    setControlsActive(true, true, true);
                    
                    if (car is BaseCarWithWheels crg) crg.lockWheelPositions(false);
                    
                    // A pooled list avoids a new allocation per revive and is released once the
                    // callbacks have run.
                    var cachedList = Smooth.Pools.ListPool<IOnCarRevive>.Instance.Borrow();
                    car.gameObject.GetComponentsInChildren(true, cachedList);
                    foreach (var c in cachedList) c.onRevive();
                    Smooth.Pools.ListPool<IOnCarRevive>.Instance.Release(cachedList);
                }

                /// <summary>
                /// Only the first call while PLAYING counts. It freezes the UI timer, plays the
                /// finish sound in all scenes when the level asks for it, and takes a coin
                /// multiplier from a CargoDeliveryChecker that has lost its cargo, otherwise None;
                /// finishAct follows after finishDelaySeconds on the backing component.
                /// </summary>
                private void finish() {
                    if (_playState.value != PlayState.PLAYING) return;
                    _playState.value = PlayState.FINISHED;

                    if (level.reference.playLevelFinishSound) {
                        worldLp.reference.finishSound.playIfSet(SoundInfo.PlayIn.allScenes);
                    }

                    // Freeze the timer
                    playUIInit.completedLevel(levelPlayTime.value);

                    // Check cargo truck
                    var coinMultiplier =
                        car.GetComponent<CargoDeliveryChecker>().opt()
                            .filter(c => !c.hasCargo)
                            .map(c => c.coinMultiplierOnFailure);

                    #pragma warning disable 4014
                    ASync.WithDelay(finishDelaySeconds,
                        () => finishAct(new FinishCommonData(coinMultiplier, true, false)), backing.backing);
                    #pragma warning restore 4014
                }

                /// <summary>
                /// Sets WON, pushes the event, clears the placement and distance, and turns the
                /// play UI canvas back on.
                /// </summary>
                private void levelEnded([NotNull] ScreenEvent screenEvent) {
                    _playState.value = PlayState.WON;
                    levelParams.eventStream.push(screenEvent);
                    finishedPlace = F.none<FinishData>();
                    playUiEnabled = true;
                    distance = 0;
                }
                
                /// <summary>
                /// Mode-specific end action from the setup; finish, noRevive, the F shortcut and
                /// the console command all call it.
                /// </summary>
                private readonly Act<FinishCommonData> finishAct;

                /// <summary>
                /// Average FPS is frames since construction over real seconds, so 1800 frames in 60
                /// s gives 30. The player advantage is capped at the level's playerAdvantageCap and
                /// the cap is written back into levelParams. Coins count toward the reward only in
                /// CollectedForLevelReward mode. The state is Quit when not finished, FinishedLost
                /// when a placement exists that is not a winner, and FinishedWon otherwise.
                /// </summary>
                public LevelCompletedCommonData createCompletedCommonData(
                    bool levelFinished, bool testModeRestart
                ) {
                    var totalPlayTime = Time.realtimeSinceStartup - realStartTime;
                    var totalFramesPassed = Time.frameCount - startFrame;
                    var framesPerSecond = totalFramesPassed / totalPlayTime;

                    var playerAdvantage = levelParams.playerAdvantage;
                    var maxValue = level.reference.playerAdvantageCap;
                    // You cannot exceed a certain amount of advantage you can have.
                    if (playerAdvantage.value.value > maxValue) {
                        playerAdvantage.value = new LevelDifficulty.PlayerAdvantage(maxValue);
                    }

                    var difficulty = new LevelDifficulty(maxValue, playerAdvantage);

                    return new LevelCompletedCommonData(
                        _levelPlayTime.value,
                        framesPerSecond, distance, car.maxSpeed, testModeRestart,
                        difficulty,
                        new CoinsReward(level.reference.coinsRewardOptions,
                            backing.currencyModuleOpt.flatMap(a =>
                                (a.levelCoinsData.coinsCollectOptions == CoinsCollectOptions.CollectedForLevelReward)
                                    .opt(coinsCollected.value))),
                        levelFinished
                            ? finishedPlace.flatMap(a => (!a.isWinner).opt(LevelCompleteState.FinishedLost))
                                .getOrElse(LevelCompleteState.FinishedWon)
                            : LevelCompleteState.Quit
                    );
                }

                /// <summary>
                /// Adds the achievement star count and the first-time flag to the common data.
                /// </summary>
                public LevelCompletedNormalData createCompletedData(
                    bool finished, bool testModeRestart
                ) => new LevelCompletedNormalData(
                    createCompletedCommonData(finished, testModeRestart), _achievementStars.value,
                    levelParams.isFirstTimeExperience);

                /// <summary>
                /// Sound lookup order: a SoundOnCarCollision on the hit rigidbody, then a sprite
                /// from the hit collider, then one from the rigidbody, looked up in
                /// collisionSounds. Impact speed is divided by 1 plus bounciness; below 2 nothing
                /// plays, below 8 the volume is speed over 8, otherwise 1. Speed 6 on bounciness
                /// 0.5 gives 4 and volume 0.5.
                /// </summary>
                private void carCollision(Collision2D col) {
                    SoundInfo sndInfo = null;
                    if (col.rigidbody && col.rigidbody.gameObject) {
                        var component = col.rigidbody.gameObject.GetComponent<SoundOnCarCollision>();
                        if (component) sndInfo = component.sound;
                    }

                    if (sndInfo == null) {
                        Sprite sprite = null;
                        if (col.collider && col.collider.gameObject) {
                            sprite = getSpriteForSound(col.collider.gameObject).getOrNull();
                        }

                        if (!sprite) {
                            if (col.rigidbody && col.rigidbody.gameObject) {
                                sprite = getSpriteForSound(col.rigidbody.gameObject).getOrNull();
                            }
                        }

                        if (!sprite) return;
                        var sprId = sprite.GetInstanceID();
                        collisionSounds.TryGetValue(sprId, out sndInfo);
                    }

                    if (sndInfo != null) {
                        var velocity = col.relativeVelocity.magnitude;
                        var bounciness = col.collider.sharedMaterial ? col.collider.sharedMaterial.bounciness : 0;
                        velocity /= 1 + bounciness;
                        if (velocity < 2) return;
                        sndInfo.play(velocity < 8 ? velocity / 8 : 1);
                    }
                }

                /// <summary>
                /// Tries the object's SpriteRenderer, then a SpriteSoundReference, then a
                /// SpriteRendererSoundReference among its children, and returns None when none of
                /// them has a sprite.
                /// </summary>
                private static Option<Sprite> getSpriteForSound(GameObject go) {
                    var sr = go.GetComponent<SpriteRenderer>();
                    if (sr && sr.sprite) {
                        return sr.sprite.some();
                    }

                    var srb = go.GetComponent<SpriteSoundReference>();
                    if (srb && srb.sprite) {
                        return srb.sprite.some();
                    }

                    var srrb = go.GetComponentInChildren<SpriteRendererSoundReference>();
                    if (srrb && srrb.spriteRenderer && srrb.spriteRenderer.sprite) {
                        return srrb.spriteRenderer.sprite.some();
                    }

                    return Option<Sprite>.None;
                }

                /// <summary>
                /// Installed as SoundEffectPlayer.volumeFromPosition for this level; when the world
                /// does not use distance, every effect plays at full volume.
                /// </summary>
                private float soundEffectVolume(Vector3 position) => worldLp.reference.useSoundEffectPlayerDistance
                    ? ContinuousSoundInfo.calculateVolume(
                        position, worldLp.reference.soundDistanceCurve, worldLp.reference.soundMaxDistance
                    ) : 1f;

                /// <summary>
                /// Back goes to the revive popup first and reaches the play UI only when the popup
                /// does not handle it; with no popup the play UI always gets it.
                /// </summary>
                public override bool handleBack() => 
                    backing.revivePopupOpt.fold(false, popup => popup.handleBack())
                    || playUIInit.handleBack();

                public IRxVal<float> levelPlayTime => _levelPlayTime;
                private readonly IRxRef<float> _levelPlayTime = RxRef.a(0f);

                public void setChase(
                    Either<Transform, Vector3> target, float duration, float zoom
                ) => chaseController.chase(target, duration, zoom);

                /// <summary>
                /// The reset starts from wherever the camera is right now.
                /// </summary>
                public void resetChase(float duration) =>
                    chaseController.resetChase(duration, mainCamera.transform.position);

                /// <summary>
                /// Kills any running rotation tween before starting a new local rotation, so only
                /// one tween drives the camera at a time; onLeave kills it too.
                /// </summary>
                public void setRotationOffset(
                    Vector3 rotation, float duration, DG.Tweening.Ease easeType = DG.Tweening.Ease.InOutSine
                ) {
                    foreach (var anim in currentRotationAnim) anim.Kill();
                    currentRotationAnim =
                        mainCamera.transform.DOLocalRotate(rotation, duration, RotateMode.Fast).SetEase(easeType)
                            .some();
                }

                private Option<DG.Tweening.Tweener> currentRotationAnim = Option<DG.Tweening.Tweener>.None;

                /// <summary>
                /// Each registration is tracked, so the Finish command is removed with the screen.
                /// </summary>
                private void onDConsoleShow(DConsole dc) {
                    var reg = dc.registrarFor("PlayScreen");
                    tracker.track(reg.register("Finish",
                        () => finishAct(new FinishCommonData(Option<float>.None, true, false))));
                }

                [NotNull] private readonly Option<BaseCarWithWheels> baseCarWithWheels;
                private SickCarStateMachine sickCarStateMachine;

                /// <summary>
                /// Reactive counters reached through getCollectibleRx; coinsCollected also grows
                /// from pickups in the car trigger handler and feeds the counter view and the level
                /// reward.
                /// </summary>
                private readonly IRxRef<uint> healthCollected = RxRef.a(0u);
                private readonly IRxRef<uint> ammoCollected = RxRef.a(0u);
                private readonly IRxRef<uint> coinsCollected = RxRef.a(0u);

                /// <summary>
                /// Any value outside the three members throws ArgumentOutOfRangeException.
                /// </summary>
                public IRxRef<uint> getCollectibleRx(Collectible collectible) {
                    switch (collectible) {
                        case Collectible.HEALTH:
                            return healthCollected;
                        case Collectible.AMMO:
                            return ammoCollected;
                        case Collectible.COINS:
                            return coinsCollected;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(collectible), collectible, null);
                    }
                }

                [NotNull] private readonly Option<CarPathProgressManager> revivePointsManagerOpt;

                [NotNull] private readonly Option<GameObjectPool<CoinCollectedAnimation>> coinCollectedAnimationPoolOpt;

                /// <summary>
                /// Does nothing without a pool. Each call borrows an animation, plays it at the
                /// spawn point, returns it to the pool when the tween ends, and stops the tween if
                /// the screen is disposed first.
                /// </summary>
                public void tryShowCoinCollectedAnimation(uint valueToAdd, Vector3 spawnIn) {
                    foreach (var coinCollectedAnimationPool in coinCollectedAnimationPoolOpt) {
                        var animation = coinCollectedAnimationPool.borrow();

                        var tweenManager = animation.showAnimation(spawnIn, valueToAdd, 1).build().managed();
                        
                        tracker.track(new Subscription(() => tweenManager.stop()));

                        tweenManager.onEnd.subscribe(tracker, _ => coinCollectedAnimationPool.release(animation));

                        tweenManager.play();
                    }
                }

                /// <summary>
                /// Shows or hides the play UI by switching the canvas camera.
                /// </summary>
                public bool playUiEnabled {
                    get { return canvasCamera.enabled; }
                    set { canvasCamera.enabled = value; }
                }

                /// <summary>
                /// Converts each flag to Enabled or Disabled and writes all three shared button
                /// states.
                /// </summary>
                public void setControlsActive(bool go, bool tilt, bool actions) {
                    setControlsState(go ? PlayUI.PlayUI.ButtonState.Enabled : PlayUI.PlayUI.ButtonState.Disabled, 
                        tilt ? PlayUI.PlayUI.ButtonState.Enabled : PlayUI.PlayUI.ButtonState.Disabled, 
                        actions ? PlayUI.PlayUI.ButtonState.Enabled : PlayUI.PlayUI.ButtonState.Disabled
                    ); 
                }

                private void setControlsState(PlayUI.PlayUI.ButtonState go, PlayUI.PlayUI.ButtonState tilt, PlayUI.PlayUI.ButtonState actions) {
                    #pragma warning disable 4014
                    _goEnabled.value = go;
                    _tiltEnabled.value = tilt;
                    _actionsEnabled.value = actions;
                    #pragma warning restore 4014
                }

                /// <summary>
                /// Pauses impact-triggered camera shake for the next six physics steps, as traced
                /// at pauseShake.
                /// </summary>
                public void gotForce() => pauseShake = 5;
            }
        }

        /// <summary>
        /// States of a level run, moved through by LevelInit as described at _playState.
        /// </summary>
        public enum PlayState : byte { PLAYING, FINISHED, LOST, WON, REVIVING }

        #region Instance

        // This can be null, when play screen is disposed.
        private static IRxRef<Option<Init.LevelInit>> _instance { get; } = RxRef.a(Option<Init.LevelInit>.None);
        /// <summary>
        /// instance reads the current value; subscribers to rxInstance see each level appear and
        /// disappear.
        /// </summary>
        public static IRxVal<Option<Init.LevelInit>> rxInstance => _instance;
        public static Option<Init.LevelInit> instance => rxInstance.value;
        
        /// <summary>
        /// Follows rxInstance, so it is None whenever no level is active.
        /// </summary>
        public static IRxVal<Option<BaseCar>> rxCarInstance { get; } = rxInstance.map(psOpt => psOpt.map(ps => ps.car));
        public static Option<BaseCar> carInstance => rxCarInstance.value;

        /// <summary>
        /// Pending one-shot callbacks that the next LevelInit constructor invokes and then clears.
        /// </summary>
        private static event Act<Init.LevelInit> _onPlayScreenInitialized;

        /// <summary>
        /// Calls a <see cref="callback"/> when play screen is initialized.
        /// If it is already initialized - calls it immediately.
        /// </summary>
        public static void onPlayScreenInitialized(Act<Init.LevelInit> callback) {
            // With a level already active, the callback runs at once and is not queued.
            foreach (var ps in instance) {
                callback(ps);
                return;
            }

            _onPlayScreenInitialized += callback;
        }

        #endregion

        // ReSharper disable once InconsistentNaming
        private event Action onFixedUpdate;
        /// <summary>
        /// Unity entry points forward into the events a LevelInit registers; with nothing
        /// subscribed they do nothing.
        /// </summary>
        public void FixedUpdate() { onFixedUpdate?.Invoke(); }

        // ReSharper disable once InconsistentNaming
        private event Action onUpdate;
        public void Update() { onUpdate?.Invoke(); }

        [SerializeField] private Audio coinAudio;
        [SerializeField, NotNull] private Text distanceText;
        [SerializeField, NotNull] private Transform playUIParent;
        [SerializeField, NotNull] private Transform reviveParent;

        /// <summary>
        /// cameraShakeMagnitude scales the automatic shake offset; cameraShakeThreshold is the
        /// velocity change per physics step that starts it.
        /// </summary>
        [SerializeField] private float cameraShakeMagnitude = 0.2f;
        [SerializeField] private float cameraShakeThreshold = 10f;
    }
}
