using System;

namespace Code.Blocks {
  /// <summary>The nuke block at one level.</summary>
  [Serializable]
  public class NukeUpgradeData : ConsumableUpgradeDataWithVisual { }
}
