/*
 * Binds one wrapped place view to a promoted game until it is disposed. The constructor writes the
 * name and hides the icon until the texture future completes. It mirrors the two reactive flags
 * onto the badges. A click clears the new flag and then passes the same texture future to the open
 * callback. Every subscription goes into one tracker, so Dispose can drop them together before
 * releasing the view.
 */
using System;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using Smooth.Dispose;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.MoreGames {
  /// <summary>
  /// A cross-promoted game's place (in the more games list or on the start screen): its icon once downloaded, its
  /// name, a "new" badge until the player opens it, and an "install" badge where asked.
  /// </summary>
  public class GamePlaceBinding : MonoBehaviour {
    [SerializeField, NotNull] RawImage _icon;
    [SerializeField, NotNull] Text _name;
    [SerializeField, NotNull] GameObject _newBadge, _installBadge;
    [SerializeField, NotNull] UIClickForwarder _button;

    public class Init : DynamicVerticalLayout.IElementView {
      readonly IDisposable<GamePlaceBinding> backing;
      readonly DisposableTracker tracker = new DisposableTracker();

      public RectTransform rectTransform => (RectTransform) backing.value.transform;

      public Init(
        IDisposable<GamePlaceBinding> backing, Future<Texture2D> texture, string gameName, IRxRef<bool> newGameRx,
        IRxVal<bool> showInstallBadge, Act<Future<Texture2D>> openGame
      ) {
        this.backing = backing;
        var binding = backing.value;
        binding._name.text = gameName;
        // The icon stays hidden until the texture arrives; the completion is tracked, so disposing
        // stops it from touching the view.
        binding._icon.gameObject.SetActive(false);
        tracker.track(texture.onCompleteCancellable(t => {
          binding._icon.texture = t;
          binding._icon.gameObject.SetActive(true);
        }));
        newGameRx.subscribe(tracker, binding._newBadge.SetActive);
        showInstallBadge.subscribe(tracker, binding._installBadge.SetActive);
        binding._button.onClick.subscribe(tracker, _ => {
          // Cleared before opening, so the new badge hides at once through the subscription above.
          newGameRx.value = false;
          openGame(texture);
        });
      }

      public void Dispose() {
        // The tracker goes first, so no callback reaches the view after it has been released.
        tracker.Dispose();
        backing.Dispose();
      }
    }
  }
}
