/*
 * A palette asset of two-color entries, exposed as a non-empty list of the base ColorData type.
 */
#region

using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.validations;
using UnityEngine;

#endregion

namespace Assets.Code.Cars.Customizable {
/// <summary>
/// A set of double-colored colors.
/// </summary>
public class DoubleColorPalette : ColorPalette {
  [SerializeField, NonEmpty] private DoubleColorData[] _colors;

  /// <summary>
  /// Relies on _colors being non-empty; an empty array would leave toNonEmpty with no value for
  /// .get.
  /// </summary>
  public override NonEmpty<ColorData[]> colors => _colors.toNonEmpty<ColorData>().get;
}
}
