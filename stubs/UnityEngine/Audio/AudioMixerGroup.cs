// Stand-in for UnityEngine.Audio.AudioMixerGroup: a group of a mixer that sources send their output to.
namespace UnityEngine.Audio {
  public class AudioMixerGroup : Object {
    /// <summary>Stand-in only: Unity makes groups in the editor.</summary>
    public AudioMixerGroup(AudioMixer audioMixer, string name) {
      this.audioMixer = audioMixer;
      this.name = name;
    }

    public AudioMixer audioMixer { get; }
  }
}
