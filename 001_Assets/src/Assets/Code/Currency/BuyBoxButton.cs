using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  /// <summary>
  /// The surprise box button of the menu screens: shown where the screen allows it, with the box's price, or
  /// "Free!" and a badge while the player has free boxes; it shakes while the player can open a box.
  /// </summary>
  public class BuyBoxButton : MonoBehaviour {
    [SerializeField, NotNull] Text _price;
    [SerializeField, NotNull] GameObject _freeBadge;
    [SerializeField, NotNull] Animator _shake;

    public class Init {
      readonly BuyBoxButton backing;

      /// <summary>Whether the button is shown.</summary>
      public readonly IRxRef<bool> isActive = RxRef.a(false);
      public IObservable<Unit> uiClick => backing.gameObject.uiClick();
      public IDisposableTracker tracker => backing.gameObject.asDisposableTracker();
      public Transform transform => backing.transform;

      public Init(BuyBoxButton prefabClone, IRxVal<int> coins, int price, IRxVal<int> freeBoxes) {
        backing = prefabClone;
        isActive.subscribe(tracker, backing.gameObject.SetActive);
        freeBoxes.subscribe(tracker, boxes => {
          backing._freeBadge.SetActive(boxes > 0);
          backing._price.text = boxes > 0 ? "Free!" : price.ToString();
        });
        coins.zip(freeBoxes, (c, boxes) => boxes > 0 || c >= price)
          .subscribe(tracker, canOpen => backing._shake.enabled = canOpen);
      }
    }
  }
}
