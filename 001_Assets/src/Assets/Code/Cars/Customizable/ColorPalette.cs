using com.beltelor.TLPLib.Collection;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
/// <summary>
/// Customizable set of color data.
/// </summary>
public abstract class ColorPalette : ScriptableObject {
  public abstract NonEmpty<ColorData[]> colors { get; }
}
}
