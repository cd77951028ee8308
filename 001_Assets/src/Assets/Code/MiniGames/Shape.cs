/*
 * Shape is a draggable-shape component whose five public methods each fire their own
 * inspector-configured event list, for drag start, matched drop, mismatched drop, drop off any
 * slot and return to the start position. The caller decides which method to call.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using static Assets.modules.code_events.Events.CodeEventExts;

namespace Assets.Code.MiniGames {
  public class Shape : MonoBehaviour, IMB_Awake {
    /// <summary>
    /// Cached in Awake and null before it runs.
    /// </summary>
    public new Transform transform { get; private set; }
    [SerializeField, NotNull, CreateDerived] 
    CodeEvent[] _onShapeDragStarted = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] 
    CodeEvent[] _onShapeMatchedIntoSlot = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] 
    CodeEvent[] _onShapeMismatchedIntoSlot = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] 
    CodeEvent[] _onShapeDragEndedNotOnASlot = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] 
    CodeEvent[] _onShapeReturnedToStartPosition = CodeEvent.empty;

    public void Awake() { 
      transform = base.transform;
    }

    public void onShapeDragStarted() => _onShapeDragStarted.invoke();
    public void onShapeMatchedIntoSlot() => _onShapeMatchedIntoSlot.invoke();
    public void onShapeMismatchedIntoSlot() => _onShapeMismatchedIntoSlot.invoke();
    public void onShapeDragEndedNotOnASlot() => _onShapeDragEndedNotOnASlot.invoke();
    public void onShapeReturnedToStartPosition() => _onShapeReturnedToStartPosition.invoke();
  }
}
