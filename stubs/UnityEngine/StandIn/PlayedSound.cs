// The stand-in's record of one sound an audio source was told to play (not a Unity API).
namespace UnityEngine.StandIn {
  public readonly struct PlayedSound {
    public readonly AudioSource source;
    public readonly AudioClip clip;
    public readonly float volume;
    public readonly bool loop;
    /// <summary>The audio clock time (AudioSettings.dspTime) at which it starts.</summary>
    public readonly double at;

    public PlayedSound(AudioSource source, AudioClip clip, float volume, bool loop, double at) {
      this.source = source;
      this.clip = clip;
      this.volume = volume;
      this.loop = loop;
      this.at = at;
    }

    public override string ToString() => $"{clip?.name} volume {volume}{(loop ? " looped" : "")} at {at}";
  }
}
