/*
 * Per-car audio settings: an optional sound for selecting the car and an optional engine audio
 * data asset. The nested option subclass gives Unity's serializer a concrete, non-generic type to
 * store.
 */
using System;
using AdvancedInspector;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.assets {
  [CreateAssetMenu(menuName = "Game/Car Assets")]
  public class CarAssetsSO : ScriptableObject {
    [SerializeField, NotNull, Help(HelpType.Information, "Sound that plays when you select a car.")] 
    SoundInfoOption _carSelectSound;
    
    [Serializable]
    class UnityOptionCarAudio : UnityOption<CarAudioDataSO> { }
    [SerializeField, NotNull, Help(HelpType.Information, "Running engine sound.")] 
    UnityOptionCarAudio _customCarAudio;

    public Option<SoundInfo> carSelectSound => _carSelectSound;
    public Option<CarAudioDataSO> maybeCustomCarAudio => _customCarAudio.value;
  }
}
