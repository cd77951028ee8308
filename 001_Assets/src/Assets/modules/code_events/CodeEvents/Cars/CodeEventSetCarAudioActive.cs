/*
 * Starts or stops the player car's audio, depending on the active flag. Nothing happens unless the
 * current car exists, is a player car and has an audio player.
 */
using Assets.Code;
using Assets.Code.Cars.assets;
using Assets.Code.Screens;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.CodeEvents {

  [AddComponentMenu("")]
  public class CodeEventSetCarAudioActive : CodeEvent {
    [SerializeField] bool active;

    static Option<BaseCar> carOpt => PlayScreen.carInstance;

    public override void onEvent() {
      var maybes = carOpt.flatMap(
        car => car.maybePlayerCar.flatMap(pc => pc.maybeCarAudioPlayer)
      );

      CarAudioPlayer player;
      // valueOut succeeds only when every step of the chain has a value.
      if (maybes.valueOut(out player)) {
        if (active) player.playAudio();
        else player.stopAudio();
      }
    }

  }

}
