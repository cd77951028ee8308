/*
 * A slot that accepts one or more car part types; canFit checks whether a given type is among
 * them.
 */
using Assets.Code.Cars.Customizable;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Models {
  public class CarPartSlot {
    public readonly CarPartType[] types;

    public CarPartSlot(CarPartType[] types)
    {
      this.types = types;
    }
    public CarPartSlot(CarPartType type)
    {
      this.types = new[] { type };
    }

    public bool canFit(CarPartType type) => types.contains(type);
  }
}
