/*
 * The jigsaw module's tests. The nested Screen builds a PuzzleSolveBinding on plain
 * RectTransforms, setting serialized fields by name, and puzzleBox supplies a 300 x 150 texture
 * with seed 7. Each solve test makes a Screen, then a PuzzleSolveBinding.Init with the box and
 * optional part states; Init fills the parts box and the slots. Parts are then dragged with the
 * mouse, and the tests read the counting events, the parts' parents and positions, and Init's
 * reactive states. The last theory checks PuzzlePartsGenerator alone: triangle winding, covered
 * area, straight borders and matching neighbour edges.
 */
using System.Linq;
using Assets.modules.code_events.Events;
using Assets.modules.puzzle;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using PartState = Assets.modules.puzzle.PuzzleSolveBinding.PartState;

namespace Game.Tests.MiniGames {
  /// <summary>Job 24, jigsaw puzzle: parts are dragged from the parts box onto their slots on the picture.</summary>
  public class PuzzleTests : EngineTest {
    /// <summary>The puzzle screen on a screen-space canvas: a 300 x 150 puzzle zone at (640, 400) cut into 2 x 1
    /// parts of 150; collected parts wait in a box at (200, 150).</summary>
    sealed class Screen {
      /// <summary>
      /// zone is the puzzle zone's centre and box the parts box's point, both in screen pixels.
      /// </summary>
      public static readonly Vector2 zone = new Vector2(640, 400), box = new Vector2(200, 150);
      public readonly PuzzleSolveBinding binding;
      public readonly CountingEvent pickedUp, matched, released, completed;
      /// <summary>
      /// parts holds collected parts, slotted the matched ones, slots the slot outlines; hand is
      /// the tutorial's hand.
      /// </summary>
      public readonly RectTransform parts, slotted, slots, hand;
      public readonly RawImage image;

      /// <summary>
      /// The position is set after parenting, so `at` is the world position even under a moved
      /// parent.
      /// </summary>
      static RectTransform rect(string name, Vector2 at, Transform parent = null) {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.position = at;
        return (RectTransform) go.transform;
      }

