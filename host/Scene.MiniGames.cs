using System;
using System.Linq;
using Assets.Code;
using Assets.Code.GameType;
using Assets.Code.MiniGames;
using Assets.Code.Screens;
using Assets.Code.Screens.puzzle;
using Assets.modules.puzzle;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host {
  /// <summary>
  /// The mini-games: the hub's data and each game's scene, built when the game loads it. A scene's root holds the
  /// game's binding; a game played in the world sees it through the scene's camera, orthographic at z = -10 and 10
  /// units high (72 pixels a unit, the screen's middle on the origin).
  /// </summary>
  public static partial class Scene {
    static void miniGames(DataForGameTypeFKR data, Placeholders placeholders) {
      var miniGames = ScriptableObject.CreateInstance<MiniGamesData>();
      placeholders.fill(miniGames, null, depth);
      some(data, "_miniGamesData", miniGames);
      var hub = miniGames.screenPrefab;
      miniGame<MemoryScreenBinding>(hub, "memory", placeholders, memory);
      miniGame<MatchShapesScreenBinding>(hub, "matchShapes", placeholders, matchShapes);
      miniGame<BalloonPoppingScreenBinding>(hub, "balloonPopping", placeholders, balloons);
      miniGame<ColoringBookBinding>(hub, "coloring", placeholders, coloringBook);
      miniGame<PuzzleSelectionScreenBinding>(hub, "puzzle", placeholders, puzzle);
      miniGameScene<ColoringScreenBinding>(coloringPicture, placeholders, coloring);
    }

    const string coloringPicture = "MiniGame coloring picture";

    /// <summary>The scene the hub's button of that field (an object named so) loads: "MiniGame &lt;field&gt;".</summary>
    static void miniGame<T>(MiniGamesScreen hub, string field, Placeholders placeholders, Action<T, Placeholders> build)
      where T : Component {
      var scene = "MiniGame " + field;
      var game = get<object>(hub, field);
      get<MiniGameSelectButton>(game, "_button").name = field;
      set(get<RuntimeSceneRef>(game, "_sceneRef"), "_scenePath", scene);
      miniGameScene(scene, placeholders, build);
    }

    /// <summary>The scene's root with the game's binding, its references blank placeholders, then what build adds.</summary>
    static void miniGameScene<T>(string scene, Placeholders placeholders, Action<T, Placeholders> build) where T : Component =>
      SceneContents.put(scene, () => {
        var root = new GameObject(scene);
        root.SetActive(false);
        var game = root.AddComponent<T>();
        placeholders.fill(game, root.transform, depth);
        build(game, placeholders);
        root.SetActive(true);
      });

    static Camera camera() {
      var go = new GameObject("Main Camera");
      go.transform.position = new Vector3(0, 0, -10);
      var camera = go.AddComponent<Camera>();
      camera.orthographic = true;
      return camera;
    }

    /// <summary>Two pairs of cards in a row, each a box the camera's physics raycaster hits, turned over about its
    /// upright axis in half a second (and back).</summary>
    static void memory(MemoryScreenBinding game, Placeholders placeholders) {
      camera().gameObject.AddComponent<PhysicsRaycaster>();
      var cards = Enumerable.Range(0, 4).Select(i => card(game.transform, i)).ToArray();
      set(game, "_parts", new[] { new MemoryCardPair(cards[0], cards[1]), new MemoryCardPair(cards[2], cards[3]) });
    }

    static MemoryCard card(Transform parent, int i) {
      var go = Placeholders.child("card " + (i + 1), parent);
      go.transform.position = new Vector3(-4.5f + 3 * i, 0);
      go.AddComponent<BoxCollider>().size = new Vector3(2, 3, 0.1f);
      DOTweenAnimation turn(Vector3 to) {
        var t = go.AddComponent<DOTweenAnimation>();
        (t.animationType, t.endValueV3, t.duration, t.autoPlay, t.autoKill) =
          (DOTweenAnimation.AnimationType.LocalRotate, to, 0.5f, false, false);
        return t;
      }
      var toggleable = go.AddComponent<TwoStateToggleable>();
      set(toggleable, "_transitionForward", turn(new Vector3(0, 180, 0)));
      set(toggleable, "_transitionBackwards", turn(Vector3.zero));
      var card = go.AddComponent<MemoryCard>();
      set(card, "_toggleable", toggleable);
      set(card, "_spawnCarInto", Placeholders.child("car", go.transform).transform);
      return card;
    }

    /// <summary>Two shapes below, their holes above, crossed; the game turns the pointer into world points through the
    /// scene's camera.</summary>
    static void matchShapes(MatchShapesScreenBinding game, Placeholders placeholders) {
      set(game, "_camera", camera());
      set(game, "_pairs", new[] { -3f, 3f }.Select(x => {
        var shape = Placeholders.child("shape", game.transform);
        shape.transform.position = new Vector3(x, -2.5f);
        var hole = Placeholders.child("hole", game.transform);
        hole.transform.position = new Vector3(-x, 2.5f);
        return new HoleAndShape(shape.AddComponent<Shape>(), hole.AddComponent<Hole>());
      }).ToArray());
    }

    /// <summary>Three balloons, one every half second, along the screen's middle (10 units wide); a balloon is a
    /// circle the camera's 2D raycaster hits; a wheeled car drops from a popped one. What the scene spawns from waits
    /// under its inactive "prefabs".</summary>
    static void balloons(BalloonPoppingScreenBinding game, Placeholders placeholders) {
      camera().gameObject.AddComponent<Physics2DRaycaster>();
      set(game, "amountOfBalloons", new URange(3, 3));
      set(game, "spawnWidth", 10f);
      set(game, "spawnBalloonEverySeconds", 0.5f);
      var prefabs = Placeholders.child("prefabs", game.transform);
      prefabs.SetActive(false);
      var balloon = Placeholders.child("balloon", prefabs.transform).AddComponent<Balloon>();
      set(balloon, "collider", balloon.gameObject.AddComponent<CircleCollider2D>());
      set(game, "_balloonPrefabs", new[] { balloon });
      set(game, "carPrefab", carPrefab(typeof(Car), prefabs.transform));
    }

    /// <summary>One picture to colour, free.</summary>
    static void coloringBook(ColoringBookBinding game, Placeholders placeholders) {
      var picture = (ColoringBookBinding.MiniGameButtonWithColoringScreenRef)
        placeholders.blank(null, typeof(ColoringBookBinding.MiniGameButtonWithColoringScreenRef), game.transform, depth);
      set(picture.sceneRef, "_scenePath", coloringPicture);
      set(game, "_colorableImages", new[] { picture });
    }

    /// <summary>The picture: two parts side by side, each a sprite over a 2D box the game finds under the pointer
    /// through the scene's camera; a palette of red and blue, and a swatch of the colour chosen.</summary>
    static void coloring(ColoringScreenBinding game, Placeholders placeholders) {
      set(game, "camera", camera());
      set(game, "clickableColors", new[] { Color.red, Color.blue }.Select(c => {
        var color = prefab(typeof(ClickableColor), "clickableColors", game.transform);
        set(color, "_color", c);
        return color;
      }).Cast<ClickableColor>().ToArray());
      var swatch = Placeholders.child("pickedColor", game.transform).AddComponent<Image>();
      swatch.raycastTarget = false;
      set(game, "pickedColor", new ColoringScreenBinding.UnityEitherRenderers(new Either<Renderer, Graphic>(swatch)));
      foreach (var x in new[] { -2f, 2f }) {
        var part = Placeholders.child("part", game.transform);
        part.transform.position = new Vector3(x, 0);
        part.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
        set(part.AddComponent<Colorable>(), "renderers", new[] {
          new ColoringScreenBinding.UnityEitherRenderers(new Either<Renderer, Graphic>(part.AddComponent<SpriteRenderer>()))
        });
      }
    }

    /// <summary>One puzzle, free: a picture of 300 x 150 pixels on the screen's middle, cut into two parts side by
    /// side, their edge a knob; the parts wait in the box at the bottom left.</summary>
    static void puzzle(PuzzleSelectionScreenBinding game, Placeholders placeholders) {
      var box = ScriptableObject.CreateInstance<PuzzleBox>();
      set(box, "_texture", new Texture2D(300, 150));
      set(box, "_puzzleColumnCount", 2);
      set(box, "_puzzleRowCount", 1);
      var button = (PuzzleSelectionScreenBinding.PuzzleButton)
        placeholders.blank(null, typeof(PuzzleSelectionScreenBinding.PuzzleButton), game.transform, depth);
      set(button, "_puzzle", box);
      set(game, "_puzzles", new[] { button });

      var solve = get<PuzzleSolveBinding>(game, "_solve");
      var knob = new PuzzlePolylinesBinding.Polyline();
      set(knob, "_points", new[] {
        Vector2.zero, new Vector2(.35f, 0), new Vector2(.35f, .2f), new Vector2(.65f, .2f), new Vector2(.65f, 0), Vector2.right
      });
      set(get<PuzzlePolylinesBinding>(solve, "polylines"), "_polylines", new[] { knob });
      var slots = (PuzzleSolveBinding.PartSlots) placeholders.blank(null, typeof(PuzzleSolveBinding.PartSlots), solve.transform, depth);
      set(slots, "_contourSize", 0.05f);
      some(solve, "partSlotsOpt", slots);
      var zone = get<RectTransform>(solve, "puzzleZone");
      zone.sizeDelta = new Vector2(300, 150);
      foreach (var place in new[] { zone, get<RectTransform>(solve, "slottedPartsContainer"), slots.slotsContainer })
        place.position = new Vector2(640, 400);
      get<RectTransform>(solve, "partsContainer").position = new Vector2(200, 150);

      var part = get<DraggablePuzzlePart>(solve, "puzzlePartPrefab"); // a part takes touches on its cell, from its corner
      set(part, "_clickReceiver", part.gameObject.AddComponent<InvisibleUIClickEventsReceiver>());
      ((RectTransform) part.transform).pivot = Vector2.zero;
    }
  }
}
