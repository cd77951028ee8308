/*
 * A resource reference typed to CarPartSpritesUIOverride, adding nothing to the generic base.
 */
using com.beltelor.TLPLib.ResourceReference;

namespace Assets.Code.Cars.Customizable {
  public class CarPartSpritesUIOverrideReference : ResourceReference<CarPartSpritesUIOverride> {
  }
}
