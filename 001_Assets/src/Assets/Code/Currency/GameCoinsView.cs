using System.Collections;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  /// <summary>
  /// The player's coins in the corner of the menu screens: the count (counting up or down to each new value), the
  /// coin icon coins fly to, and a plus button that opens the coin shop while coins can be bought.
  /// </summary>
  public class GameCoinsView : MonoBehaviour {
    [SerializeField, NotNull] Text _amount;
    [SerializeField, NotNull] Image _icon;
    [SerializeField, NotNull] UIClickForwarder _buyCoins;
    [SerializeField] float _countDurationSeconds = 0.5f;

    public class Init {
      readonly GameCoinsView backing;
      readonly IRxRef<int> shown;
      Coroutine counting;

      /// <summary>Clicks on the plus button.</summary>
      public IObservable<Unit> onBuyCoinsClicked => backing._buyCoins.onClick;
      /// <summary>Where flying coins end: the coin icon.</summary>
      public Vector3 iconPosition => backing._icon.transform.position;

      public Init(GameCoinsView backing, IRxVal<int> coins, IRxVal<bool> buyingCoinsSupported, Sprite gameCoinSprite) {
        this.backing = backing;
        backing._icon.sprite = gameCoinSprite;
        shown = RxRef.a(coins.value);
        shown.subscribe(backing.gameObject, v => backing._amount.text = v.ToString());
        coins.subscribe(backing.gameObject, target => {
          if (counting != null) backing.StopCoroutine(counting);
          counting = backing.gameObject.activeInHierarchy
            ? backing.StartCoroutine(tweenCoins(shown, target, Duration.fromSeconds(backing._countDurationSeconds)))
            : null;
          if (counting == null) shown.value = target;
        });
        buyingCoinsSupported.subscribe(backing.gameObject, backing._buyCoins.gameObject.SetActive);
      }

      public void setActive(bool active) => backing.gameObject.SetActive(active);
    }

    /// <summary>Counts <paramref name="current"/> one by one to <paramref name="target"/>, evenly over the duration.</summary>
    public static IEnumerator tweenCoins(IRxRef<int> current, int target, Duration duration) {
      var start = current.value;
      var elapsed = 0f;
      while (elapsed < duration.seconds) {
        yield return null;
        elapsed += Time.deltaTime;
        current.value = Mathf.RoundToInt(Mathf.Lerp(start, target, elapsed / duration.seconds));
      }
      current.value = target;
    }
  }
}
