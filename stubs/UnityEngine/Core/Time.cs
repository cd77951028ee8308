// Stand-in for UnityEngine.Time: game time advances by a fixed step each frame the engine loop runs; the real-time
// clock is the wall clock.
namespace UnityEngine {
  public static class Time {
    static float _time, _deltaTime, _fixedTime, _unscaledTime, _unscaledDeltaTime;
    static bool inFixedStep;

    public static float timeScale { get; set; } = 1f;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static int frameCount { get; private set; }

    public static float time => inFixedStep ? _fixedTime : _time;
    public static float deltaTime => inFixedStep ? fixedDeltaTime : _deltaTime;
    public static float fixedTime => _fixedTime;
    public static float unscaledTime => _unscaledTime;
    public static float unscaledDeltaTime => _unscaledDeltaTime;
    /// <summary>Real (wall-clock) seconds since the engine loop started, also within a frame.</summary>
    public static float realtimeSinceStartup => (float) realClock.Elapsed.TotalSeconds;
    static readonly System.Diagnostics.Stopwatch realClock = System.Diagnostics.Stopwatch.StartNew();

    internal static void advance(float step) {
      frameCount++;
      _unscaledDeltaTime = step;
      _unscaledTime += step;
      _deltaTime = step * timeScale;
      _time += _deltaTime;
    }

    internal static void stepFixed() {
      _fixedTime += fixedDeltaTime;
      inFixedStep = true;
    }

    internal static void endFixed() => inFixedStep = false;

    internal static void reset() {
      _time = _deltaTime = _fixedTime = _unscaledTime = _unscaledDeltaTime = 0;
      frameCount = 0;
      timeScale = 1;
      fixedDeltaTime = 0.02f;
      inFixedStep = false;
      realClock.Restart();
    }
  }
}
