/*
 * Asset that picks the sounds for the car part list by part type. It uses an override for the part
 * type if one exists, otherwise the default sound set.
 */
using System;
using Assets.Code.Cars.Customizable;
using Assets.modules.module_sounds;
using AdvancedInspector;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens.CarCustomization
{
    public class CarPartListItemSounds : ScriptableObject
    {
        [SerializeField, NotNull] private CarPartListItemSound _defaultSound;
        [SerializeField, NotNull] private CarPartListItemSoundDictionary _overriddenSounds;

        /// <summary>
        /// Types without an entry in the dictionary fall back to _defaultSound.
        /// </summary>
        private CarPartListItemSound sound(CarPartType carPartType) =>
            _overriddenSounds.get(carPartType).getOrElse(_defaultSound);

        public SoundInfo getSoundForLockedCarPart(CarPartType carPartType) =>
            sound(carPartType).lockedCarPartSelected;

        public SoundInfo getSoundForSetCarPart(CarPartType carPartType) =>
            sound(carPartType).applyCarPart;

        /// <summary>
        /// This closed, [Serializable] subclass gives the generic UDictionary a concrete type for
        /// the field.
        /// </summary>
        [Serializable] 
        private class CarPartListItemSoundDictionary : UDictionary<CarPartType, CarPartListItemSound> { }
    }
}
