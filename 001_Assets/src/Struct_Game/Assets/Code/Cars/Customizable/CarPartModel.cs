using Assets.Code.Models;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Cars.Customizable {
  /// <summary>
  /// A part in one colour, whatever its binding type: what the customization screen lists, selects and unlocks.
  /// </summary>
  public interface CarPartModel {
    CarPartBinding binding { get; }
    Option<ColorData> colorOpt { get; }
    string prefKey { get; }
    /// <summary>Its price in coins: the base price times the part's and the colour's multipliers.</summary>
    float getCoinPrice(float baseCoinPrice);
    void unlockPermanentlyFor(CarsSkinModel car);
    void unlockPermanentlyForAllCars();
  }
}