      public Screen() {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var go = inactive("puzzle");
        var polylines = add<PuzzlePolylinesBinding>(go);
        // A single edge shape: flat, with a bump 0.2 high between 0.35 and 0.65 of its length.
        var knob = new PuzzlePolylinesBinding.Polyline();
        set(knob, "_points", new[] {
          new Vector2(0, 0), new Vector2(.35f, 0), new Vector2(.35f, .2f), new Vector2(.65f, .2f), new Vector2(.65f, 0), new Vector2(1, 0)
        });
        set(polylines, "_polylines", new[] { knob });

        var prefab = inactive("part");
        add<RectTransform>(prefab);
        ((RectTransform) prefab.transform).pivot = Vector2.zero;
        var glow = new GameObject("glow");
        glow.transform.SetParent(prefab.transform, false);
        var part = add<DraggablePuzzlePart>(prefab, ("_renderer", add<MeshRenderer>(prefab)), ("_meshFilter", add<MeshFilter>(prefab)),
          ("_glowCanvas", glow.AddComponent<Canvas>()), ("_clickReceiver", add<InvisibleUIClickEventsReceiver>(prefab)));

        var zoneRect = rect("zone", zone);
        zoneRect.sizeDelta = new Vector2(300, 150);
        parts = rect("parts", box);
        slotted = rect("slotted", zone);
        slots = rect("slots", zone);
        var retry = rect("retry", new Vector2(1200, 680));
        retry.gameObject.AddComponent<Image>();
        var imageGo = inactive("image");
        // The image is no raycast target, so it does not catch presses aimed at parts.
        image = add<RawImage>(imageGo, ("m_RaycastTarget", false));
        imageGo.SetActive(true);

        var tutorial = inactive("tutorial");
        // The hand starts hidden; the tests expect the tutorial to show it after a frame and hide
        // it once a part is picked up.
        hand = rect("hand", new Vector2(900, 100), tutorial.transform);
        hand.gameObject.SetActive(false);
        var tutorialBacking = add<PuzzleSolveScreenTutorial>(tutorial, ("handTransform", hand),
          ("animationStartPoint", rect("start", new Vector2(900, 100))), ("animationEndPoint", rect("end", zone)),
          ("handImage", hand.gameObject.AddComponent<Image>()));
        tutorial.SetActive(true);

        // PartSlots and its option wrapper are plain serialized classes filled by name; _isSome
        // makes the slots present.
        var partSlots = new PuzzleSolveBinding.PartSlots();
        set(partSlots, "_slotsContainer", slots);
        set(partSlots, "_slotMaterial", new Material((Shader) null));
        set(partSlots, "_contourSize", 0.05f);
        var slotsOpt = new PuzzleSolveBinding.UnityOptionPartSlots();
        set(slotsOpt, "_isSome", true);
        set(slotsOpt, "_value", partSlots);

        pickedUp = add<CountingEvent>(go);
        matched = add<CountingEvent>(go);
        released = add<CountingEvent>(go);
        completed = add<CountingEvent>(go);
        binding = add<PuzzleSolveBinding>(go, ("polylines", polylines), ("puzzlePartPrefab", part), ("puzzleZone", zoneRect),
          ("partsContainer", parts), ("slottedPartsContainer", slotted), ("retry", retry.gameObject.AddComponent<UIClickForwarder>()),
          ("puzzleImage", image), ("puzzleImageCanvas", imageGo.AddComponent<Canvas>()), ("tutorialBacking", tutorialBacking),
          ("partSlotsOpt", slotsOpt), ("onAnyPiecePickedUp", new CodeEvent[] { pickedUp }), ("onAnyPieceMatched", new CodeEvent[] { matched }),
          ("onAnyPieceReleasedWithoutAMatch", new CodeEvent[] { released }), ("onPuzzleCompleted", new CodeEvent[] { completed }));
        // The puzzle is activated last, once every field is in place.
        go.SetActive(true);
      }

      public static PuzzleBox puzzleBox(int columns, int rows) {
        // The fixed seed 7 keeps the parts' order in the box the same on every run.
        var box = ScriptableObject.CreateInstance<PuzzleBox>();
        set(box, "_texture", new Texture2D(300, 150));
        set(box, "_puzzleColumnCount", columns);
        set(box, "_puzzleRowCount", rows);
        set(box, "_seed", new UnityOptionUInt(F.some(7u)));
        return box;
      }

      /// <summary>The part on top of the box, and where its slot is on the screen.</summary>
      public (Transform part, Vector2 slot) topPart() {
        // The top part is the last child. For "part 1, 0", Split gives "1,", which is trimmed to x
        // = 1, and the slot is (640 - 150 + 150, 400 - 75) = (640, 325).
        var part = parts.GetChild(parts.childCount - 1);
        var x = int.Parse(part.name.Split(' ')[1].TrimEnd(','));
        return (part, zone + new Vector2(-150 + x * 150, -75));
      }

      /// <summary>Takes the top part (collected parts lie turned and at half size: their middle is 53 px above the
      /// box) and lets it go with its corner at the given screen point.</summary>
      public void drag(Vector2 to) {
        // The press 53 px above the box centre lands on the top part; moving by the same offset
        // puts its corner at `to`, and 1.1 s lets the part settle after release.
        Mouse.press(box + new Vector2(0, 53));
        frames(1);
        Mouse.moveTo(to + new Vector2(0, 53));
        frames(1);
        Mouse.release();
        seconds(1.1f);
      }
    }

