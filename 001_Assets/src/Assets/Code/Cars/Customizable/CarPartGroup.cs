/*
 * A ScriptableObject holding a non-null, non-empty array of part bindings and exposing that array
 * directly.
 */
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class CarPartGroup : ScriptableObject {
    [NotNull, NonEmpty] [SerializeField] CarPartBinding[]  _parts;
    public CarPartBinding[] parts => _parts;
  }
}
