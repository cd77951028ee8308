/*
 * Defines `Tool`, a reference wrapper around a generic upgrade model, and `ToolOrConsumable`, a
 * struct holding either a `Tool` or a `Consumable`. Implicit conversions let either kind be passed
 * wherever a `ToolOrConsumable` is expected. The `upgradeModel` property folds both cases to one
 * generic model type. Equality and hashing in both types delegate to the wrapped value.
 */
using System;
using com.beltelor.TLPLib.Functional;

namespace Code.Blocks.MinecraftUpgradables {
  public struct ToolOrConsumable : IEquatable<ToolOrConsumable> {
    public readonly Either<Tool, Consumable> either;

    /// <summary>
    /// A `Tool` yields its stored model, and a `Consumable` yields its `genericUpgradeModel`.
    /// </summary>
    public UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>> upgradeModel => 
      either.fold<UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>>(tool => tool.upgradeModel, consumable => consumable.genericUpgradeModel);

    public static implicit operator ToolOrConsumable(Tool tool) => new ToolOrConsumable(tool);
    public static implicit operator ToolOrConsumable(Consumable consumable) => new ToolOrConsumable(consumable);

    public ToolOrConsumable(Either<Tool, Consumable> either) {
      this.either = either;
    }
    
    public override string ToString() => $"{nameof(ToolOrConsumable)}(either: {either})";
    
    public override int GetHashCode() {
      unchecked {
        int hashCode = 0;
        // Because `hashCode` starts at 0, `0 * 397` vanishes and the result is exactly the hash of
        // `either`.
        hashCode = (hashCode * 397) ^ either.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(ToolOrConsumable other) => 
      either.Equals(other.either);

    public override bool Equals(object obj) {
      if (obj is null) return false;
      // Only a boxed `ToolOrConsumable` can compare equal; any other type returns false.
      return obj is ToolOrConsumable other && Equals(other);
    }

    public static bool operator ==(ToolOrConsumable left, ToolOrConsumable right) => left.Equals(right);
    public static bool operator !=(ToolOrConsumable left, ToolOrConsumable right) => !left.Equals(right);
  }

  public class Tool : IEquatable<Tool> {
    public readonly UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>> upgradeModel;

    public static implicit operator Tool(UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>> upgradeModel) => new Tool(upgradeModel);

    public Tool(UpgradeModel<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>> upgradeModel) {
      this.upgradeModel = upgradeModel;
    }

    public override string ToString() => $"{nameof(Tool)}(upgradeModel: {upgradeModel})";

    public override int GetHashCode() {
      unchecked {
        int hashCode = 0;
        // A null model hashes to 0; otherwise, as above, the result equals the model's own hash.
        hashCode = (hashCode * 397) ^ (upgradeModel != null ? upgradeModel.GetHashCode() : 0);
        return hashCode;
      }
    }

    public bool Equals(Tool other) => 
      upgradeModel.Equals(other.upgradeModel);

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is Tool && Equals((Tool) obj);
    }

    /// <summary>
    /// The static `object.Equals` returns true for two nulls and false for one null before it calls
    /// the virtual `Equals(object)` override.
    /// </summary>
    public static bool operator ==(Tool left, Tool right) => Equals(left, right);
    public static bool operator !=(Tool left, Tool right) => !Equals(left, right);
  }
}
