/*
 * Rebuilds a set of Ferr2D path terrains so each traces a given list of points, used as background
 * strips. Awake creates one dirty flag per terrain, all false, and setDirty raises every flag.
 * regenerateBackgrounds then rebuilds one dirty terrain per call, or every terrain when forced.
 * Each rebuild pads the path at both ends and splits long gaps into evenly spaced vertices before
 * building the mesh.
 */
using System.Linq;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using com.beltelor.TLPLib.Components.Interfaces;

namespace Assets.Code.Endless {
  public class BlockLevelBackgroundTerrains : MonoBehaviour, IMB_Awake {
    [SerializeField, NotNull] Ferr2DT_PathTerrain[] backgroundTerrains;
    [SerializeField] float lastPartOffset = 100;
    [SerializeField] float fillY = 300;
    bool[] dirty;

    public void Awake() {
      dirty = backgroundTerrains.map(_ => false);
    }

    public void setDirty() {
      for (int i = 0; i < dirty.Length; i++) {
        dirty[i] = true;
      }
    }

    /// <summary>
    /// Without force, this rebuilds only the first dirty terrain and returns true, so the caller
    /// can spread the work over several calls until it gets false. With force, every terrain is
    /// rebuilt and false is returned.
    /// </summary>
    public bool regenerateBackgrounds(List<Vector3> points, Vector2 carPos, bool force) {
      for (var i = 0; i < dirty.Length; i++) {
        if (dirty[i] || force) {
          dirty[i] = false;
          generateBackground(points, carPos, backgroundTerrains[i]);
          if (!force) return true;
        }
      }
      return false;
    }

    void generateBackground(List<Vector3> points, Vector2 carPos, Ferr2DT_PathTerrain backgroundTerrain) {
      if (points.Count < 1) return;

      var verts = backgroundTerrain.Path.pathVerts;
      verts.Clear();

      for (int i = 0; i < points.Count; i++) {
        var point = points[i];
        if (i == 0) {
          // Prepends two flat lead-in vertices. With lastPartOffset 100 and a first point at x=0,
          // they land at x=-200 and then x=-100.
          for (var j = 2; j >= 1; j--) {
            verts.Add(point - new Vector3(lastPartOffset * j, 0, 0));
          }
        }

        addVert(point, ref verts);

        if (i == points.Count - 1) {
          for (var j = 1; j <= 2; j++) {
            verts.Add(point + new Vector3(lastPartOffset * j, 0, 0));
          }
        }
      }

      // The fill edge follows the car's height, e.g. a car at y=50 with fillY 300 gives -250.
      backgroundTerrain.fillY = carPos.y - fillY;
      backgroundTerrain.Build(false);
    }

    void addVert(Vector2 vert, ref List<Vector2> v) {
      if (v.Count == 0) v.Add(vert);
      else {
        var lastVert = v.Last();
        var diff = Vector2.Distance(lastVert, vert);
        var directionToNew = (vert - lastVert).normalized;
        // A gap of 250 with offset 100 gives ceil(2.5)=3 steps, adding points at 83.3, 166.7 and
        // 250. A repeated point gives 0 steps and adds nothing.
        var steps = Mathf.CeilToInt(diff / lastPartOffset);

        for (var j = 1; j <= steps; j++) {
          v.Add(lastVert + directionToNew * diff * j / steps);
        }
      }
    }
  }
}
