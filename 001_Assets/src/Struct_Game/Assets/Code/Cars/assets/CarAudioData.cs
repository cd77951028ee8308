/*
 * CarAudioDataSO stores the engine loop clip, an optional start-engine sound, a start delay and
 * volume and pitch tuning; CarAudioPlayer applies it to one car. The player adds its own looping
 * AudioSource to the car, routes it to the given mixer group and starts it; everyFrame, given
 * whether the car is going forward, recomputes pitch and volume. forcedPitch and forcedMaxVolume,
 * when set, override the data values.
 */
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.unity_serialization;
using AdvancedInspector;
using com.beltelor.TLPLib;
using com.beltelor.TLPLib.Components.Interfaces;
using System;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using Assets.modules.module_sounds;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;
using AudioSettings = Assets.modules.module_sounds.AudioSettings;

namespace Assets.Code.Cars.assets {
  [CreateAssetMenu(menuName = "Game/Audio Data/Car")]
  public class CarAudioDataSO : ScriptableObject {
    [Serializable]
    public class OnlyOnTouch {
      [SerializeField] float _touchFadeSpeed = 1;
      public float touchFadeSpeed => _touchFadeSpeed;
    }

    [Serializable]
    class OnlyOnTouchOption : UnityOption<OnlyOnTouch> { }

    [SerializeField, NotNull] SoundInfoOption _startEngine;
    [SerializeField, NotNull] AudioClip _audioClip;

    /// <summary>
    /// When set, a wheeled car's engine loop fades in only while a wheel touches a collider; see
    /// amv.
    /// </summary>
    [SerializeField, Help(HelpType.Information, "Only play this sound if player is pressing gas.")] 
    OnlyOnTouchOption _onlyOnTouch;

    [SerializeField] float _audioDelay;

    public Option<OnlyOnTouch> onlyOnTouch => _onlyOnTouch;
    public SoundInfoOption startEngine => _startEngine;
    public AudioClip audioClip => _audioClip;
    public float audioDelay => _audioDelay;

    [SerializeField] float _volume = 1;
    public float volume => _volume;

    [SerializeField] float _initialPitch = 0.8f;
    public float initialPitch => _initialPitch;

    [SerializeField] float _speedPitch = 0.05f;
    public float speedPitch => _speedPitch;

    [SerializeField] float _maxPitch = 3;
    public float maxPitch => _maxPitch;
  }

  public class CarAudioPlayer {
    public readonly CarAudioDataSO data;
    readonly BaseCar car;
    readonly AudioSource audio;
    [PublicAPI] public Option<float> forcedMaxVolume = Option<float>.None;
    [PublicAPI] public Option<float> forcedPitch = Option<float>.None;

    bool goForward;

    SoundInfo.AudioOperations startEngineAudio;

    public CarAudioPlayer(BaseCar car, AudioMixerGroup carAudioGroup, CarAudioDataSO data) {
      this.car = car;
      this.data = data;
      this.audio = car.gameObject.AddComponent<AudioSource>();
      audio.clip = data.audioClip;
      audio.loop = true;
      audio.outputAudioMixerGroup = carAudioGroup;
      recalculateVolumeAndPitch();
      playAudio();
    }

    public void everyFrame(bool goForward) {
      this.goForward = goForward;
      recalculateVolumeAndPitch();
    }

    public void changeAudioClip(AudioClip clip, bool forceRestart = true) {
      var oldClip = audio.clip;
      audio.clip = clip;
      // Passing the same clip with forceRestart false keeps the current playback running.
      if (oldClip != clip || forceRestart) audio.Play();
      recalculateVolumeAndPitch();
    }

    void recalculateVolumeAndPitch() {
      if (!car) return;
      // Example: initial 0.8, speedPitch 0.05 and speed 20 give 1.8; speed 60 would give 3.8,
      // capped at maxPitch 3. Without goForward the pitch stays at initialPitch.
      audio.pitch = forcedPitch.isSome
        ? forcedPitch.__unsafeGetValue
        : Math.Min(
            data.initialPitch + (goForward ? car.body.velocity.magnitude * data.speedPitch : 0),
            data.maxPitch
          );
      audio.volume = amv();
    }

    public void stopAudio() {
      startEngineAudio.stop();
      audio.Stop();
    }

    public void playAudio() {
      if (!audio) return;
      if (
        AudioSettings.soundsEnabled.value
        && data.startEngine.value.valueOut(out var info)
      ) {
        startEngineAudio = info.play(audio.outputAudioMixerGroup);
      }
      // The loop is scheduled audioDelay seconds ahead on the DSP clock, while the start-engine
      // sound begins at once.
      audio.PlayScheduled(UnityEngine.AudioSettings.dspTime + data.audioDelay);
    }

    float amv() {
      var maxVolume = forcedMaxVolume.isSome 
        ? forcedMaxVolume.__unsafeGetValue 
        : data.volume;
      // Sounds off gives silence, whatever the forced maximum.
      if (!AudioSettings.soundsEnabled.value) {
        return 0;
      }
      else if (
        data.onlyOnTouch.isSome
        && car is BaseCarWithWheels wheelsCar
      ) {
        var onlyOnTouch = data.onlyOnTouch.__unsafeGetValue;
        var ready = 0f;

        // A layer mask of -1 includes all layers, so touching any collider counts.
        var leftTouch = wheelsCar.leftWheel.IsTouchingLayers(-1);
        var rightTouch = wheelsCar.rightWheel.IsTouchingLayers(-1);
        if (leftTouch || rightTouch) {
          ready = maxVolume;
        }

        // Eases from the current volume toward the target; e.g. fade speed 1, a 0.02 s frame,
        // current volume 0 and maximum 1 give 0.02 this frame.
        return Mathf.Lerp(audio.volume, ready, Time.deltaTime * onlyOnTouch.touchFadeSpeed);
      }
      else {
        return maxVolume;
      }
    }
  }
}
