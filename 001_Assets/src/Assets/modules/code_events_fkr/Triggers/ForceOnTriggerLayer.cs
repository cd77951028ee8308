/*
 * Pushes whatever enters this trigger on a layer in layerMask with an impulse force and an
 * optional torque, at most once per cooldown; body or wheel entries also notify the play screen.
 */
using Assets.Code.Screens;
using com.beltelor.TLPLib.Logger;
using UnityEngine;
using unity_setting_handles;

namespace Assets.modules.code_events_fkr.Triggers {
  public class ForceOnTriggerLayer : MonoBehaviour {
    public LayerMask layerMask;
    public Vector2 force = new Vector2(0, 10);
    public float torque = 0f;
    public float cooldown = 1f;

    private float lastTrigger = float.MinValue;

    internal void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (Time.time - lastTrigger < cooldown) return;

      var layer = collision.gameObject.layer;
      // Layer n matches when bit n is set in the mask; e.g. layer 8 tests bit value 256.
      if (((1 << layer) & layerMask) != 0) {
        if (layer == (int)Layers.Body || layer == (int)Layers.Wheel) {
          foreach (var screen in PlayScreen.instance) { screen.gotForce();  }
          if (PlayScreen.instance.isNone && Log.d.isWarn())
            Log.d.warn($"{nameof(ForceOnTriggerLayer)}#{nameof(OnTriggerEnter2D)}({collision})" +
                        ": play screen is empty!");
        }
        // The cooldown restarts only for entries that match the mask.
        lastTrigger = Time.time;
        collision.attachedRigidbody.AddForce(force, UnityEngine.ForceMode2D.Impulse);

        if (torque != 0f) collision.attachedRigidbody.AddTorque(torque, UnityEngine.ForceMode2D.Impulse);
      }
    }
  }
}
