/*
 * Builds the garage intro animation, in which two chain transforms and a hook slide in together
 * from points shifted left of their local positions.
 */
using com.beltelor.TLPLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Screens.CarCustomization {
  public class CarCustomizationGarageBinding : MonoBehaviour {
    [SerializeField, NotNull] Transform _chains;
    [SerializeField, NotNull] Transform _chains2;
    [SerializeField, NotNull] Transform _hook;
    
    /// <summary>
    /// Offsets are read when this is called, so call it while the parts sit at their resting
    /// positions; the three tweens share one ease and duration, so the chains (220 units) move
    /// fastest and the second chains (60 units) slowest.
    /// </summary>
    public TweenTimelineElement createIntroAnimation(Ease ease, float duration) => TweenTimeline.parallel(
        Tweener.tweenLocalPositionFrom (_chains, _chains.localPosition + Vector3.left * 220, ease, duration),
        Tweener.tweenLocalPositionFrom (_chains2, _chains2.localPosition + Vector3.left * 60, ease, duration),
        Tweener.tweenLocalPositionFrom(_hook, _hook.localPosition + Vector3.left * 95, ease, duration)
      ).build();
  }
}
