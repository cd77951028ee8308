/*
 * Adds a configured signed amount to one of the play screen's collectible counters when the event
 * fires, never letting the count drop below zero. For coins it also asks the play screen to show a
 * collect animation at this object's position.
 */
using Assets.Code.Screens;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Functional;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using UnityEngine;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.events {
  [AddComponentMenu("")]
  public class CodeEventGetCollectible : CodeEvent, IMB_Awake {
    [SerializeField] PlayScreen.Collectible collectible;
    [SerializeField] int valueToAdd;

    /// <summary>
    /// This is assigned only in the play-screen callback, so onEvent expects initialization to have
    /// happened first.
    /// </summary>
    IRxRef<uint> countable;
    Option<PlayScreen.Init.LevelInit> playScreenOpt = Option<PlayScreen.Init.LevelInit>.None;

    public void Awake() {
      PlayScreen.onPlayScreenInitialized(playScreen => {
        countable = playScreen.getCollectibleRx(collectible);
        playScreenOpt = playScreen.some();
      });
    }

    public override void onEvent() {
      if (collectible == PlayScreen.Collectible.COINS) {
        foreach (var playScreen in playScreenOpt) {
          // toUIntClamped turns the signed amount into an unsigned one for the animation.
          playScreen.tryShowCoinCollectedAnimation(valueToAdd.toUIntClamped(), gameObject.transform.position);
        }
      }
      // The sum is done in int so that a negative amount can go below zero. For example, count 3
      // with valueToAdd -5 gives -2, which is stored as 0.
      var newCount = (int) countable.value + valueToAdd;
      countable.value = (uint) (newCount > 0 ? newCount : 0);
    }
  }
}
