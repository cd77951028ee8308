/*
 * Sets the label to "+N" at full opacity, moves it to the given position and returns an unplayed
 * timeline. In that timeline the label rises by _rise over the whole duration and fades out during
 * the second half.
 */
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  /// <summary>"+N" shown where coins were collected: it rises and fades out.</summary>
  public class CoinCollectedAnimation : MonoBehaviour {
    [SerializeField, NotNull] Text _value;
    [SerializeField] Vector3 _rise = new Vector3(0, 2, 0);

    public TweenTimeline.Builder showAnimation(Vector3 position, uint valueToAdd, float duration) {
      _value.text = $"+{valueToAdd}";
      _value.applyAlpha(1);
      transform.position = position;
      return TweenTimeline.builder()
        .insert(0, Tweener.tweenPosition(transform, position, position + _rise, Eases.quadOut, duration))
        .insert(duration / 2, Tweener.tweenColorAlpha(_value, 1, 0, Eases.linear, duration / 2));
    }
  }
}
