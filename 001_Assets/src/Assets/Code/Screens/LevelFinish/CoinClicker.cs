using System.Collections.Generic;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.LevelFinish {
  /// <summary>
  /// The coins out of the prize box, scattered over an area for the player to tap: each tapped coin pops away and the
  /// count of tapped coins goes out; "next" skips the rest.
  /// </summary>
  public class CoinClicker : MonoBehaviour {
    [NotNull] public UIClickForwarder next;
    [SerializeField, NotNull] Image _coinPrefab;
    [SerializeField, NotNull] RectTransform _area;

    readonly List<Image> coins = new List<Image>();
    readonly Subject<int> _coinsClicked = new Subject<int>();
    int clickedCount;

    /// <summary>How many coins were tapped so far, after each tap.</summary>
    public IObservable<int> coinsClicked => _coinsClicked;

    /// <summary>Replaces the coins with <paramref name="count"/> new ones at random places of the area.</summary>
    public void spawnCoinsToClick(int count, Sprite coinSprite) {
      foreach (var old in coins) if (old) Destroy(old.gameObject);
      coins.Clear();
      clickedCount = 0;
      _coinPrefab.gameObject.SetActive(false);
      var rect = _area.rect;
      for (var i = 0; i < count; i++) {
        var coin = Instantiate(_coinPrefab, _area, false);
        coin.sprite = coinSprite;
        coin.gameObject.SetActive(true);
        coin.rectTransform.anchoredPosition = new Vector2(
          Random.Range(rect.xMin, rect.xMax), Random.Range(rect.yMin, rect.yMax)
        );
        var clicked = false;
        coin.gameObject.uiClick().subscribe(coin.gameObject, _ => {
          if (clicked) return;
          clicked = true;
          coin.transform.DOScale(Vector3.zero, 0.2f).OnComplete(() => coin.gameObject.SetActive(false));
          clickedCount++;
          _coinsClicked.push(clickedCount);
        });
        coins.Add(coin);
      }
    }
  }
}
