/*
 * When a collider on the body layer enters this trigger, gives the current car a timed speed
 * boost, by default only the first time.
 */
using Assets.Code;
using Assets.Code.Screens;
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;
using unity_setting_handles;

namespace Assets.modules.code_events_fkr.Triggers {
  public class CarBoostOnTrigger : MonoBehaviour, IMB_OnTriggerEnter2D {
    public bool onlyOnce = true;
    public float speedMultiplier = 1.5f;
    public float boostDuration = 2f;

    private bool triggered = false;

    public void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (onlyOnce && triggered) return;
      if (collision.gameObject.layer == (int)Layers.Body) {
        foreach (var b in PlayScreen.carInstance) {
          // triggered is set only when a car is present, so an entry while there is no car does
          // not use up the one-time boost.
          triggered = true;
          b.speedBoost(speedMultiplier, boostDuration);
        }
      }
    }
  }
}
