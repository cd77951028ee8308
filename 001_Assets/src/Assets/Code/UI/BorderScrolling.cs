/*
 * Turns pointer hover over two edge zones into a stream of scroll directions. Each zone gets a
 * hover tracker from PointerHoverZoneBinding. Every frame, each zone whose in-zone percentage is
 * not about zero emits its direction, and the two streams are joined, so one frame can carry both
 * directions. changeBordersAlpha joins the alpha subscriptions of both zones under the given
 * tracker.
 */
using System;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class BorderScrolling : MonoBehaviour {
    public enum Direction : byte { Backward, Forward }

    [SerializeField]
    PointerHoverZoneBinding backwardsHoverZone, forwardsHoverZone;
    
    public class Init {
      public readonly com.beltelor.TLPLib.Reactive.IObservable<Direction> direction;

      private readonly PointerHoverZoneBinding.Init backward, forward;

      public Init(
        BorderScrolling backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse
      ) {
        backward = new PointerHoverZoneBinding.Init(
          backing.backwardsHoverZone, canvasCamera, mouse
        );
        forward = new PointerHoverZoneBinding.Init(
          backing.forwardsHoverZone, canvasCamera, mouse
        );

        // The backward and forward streams are merged into the single direction observable.
        direction = map(backward.percentageInZone, Direction.Backward).join(
          map(forward.percentageInZone, Direction.Forward)
        );
      }

      /// <summary>
      /// The returned subscription covers both zones' image-alpha subscriptions.
      /// </summary>
      public ISubscription changeBordersAlpha(IDisposableTracker tracker) =>
        backward.changeImageAlpha(tracker).join(forward.changeImageAlpha(tracker));

      // Update only when not approximately 0. Because don't need to turn on scrolling
      // borders if percentage = 0.
      static com.beltelor.TLPLib.Reactive.IObservable<Direction> map(IRxVal<float> percentage, Direction direction) =>
        Observable.everyFrame.filter(_ => !Mathf.Approximately(percentage.value, 0)).map(_ => direction);
    }
  }
}
