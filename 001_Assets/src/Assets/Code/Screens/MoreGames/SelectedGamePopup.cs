/*
 * Fills the popup view for one chosen game and shows it; disposing hides it again. The constructor
 * writes the name and hides the icon until its future completes. It then marks the game as no
 * longer new and wires the open button to report an analytics click and open the game's store page
 * by its bundle identifier. The close button is only exposed as an observable, and backBehavior is
 * only stored for whoever holds the Init.
 */
using Assets.Code.Init;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.MoreGames {
  /// <summary>
  /// The popup of a cross-promoted game chosen in the list: its icon and name, and a button to the game's page in
  /// the store.
  /// </summary>
  public class SelectedGamePopup : MonoBehaviour {
    [SerializeField, NotNull] RawImage _icon;
    [SerializeField, NotNull] Text _name;
    [SerializeField, NotNull] UIClickForwarder _open, _close;

    public IObservable<Unit> closeButton => _close.onClick;

    public class Init : System.IDisposable {
      readonly SelectedGamePopup backing;
      readonly DisposableTracker tracker = new DisposableTracker();
      public readonly LORVARELMoreGamesScreen.BackButtonBehavior backBehavior;

      public Init(
        SelectedGamePopup backing, XPromoGridButtonStatefulSettings game, Future<Texture2D> iconF,
        LORVARELMoreGamesScreen.BackButtonBehavior backBehavior, LORVARELAnalytics analytics
      ) {
        this.backing = backing;
        this.backBehavior = backBehavior;
        var settings = game.gridButtonSettings;
        backing._name.text = settings.name;
        backing._icon.gameObject.SetActive(false);
        tracker.track(iconF.onCompleteCancellable(icon => {
          backing._icon.texture = icon;
          backing._icon.gameObject.SetActive(true);
        }));
        // Opening the popup is enough to clear the game's new flag; the store button need not be
        // pressed.
        game.isNew.value = false;
        backing._open.onClick.subscribe(tracker, _ => {
          analytics.report(new AE_UIButtonClick("XPromo open store", settings.bundleIdentifier));
          Application.OpenURL($"https://play.google.com/store/apps/details?id={settings.bundleIdentifier}");
        });
        // Shown only after name, icon handling and button are set up, so it never appears
        // half-filled.
        backing.gameObject.SetActive(true);
      }

      public void Dispose() {
        tracker.Dispose();
        // Unity's object check skips hiding when the popup's object has already been destroyed.
        if (backing) backing.gameObject.SetActive(false);
      }
    }
  }
}
