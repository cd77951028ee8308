/*
 * Hole is a target that fires inspector-configured event lists when told a shape was dropped into
 * it correctly or incorrectly. HoleAndShape pairs a Shape with a Hole and tests whether a position
 * lies close enough to that hole.
 */
using System;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using static Assets.modules.code_events.Events.CodeEventExts;

namespace Assets.Code.MiniGames {
  public class Hole : MonoBehaviour, IMB_Awake {
    /// <summary>
    /// Cached in Awake and null until then, so callers such as isNear need Awake to have run first.
    /// </summary>
    public new Transform transform { get; private set; }
    [SerializeField, NotNull, CreateDerived] CodeEvent[] _onShapeMatchedIntoSlot = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] _onShapeMismatchedIntoSlot = CodeEvent.empty;
    
    public void Awake() { 
      transform = base.transform;
    }

    public void onShapeMatchedIntoSlot() => _onShapeMatchedIntoSlot.invoke();
    public void onShapeMismatchedIntoSlot() => _onShapeMismatchedIntoSlot.invoke();

  }
  
  [Serializable]
  public sealed class HoleAndShape {
    [SerializeField] Shape _shape;
    [SerializeField] Hole _hole;

    public HoleAndShape() {}

    public HoleAndShape(Shape shape, Hole hole) {
      _shape = shape;
      _hole = hole;
    }

    public Shape shape => _shape;
    public Hole hole => _hole;    

    /// <summary>
    /// A strict comparison: with the hole at (0,0,0) and a position at (3,4,0) the distance is 5,
    /// so tolerance 5 gives false and tolerance 6 gives true.
    /// </summary>
    public bool isNear(Vector3 currentPosition, float tolerance) {
      var distance = System.Math.Abs((currentPosition - hole.transform.position).magnitude);
      return distance < tolerance;
    }
  }
}
