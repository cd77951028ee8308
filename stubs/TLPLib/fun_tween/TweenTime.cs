// Replacement of the library's fun_tween TweenTime: a span of a tween manager's time, in seconds.
namespace com.beltelor.TLPLib.Tween.fun_tween {
  public struct TweenTime {
    public static readonly TweenTime zero = new TweenTime(0);

    public readonly float seconds;
    public TweenTime(float seconds) { this.seconds = seconds; }

    public static implicit operator TweenTime(float seconds) => new TweenTime(seconds);
  }
}
