/*
 * Sets the current car's gravity scale to the configured value when the event fires, and does
 * nothing if no car instance exists.
 */
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Reactive;
using Assets.modules.code_events.Events;
using UnityEngine;
using static Assets.Code.Screens.PlayScreen;

namespace Assets.Code.events {
  [AddComponentMenu("")]
  public class CodeEventCarGravityScale : CodeEvent {
    [SerializeField] float gravityScale;

    public override void onEvent() {
      foreach (var car in carInstance) car.setGravityScale(gravityScale);
    }
  }
}
