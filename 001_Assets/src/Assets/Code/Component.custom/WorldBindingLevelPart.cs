/*
 * A ScriptableObject that holds the settings for one part of a level. They cover optional coin,
 * shake, start and finish sounds, and an optional distance falloff for sound effects. They also
 * cover hit and drive sounds matched to sprites, optional screen dirt, splash particles per tag,
 * and string-keyed tables for swapping sprites, prefabs, terrain materials and sounds. The nested
 * wrapper classes give each array and dictionary a concrete serializable type, because Unity's
 * serializer does not store generic dictionaries or arrays of arrays directly.
 */
using System;
using System.Collections.Generic;
using Assets.modules.module_sounds;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.validations;
using AdvancedInspector;
using Assets.Code.GamePlugins;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Data;

namespace Assets.Code {
  /// <summary>
  /// Holds either a single Sprite or a GameObject, and labels the Sprite choice as "Single Sprite"
  /// in the inspector.
  /// </summary>
  [Serializable] public class WorldBackgroundBinding : UnityEither<Sprite, GameObject> {
    protected override Description isADescription { get; } = new Description("Single Sprite");
  }

  [AdvancedInspector.AdvancedInspector(true)]
  public class WorldBindingLevelPart : ScriptableObject {
    private const string GROUP_SOUNDS = "Sounds";
    private const string GROUP_PARTICLES = "Particles";

    [Group(GROUP_SOUNDS, Description = "All sounds are optional")] public SoundInfo customCoinSound;
    [Group(GROUP_SOUNDS, Description = "All sounds are optional")] public SoundInfo carShakeSound;
    [Group(GROUP_SOUNDS, Description = "All sounds are optional")] public SoundInfo finishSound;
    [Group(GROUP_SOUNDS, Description = "All sounds are optional")] public SoundInfo startSound;
    [Group(GROUP_SOUNDS)] public bool useSoundEffectPlayerDistance;
    /// <summary>
    /// Inspect refers to members by name, so this property is what shows soundDistanceCurve and
    /// soundMaxDistance only while useSoundEffectPlayerDistance is ticked.
    /// </summary>
    private bool useSoundEffectDistance { get { return useSoundEffectPlayerDistance; } }
    [Group(GROUP_SOUNDS), Inspect("useSoundEffectDistance")] public AnimationCurve soundDistanceCurve;
    [Group(GROUP_SOUNDS)] public AudioMixerGroup carAudioGroup;
    [Group(GROUP_SOUNDS), Inspect("useSoundEffectDistance")] public float soundMaxDistance = 50;
    [Group(GROUP_SOUNDS)] public List<HitSoundData> hitSoundData = new List<HitSoundData>();
    [Group(GROUP_SOUNDS)] public List<DriveSoundData> driveSoundData = new List<DriveSoundData>();

    /// <summary>
    /// FormerlySerializedAs lets assets that stored this value under the name screenDirtOpt load
    /// into the private field; the getter below exposes it read-only.
    /// </summary>
    [Group(GROUP_PARTICLES), SerializeField, FormerlySerializedAs("screenDirtOpt")] 
    private ScreenDirtOption _screenDirtOpt;
    public ScreenDirtOption screenDirtOpt { get { return _screenDirtOpt; } }
    
    #region Batch add 

    private const string GROUP_BATCH_ADD = "Batch add to levels";
    [Group(GROUP_PARTICLES)] public List<SplashParticleData> splashParticles = new List<SplashParticleData>();

    #endregion

    #region Asset swap

    private const string GROUP_ASSET_SWAP = "Asset swap";

