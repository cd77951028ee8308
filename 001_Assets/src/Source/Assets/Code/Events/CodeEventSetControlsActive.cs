/*
 * When the event fires, applies the three configured flags to the play screen's go, tilt and
 * action controls. It does nothing if no play screen instance exists.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Functional;
using Assets.modules.code_events.Events;
using UnityEngine;
using static Assets.Code.Screens.PlayScreen;

namespace Assets.Code.events {
  [AddComponentMenu("")]
  public class CodeEventSetControlsActive : CodeEvent {
    [SerializeField] bool goEnabled, tiltEnabled, actionsEnabled;

    public override void onEvent() {
      foreach (var playScreen in instance) {
        playScreen.setControlsActive(goEnabled, tiltEnabled, actionsEnabled);
      }
    }
  }
}
