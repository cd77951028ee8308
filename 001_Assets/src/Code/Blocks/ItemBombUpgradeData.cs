using System;

namespace Code.Blocks {
  /// <summary>A bomb that leaves an item (water or lava) at one level.</summary>
  [Serializable]
  public class ItemBombUpgradeData : ConsumableUpgradeDataWithVisual { }
}
