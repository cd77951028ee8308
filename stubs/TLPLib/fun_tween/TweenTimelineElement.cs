// Replacement of the library's fun_tween TweenTimelineElement: what a timeline holds (tweeners, callbacks, timelines).
namespace com.beltelor.TLPLib.Tween.fun_tween {
  public interface TweenTimelineElement {
    /// <summary>Seconds from the element's start to its end.</summary>
    float duration { get; }

    /// <summary>
    /// Brings the element from the time <paramref name="previousTimePassed"/> to <paramref name="timePassed"/> (seconds
    /// from its start, either may lie outside it): an absolute tween sets its value at the new time, a relative one adds
    /// the change between the two times (only when <paramref name="applyEffectsForRelativeTweens"/>), a callback runs
    /// when the move crosses it in the direction played.
    /// </summary>
    void setRelativeTimePassed(
      float previousTimePassed, float timePassed, bool playingForwards, bool applyEffectsForRelativeTweens
    );
  }
}
