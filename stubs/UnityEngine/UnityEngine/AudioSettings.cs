// Stand-in for UnityEngine.AudioSettings: the audio clock.
namespace UnityEngine {
  public static class AudioSettings {
    /// <summary>Seconds on the audio clock, which runs on the engine stand-in's frames and ignores Time.timeScale.</summary>
    public static double dspTime => Time.unscaledTime;
  }
}
