/*
 * Builds a scroll list, two border hover zones and a gamepad-scrolling component by hand. They are
 * driven with a reactive pointer position and the gamepad's triggers, and the test checks where
 * the list's content ends up. The camera maps one world unit to one pixel of a 1280 by 720 screen,
 * so every position here is in pixels. Scrolling and the gamepad hints follow
 * `ControllerIsConnected`: with no gamepad, neither triggers nor borders move the list. Each move
 * seen here is a 100 px step, and the list stops at both of its ends.
 */
using System;
using Assets.Code.UI;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Screens {
  /// <summary>Job 28: a list scrolled by the gamepad's triggers and by holding the pointer at the screen's borders
  /// while a gamepad is connected.</summary>
  public class ControllerScrollingTests : EngineTest {
    readonly Camera canvasCamera;
    /// <summary>
    /// The pointer starts at the screen's centre, which lies in no hover zone. `pointAt` replaces
    /// the value, and subscribers see the change at once.
    /// </summary>
    readonly IRxRef<ScreenPosition> mouse = RxRef.a(new ScreenPosition(new Vector2(640, 360)));

    public ControllerScrollingTests() {
      // A canvas camera that shows one world unit per screen pixel.
      canvasCamera = new GameObject("canvas camera").AddComponent<Camera>();
      canvasCamera.orthographic = true;
      // An orthographic size of 360 is half of a 720 px height. With the camera at (640, 360), the
      // screen's bottom-left corner is the world origin.
      canvasCamera.orthographicSize = 360;
      canvasCamera.transform.position = new Vector3(640, 360, -10);
    }

    static RectTransform rect(string name, Vector2 size, Vector2 pivot, Vector3 position, Transform parent = null) {
      var rt = new GameObject(name).AddComponent<RectTransform>();
      // The parent is set before pivot, size and position, with world position not kept, so the
      // position given is local to the parent.
      if (parent) rt.SetParent(parent, false);
      rt.pivot = pivot;
      rt.sizeDelta = size;
      rt.localPosition = position;
      return rt;
    }

    /// <summary>A hover zone 100 px wide whose edge at its pivot is the screen's border, turned by the angle.</summary>
    static PointerHoverZoneBinding zone(string name, Vector3 at, float angle, bool rotate90 = false) {
      // A side zone is 100 by 720 pivoted at its left middle. A rotated zone is a 1280 by 100
      // strip pivoted at its bottom middle. An angle of 180 turns the right zone so that it
      // reaches 100 px left from x 1280.
      var rt = rect(name, rotate90 ? new Vector2(1280, 100) : new Vector2(100, 720), rotate90 ? new Vector2(.5f, 0) : new Vector2(0, .5f), at);
      rt.localEulerAngles = new Vector3(0, 0, angle);
      rt.gameObject.SetActive(false);
      var image = rt.gameObject.AddComponent<Image>();
      // The object was turned off first, so the image, rect and rotate90 flag are in place before
      // the binding wakes.
      var binding = add<PointerHoverZoneBinding>(rt.gameObject, ("image", image), ("hoverZone", rt), ("rotate90", rotate90));
      rt.gameObject.SetActive(true);
      return binding;
    }

    /// <summary>A list 1000 px long in a 400 px window at the screen's middle, with borders at the screen's edges.</summary>
    (ControllerScrollingGameObject, CustomScrollRect, RectTransform content, GameObject container) list(
      ControllerScrollingGameObject.ScrollingDirection direction = ControllerScrollingGameObject.ScrollingDirection.LEFT_RIGHT
    ) {
      var horizontal = direction == ControllerScrollingGameObject.ScrollingDirection.LEFT_RIGHT;
      var viewport = rect("viewport", horizontal ? new Vector2(400, 100) : new Vector2(100, 400), new Vector2(.5f, .5f), new Vector3(640, 360));
      // Content 1000 px long in a 400 px viewport, anchored at the viewport's bottom-left corner,
      // can scroll from 0 to -600 along its axis.
      var content = rect("content", horizontal ? new Vector2(1000, 100) : new Vector2(100, 1000), Vector2.zero, Vector3.zero, viewport);
      content.anchorMin = content.anchorMax = Vector2.zero;
      content.anchoredPosition = Vector2.zero;
      viewport.gameObject.SetActive(false);
      var scrollRect = add<CustomScrollRect>(viewport.gameObject,
        ("content", content), ("viewport", viewport), ("horizontal", horizontal), ("vertical", !horizontal));
      viewport.gameObject.SetActive(true);

      var borders = inactive("borders");
      var border = add<BorderScrolling>(borders,
        ("backwardsHoverZone", zone("backward", new Vector3(0, 360), 0)),
        ("forwardsHoverZone", zone("forward", new Vector3(1280, 360), 180)));
      borders.SetActive(true);

      var go = inactive("scrolling");
      var container = new GameObject("gamepad hints");
      // BorderScrollingOpt is a non-public type nested in ControllerScrolling. It is created
      // through reflection and marked as holding the border scroller by filling its `_isSome` and
      // `_value` fields.
      var borderOpt = Activator.CreateInstance(typeof(ControllerScrolling).GetNestedType("BorderScrollingOpt", System.Reflection.BindingFlags.NonPublic), true);
      set(borderOpt, "_isSome", true);
      set(borderOpt, "_value", border);
      var scrolling = add<ControllerScrollingGameObject>(go, ("borderScrollingOpt", borderOpt), ("container", container),
        ("objectToScroll", viewport.gameObject), ("scrollingDirection", direction));
      go.SetActive(true);
      return (scrolling, scrollRect, content, container);
    }

    void pointAt(float x, float y) => mouse.value = new ScreenPosition(new Vector2(x, y));

    /// <summary>
    /// Reaches through the option's value to the zone binding's Image. That image's alpha shows how
    /// far into its zone the pointer is.
    /// </summary>
    static Image image(ControllerScrollingGameObject scrolling, string field) =>
      get<PointerHoverZoneBinding>(get<BorderScrolling>(get<object>(scrolling, "borderScrollingOpt"), "_value"), field)
        .GetComponent<Image>();

    [Fact]
    public void withAGamepadTheTriggersAndTheBordersScrollTheListUpToItsEnds() {
      var (scrolling, scrollRect, content, container) = list();
      new ControllerScrollingGameObject.Init(scrolling, canvasCamera, mouse, F.some(scrollRect));
      var right = InputController.playerActions.rightTrigger;
      // The trigger is held before any gamepad is connected. Nothing moves and the hints container
      // stays hidden.
      right.hold();
      frames(3);
      Assert.False(container.activeSelf);
      Assert.Equal(0, content.anchoredPosition.x);

      // Connecting shows the hints at once, with no frame needed, and the still-held trigger then
      // moves the list one step.
      ControllerIsConnected.setConnected(true);
      Assert.True(container.activeSelf);
      frames(2);
      Assert.Equal(-100, content.anchoredPosition.x);
      // After the trigger is released the content stays where it was.
      right.release();
      frames(2);
      Assert.Equal(-100, content.anchoredPosition.x);

      // The pointer 25 px from the right border: the zone is 3/4 in, its border shows that much, the list moves on.
      pointAt(1255, 300);
      // The pointer is 25 px inside the 100 px zone: (100 - 25) / 100 = 0.75.
      near(0.75f, image(scrolling, "forwardsHoverZone").color.a);
      frames(4);
      Assert.Equal(-200, content.anchoredPosition.x);

      // Back at the far left the list stops at its start, though its window lets it overshoot on its own.
      pointAt(2, 300);
      // At x 2 the backward share is (100 - 2) / 100 = 0.98. The forward zone is left, so its
      // alpha is 0.
      near(0.98f, image(scrolling, "backwardsHoverZone").color.a);
      near(0f, image(scrolling, "forwardsHoverZone").color.a);
      frames(15);
      Assert.Equal(0, content.anchoredPosition.x);
      // The stop at 0 comes from the scrolling itself, since the rect's elastic movement alone
      // would allow overshoot.
      Assert.Equal(CustomScrollRect.MovementType.Elastic, scrollRect.movementType);

      // Disconnecting hides the hints. From then on the border no longer scrolls and its image no
      // longer shows a share.
      ControllerIsConnected.setConnected(false);
      Assert.False(container.activeSelf);
      pointAt(1270, 300);
      frames(3);
      Assert.Equal(0, content.anchoredPosition.x);
      near(0f, image(scrolling, "forwardsHoverZone").color.a);
    }

    [Fact]
    public void theHoverShareGrowsTowardAZonesOuterEdgeWhicheverWayItIsTurnedAndIsNoneOutside() {
      var left = new PointerHoverZoneBinding.Init(zone("left", new Vector3(0, 360), 0), canvasCamera, mouse);
      var right = new PointerHoverZoneBinding.Init(zone("right", new Vector3(1280, 360), 180), canvasCamera, mouse);
      // The bottom zone is a rotated strip along the screen's lower edge, so its share grows as y
      // falls toward 0.
      var bottom = new PointerHoverZoneBinding.Init(zone("bottom", new Vector3(640, 0), 0, rotate90: true), canvasCamera, mouse);
      void shares(float x, float y, float l, float r, float b) {
        pointAt(x, y);
        near(l, left.percentageInZone.value);
        near(r, right.percentageInZone.value);
        near(b, bottom.percentageInZone.value);
      }
      // At (10, 360) the pointer is 10 px inside the left zone: (100 - 10) / 100 = 0.9.
      shares(10, 360, 0.9f, 0, 0);
      // At (1270, 30) the pointer is in two zones: the right share is (100 - 10) / 100 = 0.9 and
      // the bottom share is (100 - 30) / 100 = 0.7.
      shares(1270, 30, 0, 0.9f, 0.7f);
      shares(640, 360, 0, 0, 0);
      // x -5 lies past the left zone's outer edge, off screen, and counts as outside, not as a
      // full share.
      shares(-5, 360, 0, 0, 0);
    }

    [Fact]
    public void enablingTwiceScrollsOnceAFrameTheLeftTriggerBackAlongAColumnAndDisposingStops() {
      var (scrolling, scrollRect, content, _) = list(ControllerScrollingGameObject.ScrollingDirection.TOP_DOWN);
      // -600 is the column's far end, 1000 px of content in a 400 px window, so only the left
      // trigger can move it.
      content.anchoredPosition = new Vector2(0, -600);
      ControllerIsConnected.setConnected(true);
      var init = new ControllerScrollingGameObject.Init(scrolling, canvasCamera, mouse, F.some(scrollRect));
      // Init and setEnabled(true) both enable scrolling, yet two frames move the content one 100
      // px step, from -600 to -500.
      init.setEnabled(true);
      InputController.playerActions.leftTrigger.hold();
      frames(2);
      Assert.Equal(new Vector2(0, -500), content.anchoredPosition);

      // Dispose stops scrolling: the trigger is still held, but the content stays put.
      init.Dispose();
      frames(2);
      Assert.Equal(new Vector2(0, -500), content.anchoredPosition);
    }
  }
}
