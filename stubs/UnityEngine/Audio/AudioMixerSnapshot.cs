// Stand-in for UnityEngine.Audio.AudioMixerSnapshot: a stored mixer state; TransitionTo makes it its mixer's.
namespace UnityEngine.Audio {
  public class AudioMixerSnapshot : Object {
    /// <summary>Stand-in only: Unity makes snapshots in the editor.</summary>
    public AudioMixerSnapshot(AudioMixer audioMixer, string name) {
      this.audioMixer = audioMixer;
      this.name = name;
    }

    public AudioMixer audioMixer { get; }

    public void TransitionTo(float timeToReach) {
      audioMixer.currentSnapshot = this;
      audioMixer.snapshotReachedAt = AudioSettings.dspTime + timeToReach;
    }
  }
}
