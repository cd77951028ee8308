using System;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>What an upgrade gives at one level, with the picture the shop and the game show for it.</summary>
  [Serializable]
  public abstract class UpgradeDataWithVisual {
    [SerializeField, NotNull] Sprite _visual;

    public Sprite visual => _visual;
    /// <summary>How the shop sells it piece by piece; None for what is only upgraded.</summary>
    public virtual Option<Purchasable> asPurchasable => Option<Purchasable>.None;
  }
}
