using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Coins {
  /// <summary>The box of bought coins that empties into the coin counter: the coin's picture and the coins left.</summary>
  public class CoinTransferBinding : MonoBehaviour {
    [NotNull] public Image coinImage;
    [NotNull] public Text amount;
  }
}
