/*
 * Runs a balloon-popping mini-game: balloons appear along a spawn line, and popping one drops a
 * car at the balloon's position. That car drives off once it lands and is destroyed when it
 * touches designated colliders. The MonoBehaviour holds the scene-configured settings and derives
 * the spawn line from its own transform, while the nested Init screen does the work. Its
 * constructor wires the back and restart buttons, picks a random balloon count, assigns each
 * balloon a random car with synchronously loaded assets, and starts a coroutine that spawns one
 * balloon per interval. disable stops that coroutine so no balloons appear after the screen is
 * left.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Customizable;
using Assets.Code.MiniGames;
using Assets.Code.Utils;
using Assets.modules.code_events.Events;
using Assets.modules.screen_controller;
using DG.Tweening;
using JetBrains.Annotations;
using System;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.validations;
using Assets.Code.Screens.enums;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using unity_setting_handles;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.ResourceReference;
using Assets.Code.Screens.Events;
using com.beltelor.TLPLib.Components.dispose;
using Object = UnityEngine.Object;

namespace Assets.Code.Screens
{
  [Serializable]    
  public class BalloonPopingGameSceneRef : RuntimeSceneRefWithComponent<BalloonPoppingScreenBinding>
  {
  }

  public class BalloonPoppingScreenBinding : ScreenBehaviour, IMB_OnDrawGizmosSelected
  {
    [SerializeField] private URange amountOfBalloons;
    [SerializeField, NotNull, NonEmpty] private Balloon[] _balloonPrefabs;
    [SerializeField, NotNull] private Transform balloonParent;
    [SerializeField, NotNull, Help(HelpType.Info, message: "If a car touches any of these colliders, it gets destroyed.")] private Collider2D[] carDestructionColliders;
    [SerializeField, Help(HelpType.Info, message: "Y at which balloons get spawned (transform.position.y + this)")] private float spawnHeight;
    [SerializeField, Help(HelpType.Info, message: "Width of zone from point (X=transform.position.x, Y=spawn height) in which balloons are randomly spawned")] private float spawnWidth;
    [SerializeField] private float spawnBalloonEverySeconds;
    [SerializeField, NotNull] private UIClickForwarder backButton;
    [SerializeField, NotNull] private UIClickForwarder restartButton;
    [SerializeField, NotNull] private BaseCarWithWheels carPrefab;

    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] onBalloonSpawned = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] onBalloonPopped = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] onLastBalloonLaunched = CodeEvent.empty;

    /// <summary>
    /// Converts the serialized array into a non-empty immutable list on every read; this relies on
    /// the array holding at least one prefab, as the NonEmpty attribute asks.
    /// </summary>
    private NonEmpty<ImmutableList<Balloon>> balloonPrefabs => _balloonPrefabs.ToImmutableList().toNonEmpty().get; 
    /// <summary>
    /// The spawn zone is centered on the transform's x: with x = 2 and spawnWidth = 4, balloons
    /// spawn between x = 0 and x = 4.
    /// </summary>
    private float spawnXStart => transform.position.x - spawnWidth / 2;
    private float spawnXEnd => transform.position.x + spawnWidth / 2;
    private float spawnY => transform.position.y + spawnHeight;

    /// <summary>
    /// Draws the spawn line in red in the editor while the object is selected, from spawnXStart to
    /// spawnXEnd at spawnY.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
      Gizmos.color = Color.red;
      Gizmos.DrawLine(new Vector3(spawnXStart, spawnY), new Vector3(spawnXEnd, spawnY));
    }

    public class Init : DefaultScreen, GameUsableScreen
    {
      private readonly BalloonPoppingScreenBinding backing;
      readonly DisposableTracker dt = new DisposableTracker();
      public void Dispose() { }

      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
      public override Option<IScreenAssociatedScene> associatedScene { get; }
      public override bool useBackground => false;
      private readonly CarMaterialFactory carMaterialFactory;
      private readonly UnityCoroutine spawningCoroutine;
      
      /// <summary>
      /// Pairs a car binding with its already loaded assets, so each balloon's car is chosen and
      /// loaded up front; equality and hashing use both fields, with a null field hashing as 0.
      /// </summary>
      public struct BalloonCar : IEquatable<BalloonCar>
      {
        public readonly CarBinding binding;
        public readonly CarAssetsSO assets;

        public BalloonCar(CarBinding binding, CarAssetsSO assets)
        {
          this.binding = binding;
          this.assets = assets;
        }

        public bool Equals(BalloonCar other)
        {
          return binding.Equals(other.binding) && assets.Equals(other.assets);
        }

        public override bool Equals(object obj)
        {
          if (ReferenceEquals(null, obj)) return false;
          return obj is BalloonCar && Equals((BalloonCar) obj);
        }

        public override int GetHashCode()
        {
          unchecked
          {
            var hashCode = 0;
            hashCode = (hashCode * 397) ^ (binding == null ? 0 : binding.GetHashCode());
            hashCode = (hashCode * 397) ^ (assets == null ? 0 : assets.GetHashCode());
            return hashCode;
          }
        }

        public override string ToString()
        {
          return $"BalloonCar(binding: {binding}, assets: {assets})";
        }

        public static bool operator ==(BalloonCar left, BalloonCar right) => left.Equals(right);
        public static bool operator !=(BalloonCar left, BalloonCar right) => !left.Equals(right);
      }

      public Init(
        BalloonPoppingScreenBinding backing, com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream,
        NonEmpty<ImmutableList<CarBinding>> possibleCars,
        RuntimeSceneRefWithComponent<BalloonPoppingScreenBinding> sceneRef,
        LoadingCoverBinding.Init loading,
        CarMaterialFactory carMaterialFactory,
        CarAudioDataSO defaultCarAudioData
      ) : base(ScreensEnum.MiniGameBalloonPopping)
      {
        this.backing = backing;
        this.carMaterialFactory = carMaterialFactory;
        associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));

        backing.backButton.onClick.subscribe(backing.gameObject, _ => eventStream.push(ScreenEventBackClicked.default_));
        // Restart shows the loading cover, leaves this screen and reloads the same scene. Only
        // once loading completes does it switch to a fresh Init built from the new binding with
        // the same dependencies, and then it hides the cover.
        backing.restartButton.onClick.subscribe(backing.gameObject, _ =>
        {
          loading.startedLoading(false);
          eventStream.push(ScreenEventBackClicked.default_);
          var future = sceneRef.load();
          future.onComplete(binding =>
          {
            eventStream.push(new ScreenEventChangeToScreen(new BalloonPoppingScreenBinding.Init(binding, eventStream, possibleCars, sceneRef, loading, carMaterialFactory, defaultCarAudioData)));
            loading.finishedLoading();
          });
        });

        // The same rng value is advanced by each car pick here and then handed to the coroutine,
        // so prefab and x choices continue from where the car picks stopped.
        var rng = Rng.now;
        var amountOfBalloons = backing.amountOfBalloons.random;
        for (var it = 0; it < amountOfBalloons; ++it)
        {
          var randomCar = possibleCars.random(ref rng);
          // Car assets are loaded synchronously in the constructor, so spawning later never waits
          // on loading.
          var balloonCar = new BalloonCar(randomCar, randomCar.assetLoader.strict.loadSync());
          balloonCars.Add(balloonCar);
        }
            
        spawningCoroutine = new UnityCoroutine(backing, balloonSpawning(rng, amountOfBalloons, backing.balloonPrefabs, defaultCarAudioData));
      }

      /// <summary>
      /// Filled in the constructor body; field initializers run before that body, so the list
      /// already exists there. It holds one car per balloon, in pick order.
      /// </summary>
      private readonly List<BalloonCar> balloonCars = new List<BalloonCar>();
      
      // This is easier in terms of rng
      private IEnumerator balloonSpawning(Rng rng, uint amountOfBalloons, NonEmpty<ImmutableList<Balloon>> balloonPrefabs, CarAudioDataSO defaultCarAudioData)
      {
        // Iterator methods cannot take ref parameters, so rng here is a local copy advanced inside
        // the coroutine. Cars are taken from the end of balloonCars: with 3 balloons the indices
        // are 2, 1, then 0. A wait follows every spawn, including the last, so
        // onLastBalloonLaunched fires one interval after the final balloon, or at once if the
        // count is 0.
        while (amountOfBalloons > 0)
        {
          var randomBalloonPrefab = balloonPrefabs.random(ref rng);
          spawnBalloon(ref rng, balloonCars[(amountOfBalloons - 1).toIntClamped()], randomBalloonPrefab, defaultCarAudioData);
          --amountOfBalloons;
          yield return new WaitForSeconds(backing.spawnBalloonEverySeconds);
        }
        CodeEventExts.invoke(backing.onLastBalloonLaunched);
      }
      
      private void spawnBalloon(ref Rng rng, BalloonCar car, Balloon prefab, CarAudioDataSO defaultCarAudioData)
      {
        var balloon = Object.Instantiate(prefab, backing.balloonParent);
        var balloonPosition = balloon.transform.position;
        // The instantiated prefab's z is kept; only x, random inside the spawn zone, and y are
        // overridden.
        balloonPosition.x = rng.nextFloatInRange(new FRange(backing.spawnXStart, backing.spawnXEnd), ref rng);
        balloonPosition.y = backing.spawnY;
        balloon.transform.position = balloonPosition;
        balloon.gameObject.SetActive(true);
        CodeEventExts.invoke(backing.onBalloonSpawned);
        // The car appears where the balloon is at the moment it pops, not where it spawned.
        balloon.popped.onComplete(_ =>
        {
          CodeEventExts.invoke(backing.onBalloonPopped);
          createCar(balloon.transform.position, car, defaultCarAudioData);
        });
      }

      private void createCar(Vector3 position, BalloonCar car, CarAudioDataSO defaultCarAudioData)
      {
        var created = Object.Instantiate(backing.carPrefab);
        // The car is initialized as a real player with no starting health override and the default
        // parts for the chosen car's sprites.
        created.init(
          realPlayer: true,
          startingHealth: F.none_,
          carInitData: new BaseCar.CarInitData(
            carSpritesPrefab: car.binding.sprites,
            carParts: car.binding.sprites.defaultCarParts(),
            carMaterialFactory: carMaterialFactory,
            specificInitData: F.none_
          ).some()
        );
        created.transform.position = position;

        var autoPlay = created.gameObject.AddComponent<CarAutoPlay>();
        autoPlay.car = created;
        // Auto-driving starts on the car's first contact with the Terrain layer, and later
        // contacts are ignored; both subscriptions are bound to the car's GameObject through its
        // tracker.
        created.collisionEnters
          .filter(collision2D => collision2D.gameObject.layer == (int) Layers.Terrain)
          .subscribeForOneEvent(created.gameObject.asDisposableTracker(), _ => autoPlay.go = true);
        created.collisionEnters
          .filter(collision2D =>
          {
            // Compares the hit collider by reference against every configured destruction
            // collider.
            return backing.carDestructionColliders.anyGCFree(coll => collision2D.collider == coll);
          })
          .subscribeForOneEvent(created.gameObject.asDisposableTracker(), _ =>
          {
            Object.Destroy(created.gameObject);
          });
      }

      public override void disable()
      {
        // Stopping the coroutine keeps balloons from spawning after the screen is left.
        spawningCoroutine.stop();
        dt.Dispose();
        base.disable();
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
