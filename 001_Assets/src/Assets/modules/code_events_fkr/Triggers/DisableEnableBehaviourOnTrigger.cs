/*
 * Enables or disables an assigned Behaviour, as the enable flag says, when a body or wheel layer
 * collider enters this trigger; optional debug logs record each entry and the state change.
 */
using com.beltelor.TLPLib.Logger;
using UnityEngine;
using unity_setting_handles;

namespace Assets.modules.code_events_fkr.Triggers {
  public class DisableEnableBehaviourOnTrigger : MonoBehaviour {
    public Behaviour behaviour = null;
    public bool enable = false;
    public bool logDebugStatements = false;

    internal void Start() {
      if (behaviour == null) {
        if (Log.d.isInfo()) Log.d.info("Behaviour not assigned: " + name);
        // With no Behaviour assigned, the component destroys itself at start and so stops reacting
        // to triggers.
        Destroy(this);
      }
    }

    internal void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (logDebugStatements && Log.d.isDebug()) Log.d.debug( $"{name}: TriggerEnter2D({collision}");
      if (behaviour == null) return;
      if (collision.gameObject.layer == (int)Layers.Body || collision.gameObject.layer == (int)Layers.Wheel) {
        if (logDebugStatements && Log.d.isDebug()) Log.d.debug($"{name}: {behaviour} enabled = {behaviour.enabled} -> {enable}");
        behaviour.enabled = enable;
      }
    }
  }
}
