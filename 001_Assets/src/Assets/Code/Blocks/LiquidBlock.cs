/*
 * A block that reports itself as moving and carries an inspector-visible pressure direction.
 */
using AdvancedInspector;

namespace Code.Blocks {
  public class LiquidBlock : Block {
    public override bool isMovingBlock => true;
    [Inspect, ReadOnly]
    public Pressure pressure;

    public enum Pressure : byte { None, ToLeft, ToRight }
  }
}
