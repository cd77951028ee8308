// Replacement of the library's fun_tween ITweenTimeline: elements placed in time, played as one element.
namespace com.beltelor.TLPLib.Tween.fun_tween {
  public interface ITweenTimeline : TweenTimelineElement {
    /// <summary>
    /// Sets the state the timeline has at that time when played from its start: the elements that started by then at
    /// their values for it (those that ended, at their ends), later ones untouched. Runs no callbacks and adds nothing
    /// for relative tweens.
    /// </summary>
    void applyStateAt(float time);
  }
}
