using Assets.Code.MiniGames;
using Assets.modules.code_events.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.MiniGames {
  /// <summary>Job 24, balloon popping: a balloon pops once when the pointer goes down on it.</summary>
  public class BalloonTests : EngineTest {
    /// <summary>A 2D scene as the game's mini-game scenes have it: an event system and an orthographic camera at
    /// z = -10 with a 2D raycaster, 10 world units high (72 pixels a unit, centre of the screen at the origin).</summary>
    internal static void scene2D() {
      new GameObject("EventSystem").AddComponent<EventSystem>();
      // Built inactive so the components get their fields before they wake; activated last.
      var camera = inactive("Main Camera");
      camera.transform.position = new Vector3(0, 0, -10);
      // Orthographic size 5 is half the height, so the view is 10 units high: 720 px / 10 = 72 px
      // a unit.
      add<Camera>(camera, ("m_Orthographic", true), ("m_OrthographicSize", 5f));
      add<Physics2DRaycaster>(camera);
      camera.SetActive(true);
    }

    /// <summary>
    /// Assumes the camera centred on the origin, as scene2D puts it: (2, 1) maps to (784, 432).
    /// </summary>
    internal static Vector2 screenOf(Vector2 world) => new Vector2(640 + world.x * 72, 360 + world.y * 72);

    [Fact]
    public void aBalloonPopsOnceWhenTouchedAndNotWhenTheTouchMisses() {
      scene2D();
      var go = inactive("balloon");
      go.transform.position = new Vector3(2, 1, 0);
      var collider = add<BoxCollider2D>(go);
      var onPop = add<CountingEvent>(go);
      var balloon = add<Balloon>(go, ("collider", collider), ("eventsWhenPopped", new CodeEvent[] { onPop }));
      go.SetActive(true);

      // A new BoxCollider2D is 1 × 1, so around (2, 1) it spans 1.5 to 2.5 by 0.5 to 1.5. The
      // point (3, 1) misses it; (2.3, 1.2) below hits it.
      Mouse.press(screenOf(new Vector2(3, 1)));
      Mouse.release();
      frames(2);
      Assert.False(balloon.popped.isCompleted);

      Mouse.press(screenOf(new Vector2(2.3f, 1.2f)));
      // The balloon pops on the press, before any release.
      frames(1);
      Assert.True(balloon.popped.isCompleted);
      Assert.Equal(1, onPop.calls);
      Assert.False(collider.enabled);

      // A second pointer-down on a popped balloon does not fire its events again.
      balloon.OnPointerDown(new PointerEventData());
      Assert.Equal(1, onPop.calls);
    }
  }
}
