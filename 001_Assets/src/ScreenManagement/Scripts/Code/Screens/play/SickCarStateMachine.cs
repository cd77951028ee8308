using Assets.Code.Cars.assets;
using UnityEngine;
using AudioSettings = Assets.modules.module_sounds.AudioSettings;

namespace Assets.Code.Screens.play {
  /// <summary>
  /// The car is sick while it has fewer hit points than it started with: it gets sick with a sound, sounds sick
  /// (a loop on the car) while it is, and heals with a sound once its hit points are back.
  /// </summary>
  public struct SickCarStateMachine {
    bool sick;
    AudioSource sickLoop;

    /// <summary>One step, each frame of play.</summary>
    public static void run(ref SickCarStateMachine machine, BaseCar car, SickCarAudioData audioData) {
      var sickNow = car.healthOpt.exists(h => h.currentHealth.value < h.startingHealth);
      if (sickNow == machine.sick) return;
      machine.sick = sickNow;

      if (!machine.sickLoop) {
        machine.sickLoop = car.body.gameObject.AddComponent<AudioSource>();
        machine.sickLoop.loop = true;
      }
      if (sickNow) {
        audioData.gotSickSound.play();
        machine.sickLoop.clip = audioData.sickAudio;
        machine.sickLoop.volume = audioData.sickVolume;
        if (AudioSettings.soundsEnabled.value) machine.sickLoop.Play();
      }
      else {
        machine.sickLoop.Stop();
        audioData.healSound.play();
      }
    }
  }
}
