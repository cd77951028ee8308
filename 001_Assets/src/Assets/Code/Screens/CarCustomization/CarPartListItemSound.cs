/*
 * A serializable holder for two sound settings of car part list items, one played when a locked
 * part is selected and one when a part is applied.
 */
using System;
using JetBrains.Annotations;
using Assets.modules.module_sounds;
using UnityEngine;

namespace Assets.Code.Screens.CarCustomization {
  [Serializable]
  public class CarPartListItemSound {
    [SerializeField, NotNull] SoundInfo _lockedCarPartSelected;
    [SerializeField, NotNull] SoundInfo _applyCarPart;

    public SoundInfo lockedCarPartSelected => _lockedCarPartSelected;
    public SoundInfo applyCarPart => _applyCarPart;
  }
}
