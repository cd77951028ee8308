// Stand-in for UnityEngine.AudioSource: holds what it is told and keeps the playback position on the audio clock
// (AudioSettings.dspTime), so a source that does not loop stops playing when its clip has run out. Each Play and
// PlayScheduled is recorded in StandIn.PlayedSounds. Nothing is heard.
using UnityEngine.Audio;
using UnityEngine.StandIn;

namespace UnityEngine {
  public sealed class AudioSource : Behaviour {
    AudioClip _clip;
    float _volume = 1, _pitch = 1;
    bool started;
    // Playback position = startPosition + (dspTime - startDsp) * pitch, once dspTime has reached startDsp.
    double startDsp, startPosition;

    public AudioMixerGroup outputAudioMixerGroup { get; set; }
    public bool loop { get; set; }
    public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }

    /// <summary>Setting another clip stops the source.</summary>
    public AudioClip clip {
      get => _clip;
      set {
        if (_clip != value) started = false;
        _clip = value;
      }
    }

    public float pitch {
      get => _pitch;
      set {
        if (started && AudioSettings.dspTime > startDsp) {
          startPosition = position();
          startDsp = AudioSettings.dspTime;
        }
        _pitch = value;
      }
    }

    /// <summary>True from Play (or PlayScheduled, also while waiting) until Stop or, when not looping, the clip's end.</summary>
    public bool isPlaying => started && _clip != null && (loop || position() < _clip.length);

    /// <summary>Seconds into the clip.</summary>
    public float time {
      get {
        if (!isPlaying) return 0;
        var p = position();
        return (float) (loop && _clip.length > 0 ? p % _clip.length : p);
      }
    }

    double position() => startPosition + System.Math.Max(0, AudioSettings.dspTime - startDsp) * _pitch;

    public void Play() => PlayScheduled(AudioSettings.dspTime);

    public void PlayScheduled(double time) {
      if (!isActiveAndEnabled) {
        Debug.LogWarning("Can not play a disabled audio source");
        return;
      }
      started = true;
      startDsp = System.Math.Max(time, AudioSettings.dspTime);
      startPosition = 0;
      PlayedSounds.all.Add(new PlayedSound(this, _clip, _volume, loop, startDsp));
    }

    public void Stop() => started = false;
  }
}
