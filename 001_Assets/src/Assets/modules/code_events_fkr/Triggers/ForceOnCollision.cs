/*
 * Applies an impulse force and an optional torque to what collides with this object, at most once
 * per cooldown. A wheel hit is redirected to the car body found on the wheel or among its parents,
 * and car hits also notify the play screen. With onlyCar cleared, any object with a Rigidbody2D is
 * pushed.
 */
using Assets.Code.Screens;
using com.beltelor.TLPLib.Logger;
using UnityEngine;
using unity_setting_handles;

namespace Assets.modules.code_events_fkr.Triggers {
  class ForceOnCollision : MonoBehaviour {
    public bool onlyCar = true;
    public Vector2 force = new Vector2(0, 10);
    public float torque = 0f;
    public float cooldown = 1f;

    private float lastTrigger = float.MinValue;

    internal void OnCollisionEnter2D(Collision2D collision) {
      if (!enabled) return;
      if (Time.time - lastTrigger < cooldown) return;

      if (!collision.rigidbody) return;

      var body = collision.rigidbody;
      var go = collision.gameObject;
      var isCollisionWithCar = go.layer == (int)Layers.Body;
      if (go.layer == (int)Layers.Wheel) {
        // findCarBody walks from the wheel up its parent chain, the wheel included; a wheel counts
        // only if a body-layer object is found, and that object's Rigidbody2D then takes the
        // force.
        if (!findCarBody(ref go)) return;
        body = go.GetComponent<Rigidbody2D>();
        isCollisionWithCar = true;
      }
      if (!body) return;

      if (!onlyCar || isCollisionWithCar) {
        if (isCollisionWithCar) {
          foreach (var screen in PlayScreen.instance) { screen.gotForce();  }
          if (PlayScreen.instance.isNone && Log.d.isWarn()) 
            Log.d.warn( $"{nameof(ForceOnCollision)}#{nameof(OnCollisionEnter2D)}({collision}): play screen is empty!");
          
        }
        
        // The cooldown restarts only when a force is actually applied.
        lastTrigger = Time.time;

        body.AddForce(force, ForceMode2D.Impulse);

        if (torque != 0f) body.AddTorque(torque, ForceMode2D.Impulse);
      }
    }

    private static bool findCarBody(ref GameObject go) {
      for (var t = go;
        t != null;
        t = t.transform.parent != null ? t.transform.parent.gameObject : null)
        if (t.layer == (int)Layers.Body) {
          go = t;
          return true;
        }

      return false;
    }
  }
}
