/*
 * Marks the current car as lost whenever a collider on the body layer enters this trigger while
 * the component is enabled.
 */
using Assets.Code;
using Assets.Code.Screens;
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;
using unity_setting_handles;

namespace Assets.modules.code_events_fkr.Triggers {
  public class DieOnTrigger : MonoBehaviour, IMB_OnTriggerEnter2D {
    public void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (collision.gameObject.layer == (int)Layers.Body) {
        foreach (var b in PlayScreen.carInstance) { b.lost = true; }
      }
    }
  }
}
