// Stand-in for spine-unity's SkeletonAnimation: a skeleton renderer with an animation state. Its Update advances
// the state by Time.deltaTime times timeScale, applies it and calls UpdateLocal.
using UnityEngine;

namespace Spine.Unity {
  public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

  public interface ISkeletonAnimation {
    event UpdateBonesDelegate UpdateLocal;
    Skeleton Skeleton { get; }
  }

  public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation {
    [System.NonSerialized] public AnimationState state;
    [SerializeField] string _animationName;
    public bool loop;
    public float timeScale = 1;

    public event UpdateBonesDelegate UpdateLocal;

    /// <summary>The animation on track 0. Setting another name plays it from the start (looping as loop says);
    /// setting the one playing changes nothing; an empty name clears the track.</summary>
    public string AnimationName {
      get => valid ? state.GetCurrent(0)?.Animation.Name : _animationName;
      set {
        if (value == AnimationName) return;
        _animationName = value;
        if (!valid) return;
        if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
        else state.SetAnimation(0, value, loop);
      }
    }

    public void setTimeScale(float timeScale) => this.timeScale = timeScale;

    public override void Initialize(bool overwrite) {
      if (valid && !overwrite) return;
      base.Initialize(overwrite);
      state = null;
      if (!valid) return;
      state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
      if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
    }

    public virtual void Update() {
      if (!valid) return;
      state.Update(Time.deltaTime * timeScale, Time.deltaTime);
      state.Apply(skeleton);
      UpdateLocal?.Invoke(this);
    }
  }
}
