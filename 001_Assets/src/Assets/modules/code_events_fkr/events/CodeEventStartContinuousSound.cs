/*
 * Starts the assigned continuous sound player when the event fires, passing the optional volume if
 * it is set and otherwise using the player's plain play call.
 */
using Assets.modules.code_events.Events;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.code_events_fkr.events {
  [AddComponentMenu("")]
  public class CodeEventStartContinuousSound : CodeEvent {
    [SerializeField, NotNull] private ContinuousSoundPlayer player;
    [SerializeField, NotNull] private UnityOptionFloat volume;
    public override void onEvent() {
      if (volume.isSome) player.playWithVolume(volume.value.__unsafeGetValue);
      else player.play();
    }
  }
}
