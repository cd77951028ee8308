/*
 * Plays the assigned sound at the chosen volume when the event fires, either kept across all
 * scenes or tied to the scene this GameObject is in.
 */
using Assets.modules.code_events.Events;
using Assets.modules.module_sounds;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.code_events_fkr.events {
  [AddComponentMenu("")]
  public class CodeEventPlaySound : CodeEvent {
    [SerializeField, NotNull] private SoundInfo sound;
    [SerializeField, Range(0, 1)] private float volume = 1;
    [SerializeField] private bool keepPlayingBetweenScenes;
    public override void onEvent() => sound.play(
      keepPlayingBetweenScenes
        ? SoundInfo.PlayIn.allScenes
        : SoundInfo.PlayIn.given(gameObject.scene),
      volume, null
    );
  }
}
