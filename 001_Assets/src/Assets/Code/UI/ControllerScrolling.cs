/*
 * Turns controller trigger presses, and optionally mouse hovering at the screen borders, into
 * scroll requests passed to an OnTrigger callback. Init builds one scroll stream by merging
 * trigger events, each tagged with triggerScroll, and border directions mapped to LEFT or RIGHT,
 * each tagged with edgeScroll. Controller connection status drives setEnabled, which subscribes or
 * unsubscribes the stream and shows or hides container. Dispose drops the scroll subscription.
 */
using System;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class ControllerScrolling : MonoBehaviour {
    [Serializable] class BorderScrollingOpt : UnityOption<BorderScrolling> {}

    [SerializeField] BorderScrollingOpt borderScrollingOpt;

    [SerializeField, NotNull] GameObject container;

    [SerializeField] float triggerScroll = 50;
    [SerializeField] float edgeScroll = 25;

    public delegate void OnTrigger(InputController.Trigger trigger, float amount);

    public class Init : IDisposable {
      readonly ControllerScrolling backing;
      readonly com.beltelor.TLPLib.Reactive.IObservable<Tpl<InputController.Trigger, float>> scrollObs;
      readonly Option<BorderScrolling.Init> borderScrolling;
      readonly OnTrigger onTrigger;
      ISubscription subscription = Subscription.empty;

      void subscribe() {
        // The guard stops a repeated setEnabled(true) from stacking a second handler; the joined
        // subscription ties the scroll handler and the border alpha updates together so one
        // unsubscribe stops both.
        if (!subscription.isSubscribed) {
          subscription = scrollObs.subscribe(NoOpDisposableTracker.instance, t => onTrigger(t._1, t._2)).join(
            borderScrolling.fold(Subscription.empty, b => b.changeBordersAlpha(NoOpDisposableTracker.instance))
          );
        }
      }
      void unsubscribe() => subscription.unsubscribe();

      public Init(ControllerScrolling backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse, OnTrigger onTrigger) {
        this.backing = backing;
        this.onTrigger = onTrigger;
        var triggerObs = InputController.track(InputController.triggersList)
          .map(a => Tpl.t(a, backing.triggerScroll));

        borderScrolling = backing.borderScrollingOpt.value.map(bs => new BorderScrolling.Init(bs, canvasCamera, mouse));

        // Without a configured BorderScrolling the edge stream is empty, so only triggers scroll;
        // Backward becomes LEFT and every other direction becomes RIGHT.
        var edgeObs = borderScrolling
          .fold(Observable<BorderScrolling.Direction>.empty, bs => bs.direction)
          .map(dir => dir == BorderScrolling.Direction.Backward ? InputController.Trigger.LEFT : InputController.Trigger.RIGHT)
          .map(a => Tpl.t(a, backing.edgeScroll));

        scrollObs = triggerObs.join(edgeObs);
        // Tying the subscription to the backing gameObject bounds its lifetime to that object
        // rather than to this Init.
        ControllerIsConnected.isConnected.subscribe(backing.gameObject, setEnabled);
      }

      public void setEnabled(bool enabled) {
        if (enabled) subscribe();
        else unsubscribe();
        backing.container.SetActive(enabled);
      }

      public void Dispose() => unsubscribe();
    }
  }
}
