/*
 * Sets up the settings screen's buttons. The close and about buttons push screen events to
 * eventStream. The restore purchases button is shown and wired only on Android, and only when an
 * IAB is present and reports that billing is supported. The close and noAds forwarders are exposed
 * so callers can handle them.
 */
using Assets.Code.Init;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;
using static com.beltelor.TLPLib.Functional.F;
using static com.beltelor.TLPLib.Reactive.ObservableOps;

namespace Assets.Code.Screens {
/// <summary>
/// Serialized click forwarders for the settings screen's buttons; Init subscribes to them.
/// </summary>
public class SettingsScreen : ScreenBehaviour {
  [SerializeField, NotNull] UIClickForwarder restorePurchases;
  [SerializeField, NotNull] UIClickForwarder close;
  [SerializeField, NotNull] UIClickForwarder noAds;
  [SerializeField, NotNull] UIClickForwarder about;

  SettingsScreen() {}

  public class Init : DefaultScreen, GameUsableScreen {
    readonly SettingsScreen backing;

    public Option<IScreenWithCoinsView> asScreenWithCoinsView => none_;

    public Init(
      SettingsScreen backing,
      Option<ITLPIAB> iabOpt, LORVARELAnalytics analytics, IObserver<ScreenEvent> eventStream
    ) : base(ScreensEnum.Settings, null
    ) {
      this.backing = backing;

      // Hidden first, so the button stays invisible until the billing check completes and shows
      // only if it succeeds.
      backing.restorePurchases.gameObject.SetActive(false);
      // When there is no IAB or the platform is not Android, this falls back to a completed future
      // holding None, so onComplete below still runs and the button stays hidden.
      var supportedIabFutureOpt =
        Option.getOrElse(iabOpt.filter(AppUtils.targetPlatform == AppTargetPlatform.Android)
          .map(iab => iab.billingSupported), Future.successful(Option<ITLPSupportedIAB>.None)
        );
      supportedIabFutureOpt.onComplete(supportedOpt => {
        // The loop body runs at most once, only when billing is supported, and wires the click to
        // analytics and restorePurchases.
        foreach (var supportedIab in supportedOpt) {
          backing.restorePurchases.onClick.subscribe(
            gameObject, _ => {
              analytics.report(new AE_UIButtonClick("Restore purchases"));
              supportedIab.restorePurchases();
            }
          );
        }

        backing.restorePurchases.gameObject.SetActive(supportedOpt.isSome);
      });

      // Close and about only push events; the listener of eventStream decides the navigation.
      backing.close.onClick.subscribe(
        gameObject, _ => eventStream.push(ScreenEventBackClicked.default_)
      );

      backing.about.onClick.subscribe(
        gameObject, _ => eventStream.push(ScreenEventAboutButtonClick.instance)
      );
    }

    public override GameObject gameObject => backing.gameObject;

    public UIClickForwarder close => backing.close;
    /// <summary>
    /// No handler is attached to noAds here; callers subscribe to it themselves.
    /// </summary>
    public UIClickForwarder noAds => backing.noAds;

    public void Dispose() {}
  }
}
}
