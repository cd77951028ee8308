/*
 * Tests the tween components that move a colour, light intensity or fog setting toward a target
 * over a given time and back. Each test starts a tween, waits a little past its duration, and
 * compares the value reached. Midway checks only need a value between the start and the end.
 */
using Assets.MiniScripts.Util;
using Assets.Textures.Props.Prehistoric.miniScripts;
using UnityEngine;
using Xunit;

namespace Game.Tests.LevelScripts {
  public class TweenTests : EngineTest {
    [Fact]
    public void colourTweenReachesItsColourAfterItsDurationAndBackOnReverse() {
      var go = inactive("sprite");
      var tween = add<TweenColor>(go, ("color", Color.red));
      var sprite = go.GetComponent<SpriteRenderer>();
      sprite.color = Color.white;
      go.SetActive(true);

      // White to red over 1 s: halfway green lies between 0.3 and 0.7, and by 1.1 s the colour is
      // red.
      tween.StartColorTween(1f);
      seconds(0.5f);
      Assert.InRange(sprite.color.g, 0.3f, 0.7f);
      seconds(0.6f);
      near(Color.red, sprite.color);

      // The reverse tween returns to the starting white.
      tween.StartReverseColorTween(1f);
      seconds(1.1f);
      near(Color.white, sprite.color);
    }

    [Fact]
    public void aReverseTweenStopsTheRunningOne() {
      var go = inactive("text");
      var tween = add<TweenTextUIColor>(go, ("color", Color.blue), ("duration", 0.5f));
      var text = go.GetComponent<UnityEngine.UI.Text>();
      go.SetActive(true);
      tween.StartColorTweenWithDuration();
      seconds(0.2f);
      // Starting the reverse at 0.2 s stops the forward tween, so after 0.5 s the text is back at
      // white, not blue.
      tween.StartReverseColorTween(0.2f);
      seconds(0.5f);
      near(Color.white, text.color);
    }

    [Fact]
    public void rendererTweenColoursEveryMaterial() {
      var go = inactive("terrain");
      var tween = add<TweenFerColor>(go, ("color", Color.green));
      var renderer = go.GetComponent<Renderer>();
      // Two separate materials, so the test can check that every material is coloured, not just
      // the first.
      renderer.materials = new[] { new Material(renderer.sharedMaterial), new Material(renderer.sharedMaterial) };
      go.SetActive(true);
      tween.StartColorTween(0.2f);
      seconds(0.3f);
      Assert.All(renderer.materials, m => near(Color.green, m.color));
    }

    [Fact]
    public void lightAndFogTweensReachTheirValuesAndReverse() {
      var go = inactive("light");
      var light = go.AddComponent<Light>();
      light.intensity = 2;
      add<TweenLightIntensity>(go, ("intensity", 0.5f));
      var fog = add<TweenFogDensity>(go, ("density", 0.2f));
      var lightTween = go.GetComponent<TweenLightIntensity>();
      // Fog density is global render state, so a known start is set for the reverse to return to.
      RenderSettings.fogDensity = 0.05f;
      go.SetActive(true);
      frames(1);

      lightTween.StartTween(0.5f);
      fog.StartTween(0.5f);
      seconds(0.6f);
      near(0.5f, light.intensity);
      near(0.2f, RenderSettings.fogDensity);

      lightTween.StartReverseTween(0.5f);
      fog.StartReverseTween(0.5f);
      seconds(0.6f);
      near(2f, light.intensity);
      near(0.05f, RenderSettings.fogDensity);
    }

    [Fact]
    public void fogEditorSetsColourOnTriggerAndTweensTheFogMode() {
      var go = inactive("fog");
      var edit = add<EditFogColor>(go,
        ("color", Color.magenta), ("fogMode", FogMode.Linear), ("startFog", 5f), ("endFog", 50f), ("fogDensity", 0.3f));
      go.SetActive(true);
      // The trigger sets the fog colour at once. FogModeTween then moves start, end and density
      // toward their targets, and SetGlobalFog sets the fog mode.
      go.SendMessage("OnTriggerEnter2D", collider("car"));
      near(Color.magenta, RenderSettings.fogColor);

      edit.FogModeTween(0.4f);
      seconds(0.5f);
      near(5f, RenderSettings.fogStartDistance);
      near(50f, RenderSettings.fogEndDistance);
      near(0.3f, RenderSettings.fogDensity);

      edit.SetGlobalFog();
      Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
    }
  }
}