    [Fact]
    public void partsDroppedOnTheirSlotsStayThereAndTheLastOneCompletesThePicture() {
      var screen = new Screen();
      // With no states given, every part starts collected in the box.
      var init = new PuzzleSolveBinding.Init(screen.binding, Screen.puzzleBox(2, 1), F.none_);
      Assert.Equal(2, screen.parts.childCount);
      Assert.Equal(2, screen.slots.childCount);
      frames(1);
      Assert.True(screen.hand.gameObject.activeSelf);

      var (first, firstSlot) = screen.topPart();
      // 80 px off, the part is released without a match and goes back to the box at half size.
      screen.drag(firstSlot + new Vector2(80, 0));
      Assert.Equal((1, 1, 0), (screen.pickedUp.calls, screen.released.calls, screen.matched.calls));
      Assert.False(screen.hand.gameObject.activeSelf);
      near(Screen.box, first.position);
      near(new Vector3(0.5f, 0.5f, 1), first.localScale);

      // Off by (30, -20), it still matches and is snapped exactly onto its slot under slotted.
      screen.drag(firstSlot + new Vector2(30, -20));
      Assert.Equal((1, 0), (screen.matched.calls, screen.completed.calls));
      Assert.Same(screen.slotted, first.parent);
      near(firstSlot, first.position);

      var (second, secondSlot) = screen.topPart();
      Assert.NotSame(first, second);
      screen.drag(secondSlot);
      Assert.Equal((2, 1), (screen.matched.calls, screen.completed.calls));
      // The second match completes the puzzle: the completion flag is set, the picture becomes
      // fully opaque and every part is Slotted.
      Assert.True(init.puzzleCompletionRx.value);
      Assert.Equal(1f, screen.image.color.a);
      Assert.All(init.partStates.Values, s => Assert.Equal(PartState.Slotted, s.value));
    }

    [Fact]
    public void aSlottedPartCannotBeTakenAgainUntilRetryPutsEveryPartBackInTheBox() {
      var screen = new Screen();
      var init = new PuzzleSolveBinding.Init(screen.binding, Screen.puzzleBox(2, 1), F.none_);
      var (first, slot) = screen.topPart();
      screen.drag(slot);
      Assert.Equal(1, init.partStates.Values.Count(s => s.value == PartState.Slotted));

      // Pressing inside the slotted part picks nothing up; the count stays 1.
      Mouse.press(slot + new Vector2(75, 20));
      Mouse.release();
      frames(1);
      Assert.Equal(1, screen.pickedUp.calls);

      // (1200, 680) is the retry button's point.
      Mouse.press(new Vector2(1200, 680));
      Mouse.release();
      frames(1);
      Assert.All(init.partStates.Values, s => Assert.Equal(PartState.Collected, s.value));
      Assert.False(init.puzzleCompletionRx.value);
      Assert.Same(screen.parts, first.parent);
      Assert.Equal(2, screen.parts.childCount);

      var (again, againSlot) = screen.topPart();
      screen.drag(againSlot);
      Assert.Equal(2, screen.matched.calls);
    }

    [Fact]
    public void partsNotYetCollectedAreHiddenAndKeepThePictureUnfinished() {
      var screen = new Screen();
      // Part (0, 0) is not collected yet and (1, 0) is; the casts give the dictionary its
      // interface value type.
      var states = F.dict(
        F.t(new Point2D(0, 0), (com.beltelor.TLPLib.Reactive.IRxRef<PartState>) com.beltelor.TLPLib.Reactive.RxRef.a(PartState.NotCollected)),
        F.t(new Point2D(1, 0), (com.beltelor.TLPLib.Reactive.IRxRef<PartState>) com.beltelor.TLPLib.Reactive.RxRef.a(PartState.Collected))
      );
      var init = new PuzzleSolveBinding.Init(screen.binding, Screen.puzzleBox(2, 1), F.some(states));
      // Both parts are created, but a part not collected is inactive.
      var shown = Enumerable.Range(0, screen.parts.childCount).Select(i => screen.parts.GetChild(i))
        .Where(t => t.gameObject.activeSelf).ToArray();
      Assert.Equal("part 1, 0", Assert.Single(shown).name);

      var (part, slot) = screen.topPart();
      Assert.Same(shown[0], part);
      screen.drag(slot);
      Assert.Equal((1, 0), (screen.matched.calls, screen.completed.calls));
      // Slotting the only collected part does not complete the puzzle, since (0, 0) is not
      // slotted.
      Assert.False(init.puzzleCompletionRx.value);
    }

