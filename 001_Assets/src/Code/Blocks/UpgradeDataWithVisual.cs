using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>What an upgrade gives at one level, with the picture the shop and the game show for it.</summary>
  [Serializable]
  public abstract class UpgradeDataWithVisual {
    [SerializeField, NotNull] Sprite _visual;

    public Sprite visual => _visual;
  }
}
