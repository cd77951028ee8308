/*
 * A serializable overlay and multiply color pair. CarMaterialFactory writes it into a material's
 * _Color and _Color2, and ColorableFragmentsSpine applies it to Spine slots.
 */
using System;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
/// <summary>
/// Inspector friendly version of MaterialColor.
/// </summary>
[Serializable]
public class MaterialColorData {
  #region Color description functions

  public Color overlay => _overlay;

  public Color multiply => _multiply;

  #endregion

  #region Variables

  [SerializeField] private Color _overlay;

  [SerializeField] private Color _multiply;

  #endregion
}
}
