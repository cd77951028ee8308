// Replacement of the library's fun_tween TweenCallback: a point on a timeline that runs an action when played past.
using System;

namespace com.beltelor.TLPLib.Tween.fun_tween {
  public sealed class TweenCallback : TweenTimelineElement {
    /// <summary>Gets whether the timeline was playing forwards.</summary>
    readonly Action<bool> callback;

    public TweenCallback(Action<bool> callback) { this.callback = callback; }

    public float duration => 0;

    public void setRelativeTimePassed(
      float previousTimePassed, float timePassed, bool playingForwards, bool applyEffectsForRelativeTweens
    ) {
      if (playingForwards ? previousTimePassed < 0 && timePassed >= 0 : previousTimePassed > 0 && timePassed <= 0)
        callback(playingForwards);
    }
  }
}
