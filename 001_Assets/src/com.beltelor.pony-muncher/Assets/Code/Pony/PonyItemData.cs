using System;
using Assets.Code.Screens;

namespace Assets.Code.Pony {
  /// <summary>A pony item in one colour: what is unlocked, one by one.</summary>
  public struct PonyItemData : IEquatable<PonyItemData> {
    public readonly string name;
    public readonly int colorId;

    public PonyItemData(string name, int colorId) {
      this.name = name;
      this.colorId = colorId;
    }

    public PonyItemData(PonyCustomizeScreen.ItemWithColor item) : this(item.item.name, item.colorData.index) { }

    /// <summary>How the item is kept in the player's prefs.</summary>
    public string key => $"{name}:{colorId}";

    public bool Equals(PonyItemData other) => name == other.name && colorId == other.colorId;
    public override bool Equals(object obj) => obj is PonyItemData other && Equals(other);
    public override int GetHashCode() => (name?.GetHashCode() ?? 0) * 397 ^ colorId;
    public override string ToString() => $"{nameof(PonyItemData)}({name}, {colorId})";
  }
}
