/*
 * Turns the first pointer press on this object into a pop: the collider switches off, the popped
 * future completes and the serialized events fire.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.MiniGames {
  public class Balloon : MonoBehaviour, IPointerDownHandler {
    [SerializeField, NotNull] Collider2D collider;
    readonly Promise<Unit> _popped;
    public readonly Future<Unit> popped;

    Balloon() {
      eventsWhenPopped = CodeEvent.empty;
      popped = Future.async(out _popped);
    }

    [SerializeField, NotNull, CreateDerived] CodeEvent[] eventsWhenPopped;

    public void OnPointerDown(PointerEventData eventData) {
      // Presses after the pop return here because the future is already completed.
      if (popped.isCompleted) return;
      collider.enabled = false;
      _popped.complete(F.unit);
      eventsWhenPopped.invoke();
    }
  }
}
