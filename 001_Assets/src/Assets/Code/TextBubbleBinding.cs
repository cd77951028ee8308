/*
 * Holds a text bubble's UI Text and its DOTween popup animation.
 */
using UnityEngine;

namespace Assets.Code {
  public class TextBubbleBinding: MonoBehaviour {
    public UnityEngine.UI.Text text;
    public DG.Tweening.DOTweenAnimation popupAnim;
  }
}
