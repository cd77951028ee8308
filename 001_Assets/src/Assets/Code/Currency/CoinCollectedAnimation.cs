using com.beltelor.TLPLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  /// <summary>The "+N" that rises from a coin picked up in a level and fades away.</summary>
  public class CoinCollectedAnimation : MonoBehaviour {
    [SerializeField, NotNull] Text _valueText;
    [SerializeField] Vector3 _rise = Vector3.up;

    /// <summary>Shows <paramref name="value"/> at <paramref name="spawnIn"/>; the animation rises and fades out in
    /// <paramref name="duration"/> seconds once played.</summary>
    public TweenTimeline.Builder showAnimation(Vector3 spawnIn, uint value, float duration) {
      gameObject.SetActive(true);
      transform.position = spawnIn;
      _valueText.text = $"+{value}";
      return TweenTimeline.builder()
        .insert(0, Tweener.tweenPosition(transform, spawnIn, spawnIn + _rise, Eases.quadOut, duration))
        .insert(0, Tweener.tweenColorAlpha(_valueText, 1, 0, Eases.quadIn, duration));
    }
  }
}
