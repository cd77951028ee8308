// Stand-in for UnityEngine.Audio.AudioMixer: a mixer asset that remembers the snapshot it was last sent to.
namespace UnityEngine.Audio {
  public class AudioMixer : Object {
    /// <summary>Stand-in only: the snapshot of the last TransitionTo, and the audio clock time it is reached at.</summary>
    public AudioMixerSnapshot currentSnapshot { get; internal set; }
    public double snapshotReachedAt { get; internal set; }
  }
}
