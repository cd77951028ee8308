using System.Collections.Immutable;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// The revive points along a level, left to right: they cut the level into segments, and a lost car is brought
  /// back to the start of the segment it reached.
  /// </summary>
  public class CarPathProgressManager {
    public struct ValidatedInput {
      public readonly ImmutableArray<Vector2> points;

      ValidatedInput(ImmutableArray<Vector2> points) { this.points = points; }

      /// <summary>The points, or what is wrong with them: there must be some, each right of the one before.</summary>
      public static Either<string, ValidatedInput> create(ImmutableArray<Vector2> points) {
        if (points.IsDefaultOrEmpty) return "There are no revive points";
        for (var i = 1; i < points.Length; i++) {
          if (points[i].x <= points[i - 1].x)
            return $"Revive point {i} {points[i]} is not right of revive point {i - 1} {points[i - 1]}";
        }
        return new ValidatedInput(points);
      }
    }

    readonly ImmutableArray<Vector2> points;

    public CarPathProgressManager(ValidatedInput input) { points = input.points; }

    /// <summary>
    /// The last point the car has passed (the first point while the car has passed none); with
    /// <paramref name="inPreviousSegment"/>, the one before it.
    /// </summary>
    public Vector2 getClosestSegmentEnd(Vector2 carPosition, bool inPreviousSegment) {
      var idx = 0;
      while (idx + 1 < points.Length && points[idx + 1].x <= carPosition.x) idx++;
      if (inPreviousSegment && idx > 0) idx--;
      return points[idx];
    }
  }
}
