/*
 * When the event fires, switches the assigned Spine skeleton animation to the animation name
 * chosen in the inspector from that skeleton's data.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.modules.code_events.Events {
  [AddComponentMenu("")]
  public class CodeEventSpineAnimationName : CodeEvent {
    [SerializeField] private SkeletonAnimation spineAnimation;
    [SerializeField, SpineAnimation(dataField : nameof(spineAnimation))] private string animationName;
    public override void onEvent() { spineAnimation.AnimationName = animationName; }
  }
}
