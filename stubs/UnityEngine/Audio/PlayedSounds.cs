// The stand-in's own record of what audio sources were told to play (not a Unity API): nothing is heard, so the
// host and the tests read this. EngineLoop.reset() clears it.
using System.Collections.Generic;

namespace UnityEngine.StandIn {
  public static class PlayedSounds {
    public static readonly List<PlayedSound> all = new List<PlayedSound>();
  }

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
