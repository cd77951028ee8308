/*
 * Editor helper for block grids: validateGrid maps every Block in the scene to a grid slot and
 * logs any block whose slot is already taken, and the gizmo pass draws a columnCount by rowCount
 * lattice of 5-unit cells. The two share no state.
 */
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Logger;
using JetBrains.Annotations;
using UnityEngine;
using static UnityEngine.Gizmos;

namespace Code.Blocks {
  public class BlockGridHelper : MonoBehaviour, IMB_OnDrawGizmos {
    [SerializeField] int columnCount;
    [SerializeField] int rowCount;
    [SerializeField] bool centerGrid = true;

    [Inspect, UsedImplicitly]
    public void validateGrid() {
      // A fresh grid is built on each call and dropped afterwards, so only the log output remains.
      var gridBlocks = new BlockGridData();

      // Find all blocks that are already in the scene
      var alreadySlottedBlocks = FindObjectsOfType<Block>();

      foreach (var block in alreadySlottedBlocks) {
        var pos = block.transform.position;
        var slotIndex = BlockGridData.worldToGridPos(pos);

        if (!gridBlocks.addBlockToGrid(slotIndex, block))
          Log.d.error($"A block is already slotted in [slot:{slotIndex} position:{pos}]", block);
      }
    }

    public void OnDrawGizmos() {
      // Draw grid of 1X1 boxes

      const float blockHeight = 5;
      const float blockWidth = 5;

      var width = columnCount * blockWidth;
      var height = rowCount * blockHeight;

      Vector2 halfSquare = new Vector2(blockWidth / 2, blockHeight / 2);
      // Integer division runs first, so for columnCount 5 the x half-size is 2 * 5 = 10, and
      // adding the 2.5 half cell gives an offset of 12.5, so the lines span -12.5 to 12.5.
      Vector2 halfGridSize = new Vector2(Mathf.RoundToInt(columnCount / 2) * blockWidth, Mathf.RoundToInt(rowCount / 2) * blockHeight);
      Vector2 gridTopLeftCenterPoint = centerGrid ? (halfGridSize + halfSquare) : halfSquare;

      for (int i = 0; i <= columnCount; i++) {
        var offsetX = i * blockWidth;
        DrawLine(new Vector2(offsetX, 0) - gridTopLeftCenterPoint, new Vector2(offsetX, height) - gridTopLeftCenterPoint);
      }

      for (int i = 0; i <= rowCount; i++) {
        var offsetY = i * blockHeight;
        DrawLine(new Vector2(0, offsetY) - gridTopLeftCenterPoint, new Vector2(width, offsetY) - gridTopLeftCenterPoint);
      }
    }
  }
}
