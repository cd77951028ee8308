/*
 * Pushes a rigidbody that enters this trigger with an impulse force and an optional torque, at
 * most once per cooldown. The force direction is taken from world axes, this trigger's rotation or
 * the entering object's rotation. Body or wheel contacts also notify the play screen.
 */
using Assets.Code.Screens;
using com.beltelor.TLPLib.Logger;
using UnityEngine;
using unity_setting_handles;

namespace Assets.modules.code_events_fkr.Triggers {
  class ForceOnTrigger : MonoBehaviour {
    public bool onlyCarBody = true;
    public Vector2 force = new Vector2(0, 10);
    public ForceMode forceDirection = ForceMode.WORLD;
    public float torque = 0f;
    public float cooldown = 1f;

    /// <summary>
    /// WORLD uses force as given; TRIGGER and OBJECT rotate it by this transform or by the entering
    /// object's transform.
    /// </summary>
    public enum ForceMode { WORLD = 0, TRIGGER = 1, OBJECT = 2 }

    private float lastTrigger = float.MinValue;
    
    internal void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (Time.time - lastTrigger < cooldown) return;

      var isCarBody = collision.gameObject.layer == (int)Layers.Body;
      
      if (!onlyCarBody || isCarBody) {
        if (isCarBody || collision.gameObject.layer == (int)Layers.Wheel) {
          foreach (var screen in PlayScreen.instance) { screen.gotForce();  }
          if (PlayScreen.instance.isNone && Log.d.isWarn())
            Log.d.warn($"{nameof(ForceOnTrigger)}#{nameof(OnTriggerEnter2D)}({collision})"+
                        ": play screen is empty!");
        }
        // The cooldown starts here, before the rigidbody check, so an entry without a rigidbody
        // still blocks pushes for the cooldown period.
        lastTrigger = Time.time;
        if (collision.attachedRigidbody == null) return;

        var forceVerctor = force;
        
        if (forceDirection == ForceMode.TRIGGER ) {
          // E.g. force (0, 10) with the trigger rotated 90 degrees about z becomes (-10, 0).
          forceVerctor = transform.TransformDirection( forceVerctor);
        } else if (forceDirection == ForceMode.OBJECT )
        {
          forceVerctor = collision.gameObject.transform.TransformDirection(forceVerctor);
        }

        collision.attachedRigidbody.AddForce(forceVerctor, UnityEngine.ForceMode2D.Impulse);

        if (torque != 0f) collision.attachedRigidbody.AddTorque(torque, UnityEngine.ForceMode2D.Impulse);
      }
    }
  }
}