    /// <summary>
    /// Each swap table maps a string key to an array that the validation attributes require to be
    /// non-null and non-empty.
    /// </summary>
    [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
    public SpriteArrayDictionary assetSwapSprites = new SpriteArrayDictionary();

    [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
    public PrefabAndScaleDictionary assetSwapPrefabsWithScale = new PrefabAndScaleDictionary();

    [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
    public Ferr2DMatArrayDictionary assetSwapFerrMat = new Ferr2DMatArrayDictionary();

    [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
    public SoundInfoArrayDictionary assetSwapSoundInfo = new SoundInfoArrayDictionary();

    [Serializable]
    public class SpriteArray {
      [Collection(AlwaysExpanded = true), NotNull, NonEmpty]
      public Sprite[] array;
    }

    [Serializable]
    public class PrefabAndScaleArray {
      [Collection(AlwaysExpanded = true), NotNull, NonEmpty]
      public PrefabAndScale[] array = F.emptyArray<PrefabAndScale>();
      /// <summary>
      /// The private parameterless constructor is there for the serializer; code that creates one
      /// must pass the array in.
      /// </summary>
      PrefabAndScaleArray() {}
      public PrefabAndScaleArray(PrefabAndScale[] array) { this.array = array; }
    }

    [Serializable]
    public class PrefabAndScale {
      [DontAllowSceneObject]
      [NotNull, SerializeField] GameObject prefab;
      [SerializeField] float scale = 1;

      PrefabAndScale() {}
      public PrefabAndScale(GameObject prefab, float scale) {
        this.prefab = prefab;
        this.scale = scale;
      }

      /// <summary>
      /// Creates the prefab under parent with worldPositionStays false and resets its local
      /// transform. It then applies a uniform scale, so a scale of 2 gives localScale (2, 2, 2).
      /// </summary>
      public GameObject instantiate(Transform parent) {
        var go = Instantiate(prefab, parent, false);
        var t = go.transform;
        t.resetLocalAll();
        t.localScale = Vector3.one * scale;
        return go;
      }
    }

    [Serializable]
    public class PrefabArray {
      [Collection(AlwaysExpanded = true), NotNull, NonEmpty]
      public GameObject[] array;
    }

    [Serializable]
    public class Ferr2DMatArray {
      [Collection(AlwaysExpanded = true), NotNull, NonEmpty]
      public Ferr2DT_TerrainMaterial[] array;
    }

    [Serializable]
    public class SoundInfoArray {
      [Collection(AlwaysExpanded = true), NotNull, NonEmpty]
      public SoundInfo[] array;
    }

    [Serializable]
    public class SpriteArrayDictionary : UDictionary<string, SpriteArray> { }

    [Serializable]
    public class PrefabArrayDictionary : UDictionary<string, PrefabArray> { }

    [Serializable]
    public class PrefabAndScaleDictionary : UDictionary<string, PrefabAndScaleArray> { }

    [Serializable]
    public class Ferr2DMatArrayDictionary : UDictionary<string, Ferr2DMatArray> { }

    [Serializable]
    public class SoundInfoArrayDictionary : UDictionary<string, SoundInfoArray> { }

    #endregion
    
    /// <summary>
    /// A concrete subclass that makes the optional ScreenDirtData serializable.
    /// </summary>
    [Serializable]
    public class ScreenDirtOption : UnityOption<ScreenDirtData> { }
    
    /// <summary>
    /// Pairs a sprite with a one-shot sound; DriveSoundData below pairs a sprite with a continuous
    /// sound.
    /// </summary>
    [Expandable, Serializable] 
    public class HitSoundData {
      public Sprite sprite;
      public SoundInfo sound;
    }

    [Expandable, Serializable] 
    public class DriveSoundData {
      public Sprite sprite;
      public ContinuousSoundInfo sound;
    }

    /// <summary>
    /// Chooses a particle prefab for each tag; emitCountMultiplier defaults to 1, which leaves the
    /// emit count unchanged.
    /// </summary>
    [Expandable, Serializable]
    public class SplashParticleData {
      [TextField(TextFieldType.Tag)] public string tag;
      public GameObject particle;
      public float emitCountMultiplier = 1;
    }
  }
}
