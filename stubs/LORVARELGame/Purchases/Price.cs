// Replacement of the framework's Price: a product's price in the store, in cents.
using System;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Purchases {
  [Serializable]
  public struct Price {
    [SerializeField] int _cents;
    public int cents => _cents;
    public Price(int cents) { _cents = cents; }
    /// <summary>The price as the store shows it, in US dollars.</summary>
    public string displayPrice => $"${_cents / 100}.{_cents % 100:00}";
  }
}
