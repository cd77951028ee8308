/*
 * Wraps a consumable's block-typed upgrade model and also builds a generic view of it over the
 * same stored level.
 */
using System;
using com.beltelor.TLPLib.Concurrent;
using JetBrains.Annotations;

namespace Code.Blocks.MinecraftUpgradables {
  public struct Consumable : IEquatable<Consumable> {
    public readonly WithBlockType<UpgradeModel<ConsumableUpgradeDataWithVisual, LevelData<ConsumableUpgradeDataWithVisual>>> item;
    public UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>> genericUpgradeModel;
    public UpgradeModel<ConsumableUpgradeDataWithVisual, LevelData<ConsumableUpgradeDataWithVisual>> upgradeModel => item.a;

    public Consumable(WithBlockType<UpgradeModel<ConsumableUpgradeDataWithVisual, LevelData<ConsumableUpgradeDataWithVisual>>> item) : this() {
      this.item = item;
      // toGeneric reuses this model's preference, so an upgrade through either model shows up in
      // both.
      genericUpgradeModel = item.a.toGeneric(item.a.upgradable.toGeneric<ConsumableUpgradeDataWithVisual, LevelData<ConsumableUpgradeDataWithVisual>, UpgradeDataWithVisual>());
    }

    /// <summary>
    /// Equality and hashing use only item, because genericUpgradeModel is derived from it.
    /// </summary>
    public bool Equals(Consumable other) => Equals(item, other.item);
    public override bool Equals(object obj) => obj is Consumable && Equals((Consumable) obj);
    public override int GetHashCode() => item != null ? item.GetHashCode() : 0;
    
    public static bool operator ==(Consumable left, Consumable right) => left.Equals(right);
    public static bool operator !=(Consumable left, Consumable right) => !left.Equals(right);

    /// <summary>
    /// Lets a block-typed upgrade model be passed wherever a Consumable is expected.
    /// </summary>
    public static implicit operator Consumable(WithBlockType<UpgradeModel<ConsumableUpgradeDataWithVisual, LevelData<ConsumableUpgradeDataWithVisual>>> wbt) => new Consumable(wbt);
  }
}
