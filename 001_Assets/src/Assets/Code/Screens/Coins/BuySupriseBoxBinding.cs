using com.beltelor.TLPLib.Components;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Coins {
  /// <summary>The surprise box offer: the box flying in, its price, the buy and close buttons shown once it landed.</summary>
  public class BuySupriseBoxBinding : MonoBehaviour {
    [NotNull] public Text boxPriceText;
    [NotNull, Tooltip("Shown once the box has landed: the price and the buttons.")] public GameObject delayStuff;
    [NotNull] public GameObject boxGameObject;
    [NotNull] public UIClickForwarder buyBoxButton;
    [NotNull] public UIClickForwarder closeButton;
  }
}
