/*
 * Checks that CarPartListItemSounds returns a part type's own locked and apply sounds when it has
 * an entry in _overriddenSounds, and the default pair otherwise. The sound sets are written
 * straight into private fields through set and get.
 */
using System.Collections.Generic;
using Assets.Code.Cars.Customizable;
using Assets.Code.Screens.CarCustomization;
using Assets.modules.module_sounds;
using UnityEngine;
using Xunit;

namespace Game.Tests.Cars {
  /// <summary>Job 21: the garage's list items sound per part type, the default sound unless the type has its own.</summary>
  public class CarPartListItemSoundsTests : EngineTest {
    /// <summary>
    /// Hands back the two new SoundInfo assets through out parameters, so the asserts can check
    /// identity with Assert.Same.
    /// </summary>
    static CarPartListItemSound sound(out SoundInfo locked, out SoundInfo apply) {
      var s = new CarPartListItemSound();
      set(s, "_lockedCarPartSelected", locked = ScriptableObject.CreateInstance<SoundInfo>());
      set(s, "_applyCarPart", apply = ScriptableObject.CreateInstance<SoundInfo>());
      return s;
    }

    [Fact]
    public void aPartTypeWithItsOwnSoundsPlaysThemTheOthersTheDefault() {
      var sounds = ScriptableObject.CreateInstance<CarPartListItemSounds>();
      set(sounds, "_defaultSound", sound(out var defaultLocked, out var defaultApply));
      WheelType wheels = ScriptableObject.CreateInstance<WheelType>(), otherWheels = ScriptableObject.CreateInstance<WheelType>();
      get<IDictionary<CarPartType, CarPartListItemSound>>(sounds, "_overriddenSounds")
        .Add(wheels, sound(out var wheelLocked, out var wheelApply));

      Assert.Same(wheelLocked, sounds.getSoundForLockedCarPart(wheels));
      Assert.Same(wheelApply, sounds.getSoundForSetCarPart(wheels));
      // otherWheels is a second WheelType instance, so the lookup goes by the part type object,
      // not by its class, and falls back to the default.
      Assert.Same(defaultLocked, sounds.getSoundForLockedCarPart(otherWheels));
      Assert.Same(defaultApply, sounds.getSoundForSetCarPart(otherWheels));
    }
  }
}
