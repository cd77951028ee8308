using System;
using UnityEngine;

namespace Code.Blocks {
  /// <summary>A consumable as the shop sells it: one piece for a price in coins.</summary>
  [Serializable]
  public class Purchasable {
    [SerializeField] int _purchasePrice;

    public int purchasePrice => _purchasePrice;
  }
}
