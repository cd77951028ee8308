using System;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>What a consumable gives at one level; a consumable is also bought piece by piece in the shop.</summary>
  [Serializable]
  public abstract class ConsumableUpgradeDataWithVisual : UpgradeDataWithVisual {
    [SerializeField] Purchasable _purchasable = new Purchasable();

    public Purchasable purchasable => _purchasable;
    public override Option<Purchasable> asPurchasable => _purchasable.some();
  }
}
