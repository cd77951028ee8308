using System.Linq;
using Assets.Code;
using Assets.Code.MiniGames;
using Assets.Code.Screens;
using Assets.modules.puzzle;
using com.beltelor.TLPLib.Components;
using Game.Tests.MiniGames;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 24: the mini-games button on the start screen leads to the mini-games hub, whose buttons load each
  /// game's scene, where the game is played to its end; back returns to the hub.</summary>
  public class MiniGamesTests : MenuTest {
    /// <summary>From the start screen, the hub's button of the game (a field of the hub) opens its screen.</summary>
    void open(string field, string screen) {
      start();
      click("start/_miniGamesSmall/_buttonPrefabSmall(Clone)");
      Assert.Equal("MiniGames", game.screen);
      // field names the hub's part; 50 frames for the game's scene to load.
      click($"_screenPrefab(Clone)/{field}/_button", 50);
      Assert.Equal(screen, game.screen);
    }

    /// <summary>Clicks the game's button at the path in its scene (a picture, a puzzle).</summary>
    void pick(string path) {
      Assert.True(game.click(path), path);
      game.frames(50);
    }

    /// <summary>Back to the hub, through the game's screens left open.</summary>
    void back(int screens = 1) {
      // Each click leaves one screen. Colouring and puzzle open a choice screen first, so they go
      // back(2).
      for (var i = 0; i < screens; i++) click("Main/additionalButtonsPanel/backButton(Clone)", 50);
      Assert.Equal("MiniGames", game.screen);
    }

    /// <summary>A tap on the world point, through the scene's camera.</summary>
    void tap(Vector3 world) {
      // Press and release fall in separate frames, so the press is handled alone.
      Mouse.press(BalloonTests.screenOf(world));
      game.frames(1);
      Mouse.release();
      game.frames(1);
    }

    /// <summary>The pointer pressed at one screen point, moved to another and let go there.</summary>
    void drag(Vector2 from, Vector2 to) {
      // A frame between each step lets the drag begin, move and end; the last 60 let the shape
      // settle or return.
      Mouse.press(from);
      game.frames(1);
      Mouse.moveTo(to);
      game.frames(1);
      Mouse.release();
      game.frames(60);
    }

    [Fact]
    public void memoryCardsOfOneCarStayTurnedOverOthersTurnBack() {
      open("memory", "MiniGameMemory");
      // Each pair holds the two cards of one car.
      var pairs = get<MemoryCardPair[]>(Object.FindObjectOfType<MemoryScreenBinding>(), "_parts");
      var cards = pairs.SelectMany(p => new[] { p.firstPart, p.secondPart }).ToArray();
      void turn(params MemoryCard[] turned) {
        foreach (var card in turned) tap(card.transform.position);
        game.frames(60);
      }
      // Two cards of different pairs: both turn back, state A.
      turn(pairs[0].firstPart, pairs[1].firstPart);
      Assert.All(cards, c => Assert.Equal(TwoStateToggleable.State.A, c.toggleable.state));
      // A matched pair stays turned over (state B), and only those two do.
      turn(pairs[0].firstPart, pairs[0].secondPart);
      Assert.Equal(2, cards.Count(c => c.toggleable.state == TwoStateToggleable.State.B));
      // The second card of a pair is tapped first here, and the pair still matches.
      turn(pairs[1].secondPart, pairs[1].firstPart);
      Assert.All(cards, c => Assert.Equal(TwoStateToggleable.State.B, c.toggleable.state));
      back();
    }

    [Fact]
    public void aShapeDroppedOnAnotherHoleReturnsOneDroppedOnItsOwnSnapsIn() {
      open("matchShapes", "MiniGameMatchShapes");
      var pairs = get<HoleAndShape[]>(Object.FindObjectOfType<MatchShapesScreenBinding>(), "_pairs");
      Vector2 screen(Component c) => BalloonTests.screenOf(c.transform.position);
      var start = pairs[0].shape.transform.position;
      // Shape 0 is dropped on hole 1, which is not its own.
      drag(screen(pairs[0].shape), screen(pairs[1].hole));
      near(start, pairs[0].shape.transform.position);
      foreach (var pair in pairs) {
        // Dropped 30, -20 px off the hole's centre (under half a world unit at 72 px a unit), yet
        // it snaps into place.
        drag(screen(pair.shape), screen(pair.hole) + new Vector2(30, -20));
        near(pair.hole.transform.position, pair.shape.transform.position);
      }
      back();
    }

    [Fact]
    public void aTapOnABalloonPopsItAndACarDropsAMissPopsNothing() {
      open("balloonPopping", "MiniGameBalloonPopping");
      game.frames(60);
      var balloons = Object.FindObjectsOfType<Balloon>();
      Assert.Equal(3, balloons.Length);
      // World point (0, 3) is above the balloons: a miss pops nothing.
      tap(new Vector2(0, 3));
      Assert.DoesNotContain(balloons, b => b.popped.isCompleted);
      for (var popped = 1; popped <= 3; popped++) {
        // Pops the first balloon still whole, so the count rises by one each turn.
        tap(balloons.First(b => !b.popped.isCompleted).transform.position);
        Assert.Equal(popped, balloons.Count(b => b.popped.isCompleted));
      }
      // Each popped balloon drops a car: three.
      Assert.Equal(3, Object.FindObjectsOfType<Car>().Length);
      back();
    }

    [Fact]
    public void aTapOnAPartOfThePicturePaintsItTheChosenColour() {
      open("coloring", "MiniGameColoringBook");
      pick("MiniGame coloring/_button/_button");
      Assert.Equal("MiniGameColoring", game.screen);
      var screen = Object.FindObjectOfType<ColoringScreenBinding>();
      // The second palette colour, which the assertion below expects to be blue.
      game.click(get<UIClickForwarder>(get<ClickableColor[]>(screen, "clickableColors")[1], "forwarder").gameObject);
      var parts = Object.FindObjectsOfType<Colorable>();
      tap(parts[0].transform.position);
      // Only the tapped part takes the colour; the other stays white.
      Assert.Equal(new[] { Color.blue, Color.white }, parts.Select(p => p.GetComponent<SpriteRenderer>().material.color));
      back(2);
    }

    [Fact]
    public void aPuzzlePartDroppedInItsPlaceStaysOneDroppedElsewhereGoesBackAndAllPlacedFinish() {
      open("puzzle", "MiniGamePuzzle");
      pick("MiniGame puzzle/_button/_button");
      var solve = Object.FindObjectOfType<PuzzleSolveBinding>();
      var box = get<RectTransform>(solve, "partsContainer");
      var image = get<RawImage>(solve, "puzzleImage");
      // the part on top of the box, and where it goes: collected parts lie turned and at half size, their middle
      // 53 px above the box; a part's place is its corner's
      Transform top() => box.GetChild(box.childCount - 1);
      Vector2 slot(Transform part) =>
        get<RectTransform>(solve, "puzzleZone").position + new Vector3(-150 + 150 * (part.name[5] - '0'), -75);
      // The same 53 px offset at both ends, so the part moves by exactly at minus the box's
      // position.
      void drop(Vector2 at) => drag((Vector2) box.position + new Vector2(0, 53), at + new Vector2(0, 53));
      var first = top();
      // 80 px beside its place: the part goes back to the box.
      drop(slot(first) + new Vector2(80, 0));
      Assert.Same(box, first.parent);
      near(box.position, first.position);
      // The picture stays faded until every part is placed.
      Assert.NotEqual(1f, image.color.a);
      // A correctly dropped part leaves the box; a part that stays makes near fail before the loop
      // comes back to it.
      while (box.childCount > 0) {
        var part = top();
        drop(slot(part));
        near(slot(part), part.position);
      }
      Assert.Equal(1f, image.color.a);
      back(2); // the choice of puzzles first
    }
  }
}
