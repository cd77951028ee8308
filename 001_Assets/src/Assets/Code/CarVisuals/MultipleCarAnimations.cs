/*
 * Gives the in-air case a dedicated Spine animation and sets timeScaleMinimum on track 0's current
 * entry.
 */
using Assets.Code.Cars.assets;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;
using AdvancedInspector;

namespace Assets.Code.CarVisuals {
  public class MultipleCarAnimations : MultipleCarAnimationsBase {
    [SerializeField, SpineAnimation] string inAirAnimationName;

    protected override void setInAirAnimation(BaseCar car) {
      skeletonAnimation.AnimationName = inAirAnimationName;
      // Read after the name is assigned, so it acts on whatever entry track 0 holds then.
      skeletonAnimation.state.GetCurrent(0).timeScaleMinimum = 1;
    }
  }
}
