/*
 * Turns an assigned GameObject on or off, as the enable flag says, when a collider on the body or
 * wheel layer enters this 2D trigger.
 */
using com.beltelor.TLPLib.Logger;
using UnityEngine;
using unity_setting_handles;

namespace Assets.modules.code_events.Triggers {
  public class DisableEnableGOOnTrigger : MonoBehaviour {
    public GameObject go = null;
    public bool enable = false;

    internal void Start() {
      if (go == null) {
        if (Log.d.isInfo()) Log.d.info("GameObject not assigned: "+ name);
        Destroy(this);
      }
    }

    internal void OnTriggerEnter2D(Collider2D collision) {
      // Unity sends trigger callbacks to disabled components too, so this check is what makes
      // disabling the component stop it.
      if (!enabled) return;
      if (collision.gameObject == null) return;
      if (collision.gameObject.layer == (int)Layers.Body || collision.gameObject.layer == (int)Layers.Wheel) {
        if (go != null) go.SetActive(enable);
      }
    }
  }
}
