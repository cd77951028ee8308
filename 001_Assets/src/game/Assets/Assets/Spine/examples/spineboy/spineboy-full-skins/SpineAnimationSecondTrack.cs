/*
 * Plays one looping animation on its own AnimationState and applies it to a SkeletonAnimation's
 * skeleton during that animation's UpdateLocal callback, so it layers over the main pose at its
 * own time scale.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using AnimationState = Spine.AnimationState;

namespace Assets.Code.Spine {
  public class SpineAnimationSecondTrack : MonoBehaviour {
    public SkeletonAnimation animation;

    [SpineAnimation]
    public string animationName;
    AnimationState state;

    public float timeScale = 1;

    void Start() {
      state = new AnimationState(animation.skeletonDataAsset.GetAnimationStateData());
      state.SetAnimation(0, animationName, true);

      // Subscribing only after the state is built means update never runs with a null state.
      animation.UpdateLocal += update;
    }

    void update(ISkeletonAnimation renderer) {
      float deltaTime = timeScale * Time.deltaTime;

      state.Update(deltaTime, Time.deltaTime);
      state.Apply(animation.Skeleton);
    }
  }
}
