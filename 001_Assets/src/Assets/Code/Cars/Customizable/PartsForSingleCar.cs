/*
 * Holds the coloured bindings of one car's parts, the form that gets spawned. createModels turns
 * each binding into its model using the unlock config. As a struct, its default value has a null
 * accessory set, so ToString, GetHashCode and Equals each handle that null.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Configuration;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Cars.Customizable {
  /// <summary>
  /// The parts one car is built from, each in its colour: the body, the wheel on each side (a car without wheel
  /// placements on a side has none there) and the accessories. What <see cref="CarSprites"/> spawns.
  /// </summary>
  public struct PartsForSingleCar : IEquatable<PartsForSingleCar> {
    public readonly CarPartBindingWithColor<BodyPartBinding> body;
    public readonly Option<CarPartBindingWithColor<WheelPartBinding>> rightWheels, leftWheels;
    public readonly ImmutableHashSet<CarPartBindingWithColor<AccessoryPartBinding>> accessories;

    public PartsForSingleCar(
      CarPartBindingWithColor<BodyPartBinding> body,
      Option<CarPartBindingWithColor<WheelPartBinding>> rightWheels,
      Option<CarPartBindingWithColor<WheelPartBinding>> leftWheels,
      ImmutableHashSet<CarPartBindingWithColor<AccessoryPartBinding>> accessories
    ) {
      this.body = body;
      this.rightWheels = rightWheels;
      this.leftWheels = leftWheels;
      this.accessories = accessories;
    }

    /// <summary>The models (unlock state and price) of these parts.</summary>
    public PartModelsForSingleCar createModels(PartUnlocksForAllCarsCfg unlockCfg) =>
      new PartModelsForSingleCar(
        body.createModel(unlockCfg),
        rightWheels.map(a => a.createModel(unlockCfg)),
        leftWheels.map(a => a.createModel(unlockCfg)),
        accessories.Select(a => a.createModel(unlockCfg)).ToImmutableHashSet()
      );

    /// <summary>
    /// A null accessory set prints as an empty list.
    /// </summary>
    public override string ToString() =>
      $"PartsForSingleCar(body: {body}, rightWheels: {rightWheels}, leftWheels: {leftWheels}, " +
      $"accessories: [{string.Join(", ", accessories ?? ImmutableHashSet<CarPartBindingWithColor<AccessoryPartBinding>>.Empty)}])";

    public override int GetHashCode() {
      unchecked {
        var hashCode = body.GetHashCode();
        hashCode = (hashCode * 397) ^ rightWheels.GetHashCode();
        hashCode = (hashCode * 397) ^ leftWheels.GetHashCode();
        // As with the models, only the accessory count is mixed in. A null set counts as 0, the
        // same as an empty set.
        hashCode = (hashCode * 397) ^ (accessories == null ? 0 : accessories.Count);
        return hashCode;
      }
    }

    /// <summary>
    /// A null accessory set equals only another null set, so a null set and an empty set are
    /// unequal even though they hash alike.
    /// </summary>
    public bool Equals(PartsForSingleCar other) =>
      body.Equals(other.body) && rightWheels.Equals(other.rightWheels) && leftWheels.Equals(other.leftWheels)
      && (accessories == null ? other.accessories == null : other.accessories != null && accessories.SetEquals(other.accessories));

    public override bool Equals(object obj) => obj is PartsForSingleCar other && Equals(other);

    /// <summary>
    /// Both operators delegate to Equals. A struct operand cannot be null, so no null check is
    /// needed.
    /// </summary>
    public static bool operator ==(PartsForSingleCar left, PartsForSingleCar right) => left.Equals(right);
    public static bool operator !=(PartsForSingleCar left, PartsForSingleCar right) => !left.Equals(right);
  }
}
