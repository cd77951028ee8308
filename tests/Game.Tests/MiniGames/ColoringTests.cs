/*
 * Builds a colouring screen by hand in BalloonTests' 2D scene: two palette buttons, a
 * picked-colour image, a wheel whose one sprite part has a collider, and a ColoringScreenBinding
 * wired to these with two counting events. It then drives ColoringScreenBinding.Init through
 * onEnter and disable. Mouse taps pick colours and paint, and the counts and colours show what
 * reached the binding.
 */
using Assets.Code.MiniGames;
using Assets.Code.Screens;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Renderers = Assets.Code.Screens.ColoringScreenBinding.UnityEitherRenderers;

namespace Game.Tests.MiniGames {
  /// <summary>Job 24, colouring: pick a colour from the palette, touch a part of the picture to paint it.</summary>
  public class ColoringTests : EngineTest {
    /// <summary>
    /// Screen pixels; the palette buttons are UI images, hit at these points without going through
    /// the 2D camera.
    /// </summary>
    static readonly Vector2 redButton = new Vector2(100, 100), blueButton = new Vector2(250, 100);

    /// <summary>
    /// The entry stays inactive so that the caller can activate it only after the binding is wired;
    /// the colour is set on ClickableColor's field by name.
    /// </summary>
    static ClickableColor paletteColor(Vector2 screen, Color color) {
      var go = inactive("color");
      go.transform.position = screen;
      add<Image>(go);
      return add<ClickableColor>(go, ("forwarder", add<UIClickForwarder>(go)), ("_color", color));
    }

    /// <summary>
    /// One full tap and a frame, so the event system has delivered it before the asserts.
    /// </summary>
    static void click(Vector2 screen) {
      Mouse.press(screen);
      Mouse.release();
      frames(1);
    }

    [Fact]
    public void paintsTouchedPartsWithThePickedColourUntilTheScreenIsLeft() {
      BalloonTests.scene2D();
      var camera = Object.FindObjectOfType<Camera>();
      var palette = new[] { paletteColor(redButton, Color.red), paletteColor(blueButton, Color.blue) };
      var pickedGo = inactive("picked", 5);
      pickedGo.transform.position = new Vector2(1000, 600);
      var picked = add<Image>(pickedGo);

      var wheel = inactive("wheel");
      wheel.transform.position = new Vector3(2, 1, 0);
      var part = new GameObject("wheel part");
      part.transform.SetParent(wheel.transform, false);
      // Added before the sprite, the collider keeps its default 1 x 1 size around the wheel at (2,
      // 1), so it covers x 1.5 to 2.5 and y 0.5 to 1.5.
      part.AddComponent<BoxCollider2D>();
      var sprite = part.AddComponent<SpriteRenderer>();
      add<Colorable>(wheel, ("renderers", new[] { new Renderers(new Either<Renderer, Graphic>(sprite)) }));

      var screen = inactive("coloring");
      var selected = add<CountingEvent>(screen);
      var painted = add<CountingEvent>(screen);
      var binding = add<ColoringScreenBinding>(screen, ("clickableColors", palette), ("pickedColor", new Renderers(new Either<Renderer, Graphic>(picked))),
        ("camera", camera), ("onColorSelected", new CodeEvent[] { selected }), ("onColorPainted", new CodeEvent[] { painted }));
      // Everything is activated after the binding's fields are set.
      foreach (var go in new[] { pickedGo, wheel, screen, palette[0].gameObject, palette[1].gameObject }) go.SetActive(true);

      var init = new ColoringScreenBinding.Init(binding, new ColoringScreenRef());
      // Entering picks the first palette colour: red, one selection.
      init.onEnter();
      Assert.Equal((1, Color.red), (selected.calls, picked.color));

      // screenOf gives (640 + 2.2 * 72, 360 + 0.7 * 72) = (798.4, 410.4), inside the part's
      // collider.
      click(BalloonTests.screenOf(new Vector2(2.2f, 0.7f)));
      Assert.Equal((1, Color.red), (painted.calls, sprite.material.color));

      click(blueButton);
      Assert.Equal((2, Color.blue), (selected.calls, picked.color));
      // (0, 0) maps to the screen centre (640, 360), off the wheel, so nothing is painted and the
      // part stays red.
      click(BalloonTests.screenOf(new Vector2(0, 0)));
      Assert.Equal((1, Color.red), (painted.calls, sprite.material.color));
      click(BalloonTests.screenOf(new Vector2(1.8f, 1.3f)));
      Assert.Equal((2, Color.blue), (painted.calls, sprite.material.color));

      // After disable, reactivating the screen does not bring the handlers back: the red pick and
      // the touch at the wheel's centre change no count, and the part stays blue.
      init.disable();
      screen.SetActive(true);
      click(redButton);
      click(BalloonTests.screenOf(new Vector2(2, 1)));
      Assert.Equal((2, 2, Color.blue), (selected.calls, painted.calls, sprite.material.color));
    }
  }
}
