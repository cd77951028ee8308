/*
 * Binds a character accessory part and adds a scale multiplier for open cars, 1 by default.
 */
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
/// <summary>
/// For the character on the bike.
/// </summary>
public class CharacterPartBinding : AccessoryPartBinding {
  private const string GROUP_SCALE_MULTIPLIERS = "Scale Multipliers";
  
  public override Option<CharacterPartBinding> asCharacter { get; }

  [SerializeField, AdvancedInspector.Descriptor(Name = "Open cars"), AdvancedInspector.Group(GROUP_SCALE_MULTIPLIERS)]
  private float _scaleMultiplierForOpenCars = 1f;

  CharacterPartBinding() {
    // Set once in the constructor, so code holding an AccessoryPartBinding can reach this type
    // through asCharacter without a cast.
    asCharacter = F.some<CharacterPartBinding>(this);
  }

  public float scaleMultiplierForOpenCars => _scaleMultiplierForOpenCars;
}
}
