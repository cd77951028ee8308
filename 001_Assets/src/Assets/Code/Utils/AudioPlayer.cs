// The game's AudioPlayer, beside its Audio: plays sounds on audio sources of its own hidden object, a free source
// for each sound (another is added when all are playing).
using System.Linq;
using UnityEngine;

namespace Assets.Code.Utils {
  public static class AudioPlayer {
    static GameObject holder;

    public static void play(Audio audio) {
      if (audio.clip == null) return;
      if (holder == null) {
        holder = new GameObject("AudioPlayer");
        Object.DontDestroyOnLoad(holder);
      }
      var source = holder.GetComponents<AudioSource>().FirstOrDefault(s => !s.isPlaying) ?? holder.AddComponent<AudioSource>();
      source.clip = audio.clip;
      source.volume = audio.volume;
      source.Play();
    }
  }
}
