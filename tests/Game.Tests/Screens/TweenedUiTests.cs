/*
 * Tests two tweened UI pieces by letting engine time pass with frames and seconds and then
 * sampling colours, scales and positions. backflip() builds the effect binding over a red, partly
 * transparent Text and an icon with a scale DOTweenAnimation, and returns all three for the tests
 * to sample. floating() puts a bubble in a panel that gets its size only after the bubble has
 * started. The test then tracks the bubble's anchored position frame by frame.
 */
using System.Collections.Generic;
using Assets.Code.Screens.Bindings;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Screens {
  public class TweenedUiTests : EngineTest {
    (BackflipEffectBinding, Text, GameObject) backflip() {
      var root = inactive("backflip");
      var text = new GameObject("text");
      text.transform.SetParent(root.transform);
      var graphic = text.AddComponent<Text>();
      // The red channel is later checked to stay at 1 while alpha changes, so the effect fades
      // only alpha.
      graphic.color = new Color(1, 0, 0, 0.3f);
      var icon = new GameObject("icon");
      icon.transform.SetParent(root.transform);
      var iconAnim = add<DOTweenAnimation>(icon, ("animationType", DOTweenAnimation.AnimationType.Scale),
        ("endValueV3", Vector3.one * 2), ("duration", 0.5f), ("autoPlay", false), ("autoKill", false));
      var binding = add<BackflipEffectBinding>(root, ("iconAnim", iconAnim), ("textGraphic", graphic));
      root.SetActive(true);
      frames(1);
      return (binding, graphic, icon);
    }

    [Fact]
    public void aTrickShowsItsTextZoomingInThenItsIconThenHidesBoth() {
      var (binding, text, icon) = backflip();
      Assert.False(text.gameObject.activeSelf);
      Assert.False(icon.activeSelf);

      // Two runs, each resetting the icon's scale, show that a second run replays the whole
      // sequence from the same starting look.
      for (var run = 0; run < 2; run++) {
        icon.transform.localScale = Vector3.one;
        binding.runAnimations();
        seconds(0.2f);
        Assert.True(text.gameObject.activeSelf);
        Assert.False(icon.activeSelf);
        // The timeline is checked at four points. At 0.2 s alpha is near 0.5, text scale is
        // between 2.3 and 2.5, and the icon is hidden. At 0.42 s the text is back at scale 1 and
        // fully opaque, and the icon is shown. At 0.92 s the icon has reached scale 2. By 2.52 s
        // both are hidden.
        near(0.5f, text.color.a, 0.03f);
        Assert.Equal(1f, text.color.r);
        Assert.InRange(text.transform.localScale.x, 2.3f, 2.5f);
        seconds(0.22f);
        near(Vector3.one, text.transform.localScale);
        near(1f, text.color.a);
        Assert.True(icon.activeSelf);
        seconds(0.5f);
        near(Vector3.one * 2, icon.transform.localScale);
        seconds(1.6f);
        Assert.False(text.gameObject.activeSelf);
        Assert.False(icon.activeSelf);
      }
    }

    [Fact]
    public void aTrickRunAgainStartsItsTimelineOver() {
      var (binding, text, icon) = backflip();
      binding.runAnimations();
      seconds(1f);
      // Rerunning at 1 s restarts the timeline. 0.1 s later alpha is near 0.25, earlier in the
      // fade than the 0.5 seen at 0.2 s. Both parts are still shown 2.3 s after the restart,
      // though the first run would have hidden them by then, and they are gone at 2.6 s.
      binding.runAnimations();
      seconds(0.1f);
      near(0.25f, text.color.a, 0.03f);
      Assert.True(text.transform.localScale.x > 2.4f);
      seconds(2.2f);
      Assert.True(text.gameObject.activeSelf);
      Assert.True(icon.activeSelf);
      seconds(0.3f);
      Assert.False(text.gameObject.activeSelf);
    }

    /// <summary>A bubble in a panel that is laid out (sized) afterwards, as the canvas does.</summary>
    static RectTransform floating(float speed) {
      var panel = new GameObject("panel").AddComponent<RectTransform>();
      // The panel starts at zero size. The bubble must still sit at its start point after five
      // frames, before the panel is given 800 by 600.
      panel.sizeDelta = Vector2.zero;
      var bubbleGo = inactive("bubble");
      var bubble = bubbleGo.AddComponent<RectTransform>();
      add<FloatingBubble>(bubbleGo, ("rt", bubble), ("speed", speed));
      bubbleGo.SetActive(true);
      bubble.SetParent(panel, false);
      bubble.anchorMin = bubble.anchorMax = Vector2.zero;
      bubble.anchoredPosition = new Vector2(400, 50);
      frames(5);
      near(new Vector3(400, 50, 0), bubble.anchoredPosition);
      panel.sizeDelta = new Vector2(800, 600);
      return bubble;
    }

    [Fact]
    public void aBubbleFloatsUpAndDownInsideItsParentAtItsSpeed() {
      var bubble = floating(500);
      var path = new List<Vector2>();
      var last = bubble.anchoredPosition;
      for (var i = 0; i < 250; i++) { // 5 s: up, down and up again take up to 4.7 s, wherever the bubble heads
        frames(1);
        var p = bubble.anchoredPosition;
        // The allowed range is the 800 by 600 panel inset by 50 on every side.
        Assert.InRange(p.x, 50, 750);
        Assert.InRange(p.y, 50, 550);
        // A frame is 0.02 s, so at speed 500 the bubble moves at most 10 units per frame, plus a
        // small tolerance.
        Assert.True(Vector2.Distance(p, last) <= 500 * 0.02f + 1e-3f);
        path.Add(p);
        last = p;
      }
      var top = path.FindIndex(p => p.y > 549.9f);
      Assert.True(top > 1);
      // The step just before the bubble reaches the top is a full 10 units, so it does not slow
      // down near the edge.
      near(500 * 0.02f, Vector2.Distance(path[top - 2], path[top - 1]));
      // Searching on from the top index finds a later bottom, and then a later top again, which
      // proves a full up, down and up cycle.
      var bottom = path.FindIndex(top, p => p.y < 50.1f);
      Assert.True(bottom > top);
      Assert.True(path.FindIndex(bottom, p => p.y > 549.9f) > bottom);
    }
  }
}
