/*
 * create checks the car list against the number of hole and shape pairs before it builds Init.
 * Init shuffles the cars, puts one on each shape and a silhouette copy in that pair's hole,
 * records the start positions, then polls the mouse every frame. dragUpdate picks up the nearest
 * unmatched shape and moves it with the pointer. release snaps the shape into its own hole or
 * sends it back, and allMatched fires once every pair is matched.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.modules.code_events.Events;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using DefaultScreen = Assets.Code.Screens.DefaultScreen;

namespace Assets.Code.MiniGames {
  /// <summary>
  /// Match the shapes: each shape carries a car and its hole shows that car's silhouette; the player drags each car
  /// onto its silhouette. Let go near its own hole, a shape snaps in; near another hole, or anywhere else, it goes back.
  /// </summary>
  public sealed class MatchShapesScreenBinding : ScreenBehaviour {
    /// <summary>
    /// Pair i takes shuffledCars[i], so there must be at least as many cars as pairs; create passes
    /// this count to the mini game validation.
    /// </summary>
    [SerializeField, NotNull, NonEmpty] HoleAndShape[] _pairs;
    [SerializeField, NotNull] Camera _camera;
    [SerializeField, NotNull] UIClickForwarder _replayButton, _quitButton;
    [SerializeField, NotNull, Help(HelpType.Info, "Moved up by the banner's height while a banner shows.")]
    RectTransform _buttonsPanel;
    /// <summary>
    /// The grab radius is a world-space distance from a shape's centre to the pointer; the snap
    /// tolerance goes to isNear on release; the banner height is in the panel's anchored units.
    /// </summary>
    [SerializeField] float _bannerHeight = 100, _grabRadius = 1, _snapTolerance = 0.7f;
    [SerializeField] Color _silhouetteColor = Color.black;

    [SerializeField, NotNull, CreateDerived,
     Help(HelpType.Info, "Emitted when every shape is in its hole.")]
    CodeEvent[] allMatched = CodeEvent.empty;

    public class Init : DefaultScreen, GameUsableScreen {
      readonly MatchShapesScreenBinding backing;
      readonly DisposableTracker tracker = new DisposableTracker();
      readonly Dictionary<Shape, Vector3> startPositions = new Dictionary<Shape, Vector3>();
      readonly HashSet<Shape> matched = new HashSet<Shape>();
      /// <summary>
      /// The shape being dragged and its offset from the pointer, so the shape does not jump to the
      /// cursor when it is picked up.
      /// </summary>
      Option<Tpl<HoleAndShape, Vector3>> dragged = Option<Tpl<HoleAndShape, Vector3>>.None;

      public override Option<IScreenAssociatedScene> associatedScene { get; }
      public override bool useBackground => false;
      public override GameObject gameObject => backing.gameObject;
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;

      Init(
        NonEmpty<ImmutableList<CarBinding>> cars, MatchShapesScreenBinding backing,
        IObserver<ScreenEvent> eventStream, RuntimeSceneRefWithComponent<MatchShapesScreenBinding> sceneRef,
        LoadingCoverBinding.Init loading, IRxVal<bool> bannerIsShowing, CarMaterialFactory carMaterialFactory
      ) : base(ScreensEnum.MiniGameMatchShapes) {
        this.backing = backing;
        associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));

        backing._quitButton.onClick.subscribe(tracker, _ => eventStream.push(ScreenEventBackClicked.default_));
        backing._replayButton.onClick.subscribe(tracker, _ => {
          loading.startedLoading();
          eventStream.push(ScreenEventBackClicked.default_);
          // Once the reloaded scene's binding arrives, a new Init is built and switched to. The
          // loading cover ends even when create returns an error and no screen is pushed.
          sceneRef.load(LoadSceneMode.Single).onComplete(binding => {
            foreach (var init in create(cars, binding, eventStream, sceneRef, loading, bannerIsShowing, carMaterialFactory).rightValue)
              eventStream.push(new ScreenEventChangeToScreen(init));
            loading.finishedLoading();
          });
        });

        // Captured once, so each banner toggle shifts the panel from its rest position instead of
        // adding up.
        var panelRest = backing._buttonsPanel.anchoredPosition;
        bannerIsShowing.subscribe(tracker, showing =>
          backing._buttonsPanel.anchoredPosition = panelRest + new Vector2(0, showing ? backing._bannerHeight : 0)
        );

        var rng = Rng.now;
        // Rng.now seeds from the clock, so the order differs between plays; each sort key draws
        // the next number from the same advancing generator.
        var shuffledCars = cars.a.OrderBySafe(_ => rng.nextInt(ref rng)).ToArray();
        for (var i = 0; i < backing._pairs.Length; i++) {
          var pair = backing._pairs[i];
          var car = shuffledCars[i].sprites;
          spawnCar(car, pair.shape.transform, carMaterialFactory, Option<Color>.None);
          // The hole gets the same car, with every sprite renderer, inactive ones included, tinted
          // the silhouette colour.
          spawnCar(car, pair.hole.transform, carMaterialFactory, F.some(backing._silhouetteColor));
          startPositions[pair.shape] = pair.shape.transform.position;
        }

        Observable.everyFrame.subscribe(tracker, _ => dragUpdate());
      }

      public static Either<ErrorMsg, Init> create(
        NonEmpty<ImmutableList<CarBinding>> cars, MatchShapesScreenBinding backing,
        IObserver<ScreenEvent> eventStream, RuntimeSceneRefWithComponent<MatchShapesScreenBinding> sceneRef,
        LoadingCoverBinding.Init loading, IRxVal<bool> bannerIsShowing, CarMaterialFactory carMaterialFactory
      ) => MiniGamesScreen
        .validate(MiniGamesScreen.MiniGameType.MatchShapes, cars, backing._pairs.Length)
        .toLeft(() => new Init(cars, backing, eventStream, sceneRef, loading, bannerIsShowing, carMaterialFactory));

      static void spawnCar(CarSprites prefab, Transform parent, CarMaterialFactory carMaterialFactory, Option<Color> tint) {
        var car = Object.Instantiate(prefab, parent, false);
        car.applyIconOffsetAndScale();
        car.spawnCarParts(new CarSprites.LoaderArgs(car.defaultCarParts(), F.none<UnityLayer>(), carMaterialFactory));
        foreach (var color in tint)
          foreach (var sprite in car.GetComponentsInChildren<SpriteRenderer>(true)) sprite.color = color;
      }

      /// <summary>
      /// ScreenToWorldPoint takes a distance from the camera, so z is turned into camera depth and
      /// then put back, which keeps the shape in its own plane.
      /// </summary>
      Vector3 pointerWorldPosition(float z) {
        var p = backing._camera.ScreenToWorldPoint(new Vector3(
          Input.mousePosition.x, Input.mousePosition.y, z - backing._camera.transform.position.z
        ));
        return new Vector3(p.x, p.y, z);
      }

      void dragUpdate() {
        // The per-frame subscription lasts until Dispose, so frames where the binding is destroyed
        // or hidden are ignored.
        if (!backing || !backing.gameObject.activeInHierarchy) return;
        if (dragged.isNone && Input.GetMouseButtonDown(0)) {
          // On a press, every unmatched shape within the grab radius is a candidate and the
          // closest one wins: with a radius of 1 and shapes 0.4 and 0.8 away, the first is
          // grabbed.
          var grabbed = backing._pairs
            .Where(pair => !matched.Contains(pair.shape))
            .Select(pair => F.t(pair, pointerWorldPosition(pair.shape.transform.position.z) - pair.shape.transform.position))
            .Where(t => t._2.magnitude < backing._grabRadius)
            .OrderBy(t => t._2.magnitude)
            .FirstOrDefault();
          if (grabbed != null) {
            // Stores the negated difference, the offset from pointer to shape, so later frames
            // place the shape at the pointer plus this offset.
            dragged = F.some(F.t(grabbed._1, -grabbed._2));
            grabbed._1.shape.onShapeDragStarted();
          }
        }
        foreach (var t in dragged) {
          var pair = t._1;
          var shape = pair.shape;
          shape.transform.position = pointerWorldPosition(shape.transform.position.z) + t._2;
          if (!Input.GetMouseButton(0)) {
            dragged = dragged.none;
            release(pair);
          }
        }
      }

      void release(HoleAndShape pair) {
        var shape = pair.shape;
        var position = shape.transform.position;
        // When isNear accepts the drop, the shape snaps exactly onto its hole and can never be
        // grabbed again.
        if (pair.isNear(position, backing._snapTolerance)) {
          shape.transform.position = pair.hole.transform.position;
          matched.Add(shape);
          shape.onShapeMatchedIntoSlot();
          pair.hole.onShapeMatchedIntoSlot();
          // matched is a set, and matched shapes cannot be grabbed again, so the count reaches the
          // pair count only once per Init.
          if (matched.Count == backing._pairs.Length) backing.allMatched.invoke();
          return;
        }
        // Any other pair that is near the drop point counts as a wrong hole; the first one in
        // array order gets the mismatch callback.
        var wrongHole = backing._pairs.Where(other => other != pair && other.isNear(position, backing._snapTolerance))
          .Select(other => other.hole).FirstOrDefault();
        if (wrongHole) {
          shape.onShapeMismatchedIntoSlot();
          wrongHole.onShapeMismatchedIntoSlot();
        }
        else shape.onShapeDragEndedNotOnASlot();
        // Every failed drop, on a wrong hole or on open space, returns the shape to its recorded
        // start.
        shape.transform.position = startPositions[shape];
        shape.onShapeReturnedToStartPosition();
      }

      public void Dispose() => tracker.Dispose();
    }
  }
}