    /// <summary>The cut: what sticks out of one part is cut out of its neighbour, the picture's border is straight
    /// and each part's triangles cover exactly its outline.</summary>
    [Theory, InlineData(1u), InlineData(2u), InlineData(3u)]
    public void neighbouringPartsFitAndTheirMeshesCoverTheirShapes(uint seed) {
      var go = inactive("polylines");
      var polylines = add<PuzzlePolylinesBinding>(go);
      var knob = new PuzzlePolylinesBinding.Polyline();
      set(knob, "_points", new[] { Vector2.zero, new Vector2(.3f, 0), new Vector2(.4f, .25f), new Vector2(.6f, .25f), new Vector2(.7f, 0), Vector2.right });
      var flat = new PuzzlePolylinesBinding.Polyline();
      set(flat, "_points", new[] { Vector2.zero, Vector2.right });
      set(polylines, "_polylines", new[] { knob, flat });
      var generator = new PuzzlePartsGenerator(new Rng(new Rng.Seed(seed)), 3, 2, 200, polylines);
      // Column 3 is past the three columns 0 to 2, so no part is given.
      Assert.True(generator.getPartInset(3, 0).isNone);

      // Signed area of a triangle: positive when counterclockwise, negative when clockwise.
      static float area(Vector3 a, Vector3 b, Vector3 c) => ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2;
      var outlines = new Vector3[3, 2][];
      for (var x = 0; x < 3; x++)
        for (var y = 0; y < 2; y++) {
          var mesh = generator.getPartInset(x, y).__unsafeGetValue;
          var v = outlines[x, y] = mesh.vertices;
          var t = mesh.triangles;
          // Summing triangles from the origin over the outline's edges gives the outline's signed
          // area.
          var shoelace = Enumerable.Range(0, v.Length).Sum(i => area(Vector3.zero, v[i], v[(i + 1) % v.Length]));
          var triangles = Enumerable.Range(0, t.Length / 3).Select(i => area(v[t[i * 3]], v[t[i * 3 + 1]], v[t[i * 3 + 2]])).ToArray();
          Assert.All(triangles, a => Assert.True(a < 0, $"part {x}, {y}: a triangle is not clockwise"));
          // The triangles are clockwise, so their negated sum must equal the outline's area within
          // 0.5: no gaps and no overlaps.
          near(shoelace, -triangles.Sum(), 0.5f);
          // A straight left or bottom border leaves exactly two outline vertices on that line, its
          // corners.
          if (x == 0) Assert.Equal(2, v.Count(p => p.x == 0));
          if (y == 0) Assert.Equal(2, v.Count(p => p.y == 0));
        }
      var edge = 100f;
      // Returns the vertices after `from` and before `to`; when `to` comes earlier in the array,
      // it takes everything after `from` to the array's end.
      Vector2[] between(Vector3[] outline, Vector2 from, Vector2 to) {
        var start = System.Array.FindIndex(outline, p => (Vector2) p == from);
        var end = System.Array.FindIndex(outline, p => (Vector2) p == to);
        return outline.Skip(start + 1).Take((end < start ? outline.Length : end) - start - 1).Select(p => (Vector2) p).ToArray();
      }
      for (var y = 0; y < 2; y++) {
        // The first part's right edge runs up from (100, 0) to (100, 100). Shifted left by 100
        // into its neighbour's frame, it must equal the second part's left edge, which its outline
        // walks downward, hence Reverse.
        var rightOfFirst = between(outlines[0, y], new Vector2(edge, 0), new Vector2(edge, edge)).Select(p => p - new Vector2(edge, 0));
        var leftOfSecond = between(outlines[1, y], new Vector2(0, edge), new Vector2(0, 0)).Reverse();
        Assert.Equal(rightOfFirst, leftOfSecond);
      }
    }
  }
}
