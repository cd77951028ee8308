/*
 * When a body or wheel collider enters this trigger, enables every MonoBehaviour on the assigned
 * behaviour's GameObject, at most once per cooldown period.
 */
using com.beltelor.TLPLib.Logger;
using UnityEngine;
using unity_setting_handles;

namespace Assets.modules.code_events_fkr.Triggers {
  public class EnableOnTrigger : MonoBehaviour {
    public float cooldown = 1f;
    public MonoBehaviour behaviour = null;

    /// <summary>
    /// Starting at float.MinValue lets the first cooldown check pass; e.g. with cooldown 1, entries
    /// at 5.0 and 5.6 s fire once, and an entry at 6.0 s fires again.
    /// </summary>
    private float lastTrigger = float.MinValue;

    internal void Start() {
      if (behaviour == null) {
        if (Log.d.isInfo()) Log.d.info("Behaviour not assigned: " + name);
        Destroy(this);
      }
    }
    internal void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (Time.time - lastTrigger < cooldown) return;

      if (collision.gameObject.layer == (int)Layers.Body || collision.gameObject.layer == (int)Layers.Wheel) {
        lastTrigger = Time.time;
        var comps = behaviour.GetComponents<MonoBehaviour>();
        foreach (var b in comps) {
          b.enabled = true;
        }
      }
    }
  }
}
