/*
 * Serializable optional wrapper for sick-car audio with an empty and a value-taking constructor,
 * and the asset holding a sick loop clip, its volume, and heal and got-sick sounds.
 */
using System;
using AdvancedInspector;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.assets {
  [Serializable]
  public class CarAudioSickDataSOOption : UnityOption<SickCarAudioData> {
    /// <summary>
    /// Parameterless constructor that leaves the option empty, for the serializer.
    /// </summary>
    [PublicAPI]
    public CarAudioSickDataSOOption(){}

    [PublicAPI]
    public CarAudioSickDataSOOption(com.beltelor.TLPLib.Functional.Option<SickCarAudioData> value)
      : base(value){}
  }
  
  [CreateAssetMenu(menuName = "Game/Audio Data/Sick Car")]
  public class SickCarAudioData : ScriptableObject {
    [SerializeField] [NotNull] AudioClip _sickAudio;
    [SerializeField] float _sickVolume = 1;
    [SerializeField] [NotNull] SoundInfo _healSound;
    [SerializeField] [NotNull] SoundInfo _gotSickSound;

    public AudioClip sickAudio => _sickAudio;
    public float sickVolume => _sickVolume;
    public SoundInfo healSound => _healSound;
    public SoundInfo gotSickSound => _gotSickSound;
  }
}
