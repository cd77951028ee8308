/*
 * When a collider on the body layer enters this trigger, runs the configured code events, then the
 * code events that receive the colliding GameObject, then the UnityEvent, by default only once.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using unity_setting_handles;

namespace Assets.modules.code_events_fkr.Triggers {
  public class UnityEventOnTrigger : MonoBehaviour, IMB_OnTriggerEnter2D {
    [SerializeField] private bool onlyOnce = true;
    [SerializeField, NotNull, AdvancedInspector.CreateDerived]
    private CodeEvent[] codeEvents = CodeEvent.empty;
    [SerializeField, NotNull, AdvancedInspector.CreateDerived]
    private CodeEventGameObject[] codeEventCollision = CodeEventGameObject.empty;
    /// <summary>
    /// FormerlySerializedAs loads data saved under the name onTrigger into this field.
    /// </summary>
    [SerializeField, FormerlySerializedAs("onTrigger")]
    private UnityEvent unityEvent;
    private bool triggered;

    public void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      // The early exit depends only on unityEvent and codeEvents.
      if (unityEvent == null && !codeEvents.isSet()) return;
      if (onlyOnce && triggered) return;
      if (collision.gameObject.layer == (int)Layers.Body) {
        triggered = true;
        codeEvents.invoke();
        codeEventCollision.invoke(collision.gameObject);
        unityEvent?.Invoke();
      }
    }
  }
}
