/*
 * Holds inspector references to an icon's RectTransform and Image.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class SubscriptionWindowIconBinding : MonoBehaviour {
    [NotNull] public RectTransform transform;
    [NotNull] public Image image;
  }
}
