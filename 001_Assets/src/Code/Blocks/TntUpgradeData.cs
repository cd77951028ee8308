using System;

namespace Code.Blocks {
  /// <summary>The TNT block at one level.</summary>
  [Serializable]
  public class TntUpgradeData : ConsumableUpgradeDataWithVisual { }
}
