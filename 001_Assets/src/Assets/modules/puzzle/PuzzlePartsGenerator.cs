using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.modules.puzzle {
  /// <summary>
  /// Cuts a picture into columns x rows jigsaw parts. Every inner edge gets one of the designer's polylines, its knob
  /// pointing into one of the two parts it joins, both drawn from the random generator; the picture's border stays
  /// straight. A part's meshes are in its own space: its cell's bottom-left corner is the origin and the cell is
  /// <c>squareEdge</c> (the puzzle zone's height over the rows) wide and high.
  /// </summary>
  public class PuzzlePartsGenerator {
    readonly int columns, rows;
    readonly float squareEdge;
    /// <summary>[x, y]: the edge on the left of part (x, y), as (along the edge upwards, out of it to the right).</summary>
    readonly Vector2[,][] verticalEdges;
    /// <summary>[x, y]: the edge under part (x, y), as (along the edge to the right, out of it upwards).</summary>
    readonly Vector2[,][] horizontalEdges;

    public PuzzlePartsGenerator(
      Rng rng, int columns, int rows, float puzzleZoneHeight, PuzzlePolylinesBinding polylines
    ) {
      this.columns = columns;
      this.rows = rows;
      squareEdge = puzzleZoneHeight / rows;
      verticalEdges = new Vector2[columns + 1, rows][];
      horizontalEdges = new Vector2[columns, rows + 1][];
      for (var x = 0; x < columns; x++) {
        for (var y = 0; y < rows; y++) {
          verticalEdges[x, y] = x == 0 ? new Vector2[0] : randomEdge(polylines, ref rng);
          horizontalEdges[x, y] = y == 0 ? new Vector2[0] : randomEdge(polylines, ref rng);
        }
      }
      for (var y = 0; y < rows; y++) verticalEdges[columns, y] = new Vector2[0];
      for (var x = 0; x < columns; x++) horizontalEdges[x, rows] = new Vector2[0];
    }

    /// <summary>The inner points of a polyline (the ends are the parts' corners), its knob turned to either side.</summary>
    static Vector2[] randomEdge(PuzzlePolylinesBinding polylines, ref Rng rng) {
      var shapes = polylines.polylines;
      var shape = shapes[rng.nextIntInRange(new Range(0, shapes.Length - 1), ref rng)];
      var side = rng.nextBool(ref rng) ? 1 : -1;
      return shape.points.Where(p => p.x > 0 && p.x < 1).Select(p => new Vector2(p.x, p.y * side)).ToArray();
    }

    bool contains(int x, int y) => x >= 0 && x < columns && y >= 0 && y < rows;

    /// <summary>The outline of part (x, y) in cell units, counter-clockwise from its bottom-left corner.</summary>
    List<Vector2> outline(int x, int y) {
      var points = new List<Vector2> { Vector2.zero };
      points.AddRange(horizontalEdges[x, y].Select(p => new Vector2(p.x, p.y)));
      points.Add(new Vector2(1, 0));
      points.AddRange(verticalEdges[x + 1, y].Select(p => new Vector2(1 + p.y, p.x)));
      points.Add(Vector2.one);
      points.AddRange(horizontalEdges[x, y + 1].Reverse().Select(p => new Vector2(p.x, 1 + p.y)));
      points.Add(new Vector2(0, 1));
      points.AddRange(verticalEdges[x, y].Reverse().Select(p => new Vector2(p.y, p.x)));
      return points;
    }

    /// <summary>The part's shape, filled, showing its piece of the picture.</summary>
    public Option<Mesh> getPartInset(int x, int y) {
      if (!contains(x, y)) return F.none<Mesh>();
      var points = outline(x, y);
      return F.some(new Mesh {
        vertices = points.Select(p => (Vector3) (p * squareEdge)).ToArray(),
        uv = points.Select(p => new Vector2((x + p.x) / columns, (y + p.y) / rows)).ToArray(),
        triangles = triangulate(points)
      });
    }

    /// <summary>A band along the part's outline, <paramref name="contourSize"/> of the part's edge wide.</summary>
    public Option<Mesh> getPartContour(int x, int y, Percentage contourSize) {
      if (!contains(x, y)) return F.none<Mesh>();
      var points = outline(x, y);
      var halfWidth = contourSize.value / 2;
      var count = points.Count;
      var vertices = new Vector3[count * 2];
      var triangles = new List<int>();
      for (var i = 0; i < count; i++) {
        Vector2 prev = points[(i + count - 1) % count], p = points[i], next = points[(i + 1) % count];
        var normal = (outward(prev, p) + outward(p, next)).normalized;
        vertices[i * 2] = (p + normal * halfWidth) * squareEdge;
        vertices[i * 2 + 1] = (p - normal * halfWidth) * squareEdge;
        int outer = i * 2, inner = outer + 1, nextOuter = (i + 1) % count * 2, nextInner = nextOuter + 1;
        triangles.AddRange(new[] { outer, inner, nextOuter, nextOuter, inner, nextInner });
      }
      return F.some(new Mesh { vertices = vertices, triangles = triangles.ToArray() });
    }

    /// <summary>The outward normal of a counter-clockwise outline's edge.</summary>
    static Vector2 outward(Vector2 from, Vector2 to) {
      var d = (to - from).normalized;
      return new Vector2(d.y, -d.x);
    }

    static float cross(Vector2 a, Vector2 b, Vector2 c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);

    /// <summary>Ear clipping of a counter-clockwise outline; the triangles come out clockwise, as the engine draws
    /// front faces.</summary>
    static int[] triangulate(List<Vector2> points) {
      var left = Enumerable.Range(0, points.Count).ToList();
      var triangles = new List<int>();
      while (left.Count > 3) {
        var clipped = false;
        for (var i = 0; i < left.Count && !clipped; i++) {
          int a = left[(i + left.Count - 1) % left.Count], b = left[i], c = left[(i + 1) % left.Count];
          if (cross(points[a], points[b], points[c]) <= 0) continue;
          var holdsAnother = left.Any(j =>
            points[j] != points[a] && points[j] != points[b] && points[j] != points[c]
            && cross(points[a], points[b], points[j]) >= 0 && cross(points[b], points[c], points[j]) >= 0
            && cross(points[c], points[a], points[j]) >= 0
          );
          if (holdsAnother) continue;
          triangles.AddRange(new[] { a, c, b });
          left.RemoveAt(i);
          clipped = true;
        }
        if (!clipped) break;
      }
      if (left.Count == 3) triangles.AddRange(new[] { left[0], left[2], left[1] });
      return triangles.ToArray();
    }
  }
}
