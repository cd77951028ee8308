/*
 * Holds the part models one car is built from and derives other forms from them: a lazily built
 * grouping by kind, copies with one kind of part replaced, and the coloured bindings used for
 * spawning. Instances are never changed, so every with-method builds a new one that shares the
 * other parts. Equality compares the body, each wheel option, and the accessories as sets, so
 * accessory order never matters.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Init;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Cars.Customizable {
  /// <summary>
  /// The part models one car is built from (what the garage selects and the car's saved customization keeps): the
  /// body, the wheel on each side and the accessories.
  /// </summary>
  public class PartModelsForSingleCar : IEquatable<PartModelsForSingleCar> {
    public readonly CarPartModel<BodyPartBinding> body;
    public readonly Option<CarPartModel<WheelPartBinding>> rightWheels, leftWheels;
    public readonly ImmutableHashSet<CarPartModel<AccessoryPartBinding>> accessories;
    /// <summary>These models grouped by kind.</summary>
    public readonly LazyVal<CarPartModels> allModels;

    public PartModelsForSingleCar(
      CarPartModel<BodyPartBinding> body,
      Option<CarPartModel<WheelPartBinding>> rightWheels,
      Option<CarPartModel<WheelPartBinding>> leftWheels,
      ImmutableHashSet<CarPartModel<AccessoryPartBinding>> accessories
    ) {
      this.body = body;
      this.rightWheels = rightWheels;
      this.leftWheels = leftWheels;
      this.accessories = accessories;
      // The grouping is built on first use. The wheel set is a hash set, so the same model on both
      // sides gives one entry: right = W and left = W yield {W}.
      allModels = F.lazy(() => new CarPartModels(
        rightWheels.Concat(leftWheels).ToImmutableHashSet(),
        accessories,
        ImmutableHashSet.Create(body)
      ));
    }

    /// <summary>Every model of this car, whatever its kind.</summary>
    public ImmutableHashSet<CarPartModel> all => allModels.strict.all.strict;

    /// <summary>
    /// Replaces only the body. The wheels and the accessory set are the same objects as in this
    /// instance.
    /// </summary>
    public PartModelsForSingleCar withBody(CarPartModel<BodyPartBinding> body) =>
      new PartModelsForSingleCar(body, rightWheels, leftWheels, accessories);

    public PartModelsForSingleCar withWheels(
      Option<CarPartModel<WheelPartBinding>> rightWheels, Option<CarPartModel<WheelPartBinding>> leftWheels
    ) => new PartModelsForSingleCar(body, rightWheels, leftWheels, accessories);

    public PartModelsForSingleCar withAccessories(ImmutableHashSet<CarPartModel<AccessoryPartBinding>> accessories) =>
      new PartModelsForSingleCar(body, rightWheels, leftWheels, accessories);

    /// <summary>The parts with their colours, to spawn them.</summary>
    public PartsForSingleCar partsForSingleCar() =>
      new PartsForSingleCar(
        body.bindingWithColor,
        rightWheels.map(a => a.bindingWithColor),
        leftWheels.map(a => a.bindingWithColor),
        accessories.Select(a => a.bindingWithColor).ToImmutableHashSet()
      );

    /// <summary>
    /// Accessories print in the hash set's enumeration order, which can differ between equal sets.
    /// </summary>
    public override string ToString() =>
      $"PartModelsForSingleCar(body: {body}, rightWheels: {rightWheels}, leftWheels: {leftWheels}, " +
      $"accessories: [{string.Join(", ", accessories)}])";

    /// <summary>
    /// A null body hashes as 0, which matches Equals treating two null bodies as equal.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        var hashCode = body == null ? 0 : body.GetHashCode();
        hashCode = (hashCode * 397) ^ rightWheels.GetHashCode();
        hashCode = (hashCode * 397) ^ leftWheels.GetHashCode();
        // Only the accessory count is mixed in, not the contents. Sets equal under SetEquals have
        // equal counts, so equal objects hash alike, while different sets of the same size simply
        // collide.
        hashCode = (hashCode * 397) ^ accessories.Count;
        return hashCode;
      }
    }

    /// <summary>
    /// A null other gives false. The body goes through static Equals, so a null body matches only
    /// another null body.
    /// </summary>
    public bool Equals(PartModelsForSingleCar other) =>
      !ReferenceEquals(other, null)
      && Equals(body, other.body) && rightWheels.Equals(other.rightWheels) && leftWheels.Equals(other.leftWheels)
      && accessories.SetEquals(other.accessories);

    public override bool Equals(object obj) => Equals(obj as PartModelsForSingleCar);

    /// <summary>
    /// Nulls are handled before Equals is called, so two nulls are equal and null never equals an
    /// instance.
    /// </summary>
    public static bool operator ==(PartModelsForSingleCar left, PartModelsForSingleCar right) =>
      ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
    public static bool operator !=(PartModelsForSingleCar left, PartModelsForSingleCar right) => !(left == right);
  }
}
