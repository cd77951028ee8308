/*
 * Ties a car part to an AccessoryType chosen in the inspector, reports it as the general part
 * type, and by default says it is not a character part.
 */
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class AccessoryPartBinding : CarPartBinding {
    [SerializeField, NotNull] AccessoryType _type;
    public AccessoryType specificType => _type;

    public override CarPartType type => specificType;
    public virtual Option<CharacterPartBinding> asCharacter => Option<CharacterPartBinding>.None;
  }
}
