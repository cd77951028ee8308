/*
 * Puts a screen-space button over a world object and forwards its presses to code events. Once the
 * play screen is initialized, Start creates the button from a prefab, places it just after the go
 * zone in the standard play UI, wraps it in a PlayUIButton and subscribes to its down or click
 * stream. LateUpdate then keeps the button over this object every frame. OnEnable and OnDisable
 * show or hide the created button and fire their own events.
 */
using System;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.UI {
  public class WorldUIButton : MonoBehaviour, IMB_Start, IMB_LateUpdate, IMB_OnDisable, IMB_OnEnable {
    [SerializeField] [NotNull] [AdvancedInspector.CreateDerived]
    [FormerlySerializedAs("codeEvents")]
    CodeEvent[] onDownCodeEvents = CodeEvent.empty;
    [SerializeField] [NotNull] [AdvancedInspector.CreateDerived] CodeEvent[] onEnableCodeEvents = CodeEvent.empty;
    [SerializeField] [NotNull] [AdvancedInspector.CreateDerived] CodeEvent[] onDisableCodeEvents = CodeEvent.empty;
    [SerializeField] [AdvancedInspector.DontAllowSceneObject] UIDownUpForwarder prefab;
    [SerializeField] bool disableOnClick;
    [SerializeField] bool turnOnButtonOnEnable;
    [SerializeField] bool onlyTouch;

    /// <summary>
    /// Set at the end of the init callback. Until then LateUpdate does nothing, because camera and
    /// button are not assigned yet.
    /// </summary>
    bool initialized;
    UIDownUpForwarder uiDownUpForwarder;
    Camera camera;

    public void Start() {
      PlayScreen.onPlayScreenInitialized(instance => {
        camera = instance.mainCamera;
        uiDownUpForwarder = Instantiate(prefab);
        foreach (var playUIInit in F.opt(instance.playUIInit as StandardPlayUI.Init)) {
          uiDownUpForwarder.transform.SetParent(playUIInit.backing.transform, false);
          // Placing the button one sibling index past the go zone draws it directly after the go
          // zone, on top of it.
          uiDownUpForwarder.transform.SetSiblingIndex(playUIInit.backing.goZone.transform.GetSiblingIndex() + 1);
        }

        var button = new PlayUI.PlayUIButton(
          uiDownUpForwarder, ArrayUtils.a(uiDownUpForwarder.gameObject),
          ArrayUtils.a(InputController.playerActions.y),
          null,
          () => uiDownUpForwarder.enabled && uiDownUpForwarder.gameObject.activeInHierarchy
        );
        // onlyTouch selects the click stream instead of the down stream, and the subscription is
        // registered against this game object.
        System.Action buttonAction = 
          () => {
            onDownCodeEvents.invoke();
            // Disabling the component runs OnDisable, which hides the button and fires
            // onDisableCodeEvents.
            if (disableOnClick) enabled = false;
          };
        (onlyTouch ? button.onClick : button.onDown)
        .subscribe(gameObject, _ => buttonAction());
        initialized = true;
      });
    }

    public void LateUpdate() {
      if (initialized && uiDownUpForwarder) {
        // Viewport coordinates run from 0 to 1 starting at the bottom-left. Subtracting 1 from y
        // gives an offset down from the parent's top edge. Example: viewport (0.5, 0.25) in a
        // 1000×800 parent gives anchored position (500, -600).
        var pos = (Vector2) camera.WorldToViewportPoint(transform.position);
        var uiTransform = (RectTransform) uiDownUpForwarder.transform;
        var parentSize = uiTransform.parent.asRectTransform().rect.size;
        var x = pos.x * parentSize.x;
        var y = (pos.y-1) * parentSize.y;
        uiTransform.anchoredPosition = new Vector2(x, y);
      }
    }

    public void OnDisable() {
      // The button exists only after initialization, so a disable before then fires no events.
      if (uiDownUpForwarder) {
        uiDownUpForwarder.gameObject.SetActive(false);
        onDisableCodeEvents.invoke();
      }
    }

    public void OnEnable() {
      // Showing the button again is opt-in. Without turnOnButtonOnEnable it stays hidden after a
      // disable and onEnableCodeEvents do not fire.
      if (uiDownUpForwarder && turnOnButtonOnEnable) {
        uiDownUpForwarder.gameObject.SetActive(true);
        onEnableCodeEvents.invoke();
      }
    }
  }
}
