// Stand-in for UnityEngine.AudioClip: a named sound of a given length; no samples are kept.
namespace UnityEngine {
  public sealed class AudioClip : Object {
    AudioClip() { }

    public int samples { get; private set; }
    public int channels { get; private set; }
    public int frequency { get; private set; }
    /// <summary>Seconds: samples / frequency.</summary>
    public float length => frequency == 0 ? 0 : (float) samples / frequency;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
      new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
  }
}
