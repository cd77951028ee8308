using System;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.puzzle {
  /// <summary>
  /// The shapes of the edges between two puzzle parts, drawn by the designer. Each polyline goes from (0, 0) to
  /// (1, 0) along an edge one unit long; y is how far a point stands out of the edge, towards the neighbouring part
  /// (the knob). Every inner edge of a puzzle takes one of these, pointing its knob into either part.
  /// </summary>
  public class PuzzlePolylinesBinding : MonoBehaviour {
    [Serializable]
    public class Polyline {
      [SerializeField, NotNull] Vector2[] _points = new Vector2[0];
      public Vector2[] points => _points;
    }

    [SerializeField, NotNull, NonEmpty] Polyline[] _polylines = new Polyline[0];
    public Polyline[] polylines => _polylines;
  }
}
