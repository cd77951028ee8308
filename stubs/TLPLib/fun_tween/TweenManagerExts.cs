// Replacement of the library's fun_tween managed(): a manager that plays a timeline or a single element.
namespace com.beltelor.TLPLib.Tween.fun_tween {
  public static class TweenManagerExts {
    public static TweenManager managed(this TweenTimelineElement element, TweenTime delay = default) =>
      element.managed(TweenManager.Loop.single, delay);

    /// <param name="delay">waited before each playback</param>
    /// <param name="loopDelay">waited before each pass after the first</param>
    public static TweenManager managed(
      this TweenTimelineElement element, TweenManager.Loop looping, TweenTime delay = default, float loopDelay = 0
    ) => new TweenManager(
      element as ITweenTimeline ?? TweenTimeline.Builder.create().append(element).build(), looping, delay, loopDelay
    );
  }
}
