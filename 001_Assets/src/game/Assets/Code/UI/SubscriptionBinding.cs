using Assets.Code.Configuration;
using Assets.Code.Init;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  /// <summary>
  /// The subscription to the maker's kids service (all its games, no ads): a key on the screen that opens the offer.
  /// A grown-up first passes the parental gate ("authorize"); then the three plans' buttons show. The offer counts
  /// down for the config's time; a subscriber sees that they are subscribed, and the key shows a wait while the
  /// store is asked.
  /// </summary>
  public class SubscriptionBinding : MonoBehaviour {
    [SerializeField, NotNull] GameObject _minimal, _topBar, _window;
    [SerializeField, NotNull] SubscriptionWindowIconBinding _key;
    [SerializeField, NotNull] UIClickForwarder _openKey, _close, _authorize, _alreadySubscribed;
    [SerializeField, NotNull] GameObject _plans, _subscribed, _contactingServer;
    [SerializeField, NotNull] SubscriptionWindowSubscribeButton _subButton1, _subButton2, _subButton3;
    [SerializeField, NotNull] Text _pitchA, _pitchB, _countdown, _gamesCount;
    [SerializeField] float _keySwayPixels = 30;

    /// <summary>What of the subscription is shown on the current screen.</summary>
    public enum DisplayState : byte { Closed, Minimal, TopBarVisible }

    public class Init {
      readonly SubscriptionBinding backing;
      readonly Duration countdownTime;
      readonly IRxRef<DisplayState> displayState = RxRef.a(DisplayState.Closed);
      readonly IRxRef<bool> expanded = RxRef.a(false);
      readonly IRxRef<bool> authorized = RxRef.a(false);
      float countdownEndsAt;

      public readonly DisposableTracker tracker = new DisposableTracker();
      /// <summary>Whether the subscription is shown at all (not over the parental gate or the loading cover).</summary>
      public readonly IRxRef<bool> isActive = RxRef.a(false);

      public SubscriptionWindowSubscribeButton subButton1 => backing._subButton1;
      public SubscriptionWindowSubscribeButton subButton2 => backing._subButton2;
      public SubscriptionWindowSubscribeButton subButton3 => backing._subButton3;
      /// <summary>A grown-up asks to see the plans (the parental gate comes first).</summary>
      public IObservable<Unit> authorizeClicked => backing._authorize.onClick;
      public IObservable<Unit> alreadySubscribedClicked => backing._alreadySubscribed.onClick;

      /// <summary>None while hidden; else whether the offer's window is open.</summary>
      public Option<bool> isVisibleAndExpanded =>
        isActive.value && displayState.value != DisplayState.Closed ? F.some(expanded.value) : Option<bool>.None;

      public Init(
        SubscriptionBinding backing, IDelayedInitSubsystem<TLPXPromoStatefulConfig> xpromoConfig,
        IRxVal<bool> subscriptionActive, IRxVal<bool> contactingServer, SubscriptionData data,
        LORVARELAnalytics analytics, bool useAccelerometerToMoveKey
      ) {
        this.backing = backing;
        countdownTime = data.countdownTime;

        backing._pitchA.gameObject.SetActive(data.pitchTextVariantIsA);
        backing._pitchB.gameObject.SetActive(!data.pitchTextVariantIsA);
        backing._gamesCount.text = "";
        xpromoConfig.future.onComplete(config => backing._gamesCount.text = (config.apps.Length + 1).ToString());

        isActive.zip(displayState, (active, state) => active && state == DisplayState.Minimal)
          .subscribe(tracker, backing._minimal.SetActive);
        isActive.zip(displayState, (active, state) => active && state == DisplayState.TopBarVisible)
          .subscribe(tracker, backing._topBar.SetActive);
        isActive.zip(expanded, (active, open) => active && open).subscribe(tracker, backing._window.SetActive);
        contactingServer.subscribe(tracker, backing._contactingServer.SetActive);
        subscriptionActive.zip(authorized, (subscribed, auth) => !subscribed && auth)
          .subscribe(tracker, backing._plans.SetActive);
        subscriptionActive.subscribe(tracker, subscribed => {
          backing._subscribed.SetActive(subscribed);
          backing._authorize.gameObject.SetActive(!subscribed);
          backing._countdown.gameObject.SetActive(!subscribed);
        });

        backing._openKey.onClick.subscribe(tracker, _ => {
          analytics.report(new AE_UIButtonClick("Subscription window opened"));
          countdownEndsAt = Time.unscaledTime + countdownTime.seconds;
          expanded.value = true;
        });
        backing._close.onClick.subscribe(tracker, _ => close());

        var keyRest = backing._key.transform.anchoredPosition;
        ASync.EveryFrame(() => {
          if (!backing) return false;
          var left = Mathf.Max(0, countdownEndsAt - Time.unscaledTime);
          backing._countdown.text = $"{(int) left / 60}:{(int) left % 60:D2}";
          if (useAccelerometerToMoveKey)
            backing._key.transform.anchoredPosition =
              keyRest + new Vector2(Mathf.Clamp(Input.acceleration.x, -1, 1) * backing._keySwayPixels, 0);
          return true;
        });
      }

      public void setDisplayState(DisplayState state) {
        displayState.value = state;
        if (state == DisplayState.Closed) close();
      }

      /// <summary>The grown-up passed the parental gate: the plans show.</summary>
      public void authorize() => authorized.value = true;

      /// <summary>Back closes the open window.</summary>
      public bool handleBack() {
        if (!isActive.value || !expanded.value) return false;
        close();
        return true;
      }

      void close() {
        expanded.value = false;
        authorized.value = false;
      }
    }
  }
}
