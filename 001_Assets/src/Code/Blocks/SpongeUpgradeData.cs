using System;

namespace Code.Blocks {
  /// <summary>The sponge block at one level.</summary>
  [Serializable]
  public class SpongeUpgradeData : ConsumableUpgradeDataWithVisual { }
}
