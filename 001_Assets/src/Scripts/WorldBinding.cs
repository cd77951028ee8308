/*
 * Holds the configuration of one game world as a Unity component: serialized inspector fields,
 * read-only properties over them, and values derived from them such as the scene name, level
 * labels, level count, starting hit points and finish-place settings. The car list comes from an
 * asset loader that is built lazily from the IAP data's unique id. The list is reloaded on every
 * read outside play mode and cached after the first read while playing. Per-level achievements
 * must go through init() before getAchievements can match them, because each level number stays at
 * a sentinel until init parses it from the scene name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.Cars.assets;
using Assets.Code.Daily;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.PlayUI;
using Code.LevelBlocks;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Data.scenes;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.ResourceReference;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.Utilities;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;

namespace Assets.Code {
  [AdvancedInspector(true)]
  public class WorldBinding : 
    MonoBehaviour, IMB_OnValidate
  {
    /// <summary>
    /// The lambda reads _iapData only when the lazy value is first forced, so it sees the
    /// deserialized field rather than its state while the constructor runs.
    /// </summary>
    [HideInInspector]
    public readonly LazyVal<IAssetLoader<CarsGroup>> carsGroupLoader;

    const string GROUP_SOUNDS = "Sounds";

    protected WorldBinding() {
      carsGroupLoader = F.lazy<IAssetLoader<CarsGroup>>(() => new AssetLoader<CarsGroup>(
        _iapData.uniqueId, "World Cars", BuildPaths.GENERATED_RESOURCES_DIR / "World Cars"
      ));
    }

    /// <summary>
    /// Hit points for a world, paired with an optional maximum; two values are equal only when both
    /// parts match.
    /// </summary>
    public struct PlayerHp : IEquatable<PlayerHp> {
      public readonly uint hp;
      public readonly Option<uint> maxHP;

      public PlayerHp(uint hp, Option<uint> maxHP) {
        this.hp = hp;
        this.maxHP = maxHP;
      }

      public override string ToString() => $"PlayerHp(hp: {hp}, maxHP: {maxHP})";

      /// <summary>
      /// Combines the fields with the 397 multiplier; from a start of 0 the first step is just
      /// (int)hp, and in unchecked context a uint above int.MaxValue wraps to a negative int.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ (int) hp;
          hashCode = (hashCode * 397) ^ maxHP.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(PlayerHp other) => hp == other.hp && maxHP.Equals(other.maxHP);
      /// <summary>
      /// A null or non-PlayerHp object compares unequal; otherwise the boxed value is unboxed and
      /// compared field by field.
      /// </summary>
      public override bool Equals(object obj) {
        if (obj == null) return false;
        return obj is PlayerHp && Equals((PlayerHp) obj);
      }

      public static bool operator ==(PlayerHp left, PlayerHp right) => left.Equals(right);
      public static bool operator !=(PlayerHp left, PlayerHp right) => !left.Equals(right);
    }

    [Serializable]
    public class UnityOptionBackgroundColors : UnityOption<WorldBinding.BackgroundColors> {
      [PublicAPI]
      public UnityOptionBackgroundColors() { }
      [PublicAPI]
      public UnityOptionBackgroundColors(Option<BackgroundColors> value) : base(value) { }
    }

    [Serializable]
    public class BackgroundColors {
      public Color blackBackgroundColor = new Color(1, 1, 1, 0.6f);
      public Color whiteBackgroundColor = Color.white;
    }

    #region serialized fields

    /// <summary>
    /// Serves as the world's key, per the help text, and sceneName falls back to it when no custom
    /// scene name is enabled.
    /// </summary>
    [SerializeField, NotNull, Inspect(InspectorLevel.Advanced),
     Help(HelpType.Error, "This should never be changed after first release.")]
    [UniqueValue("World prefix")]
    string _prefix;

    [SerializeField]
    bool useCustomSceneName;

    /// <summary>
    /// Shown in the inspector and read by sceneName only while useCustomSceneName is true.
    /// </summary>
    [Inspect("customSceneNameEnabled"), SerializeField, NotNull]
    string _sceneName;

    /// <summary>
    /// When this option has a value, numberOfLevels comes from its levels array and _numberOfLevels
    /// is ignored.
    /// </summary>
    [NotNull, SerializeField, FormerlySerializedAs("levelsFromBlocks")]
    LevelsFromBlocksOpt _levelsFromBlocks;

    [NotNull, SerializeField, FormerlySerializedAs("iapData")]
    PermanentIAP _iapData;

    [NotNull, SerializeField]
    NotificationTextsLists localNotificationTexts;

    [NotNull, SerializeField, FormerlySerializedAs("finishScreenPrefab")]
    LevelFinishedScreenNormal _finishScreenPrefab;

    /// <summary>
    /// Shown only when the finish screen prefab is a LevelFinishedScreenRC; the value is carried
    /// into FinishPlaceData by maybeFinishPlace.
    /// </summary>
    [SerializeField, Inspect("canRequireFirstPlace")]
    bool _requireFirstPlace;

    [NotNull, SerializeField, FormerlySerializedAs("levelSelectScreenPrefab")]
    LevelSelectScreen _levelSelectScreenPrefab;

    [NotNull, SerializeField, FormerlySerializedAs("carSelectScreenPrefab")]
    CarSelectScreenNormal _carSelectScreenPrefab;

    [NotNull, SerializeField, FormerlySerializedAs("playUIPrefab")]
    PlayUI _playUIPrefab;

    [NotNull, SerializeField]
    [FormerlySerializedAs("worldButtonTextStyle")]
    [FormerlySerializedAs("worldTextStyle")]
    GraphicStyle _worldButtonTextStyle;

    [NotNull, SerializeField]
    [FormerlySerializedAs("levelNumberStyle")]
    [FormerlySerializedAs("LevelNumberStyle")]
    [FormerlySerializedAs("LBTextStyle")]
    [FormerlySerializedAs("levelButtonStyle")]
    GraphicStyle _levelNumberStyle;

    [NotNull, SerializeField, FormerlySerializedAs("backgroundColors")]
    UnityOptionBackgroundColors _backgroundColors = new UnityOptionBackgroundColors(F.some(new BackgroundColors()));

    [NotNull, SerializeField, FormerlySerializedAs("levelButtonImage")]
    Sprite _levelButtonImage;

    [NotNull, SerializeField, FormerlySerializedAs("worldButton")]
    Sprite _worldButton;

    [CanBeNull, SerializeField, FormerlySerializedAs("optionalPlayIconWorldSelect")]
    Sprite _optionalPlayIconWorldSelect;

    public Option<Sprite> optionalPlayIconWorldSelect => _optionalPlayIconWorldSelect.opt();

    [NotNull, SerializeField, FormerlySerializedAs("lockIcon")]
    Sprite _lockIcon;

    [CanBeNull, SerializeField, FormerlySerializedAs("lockIconLevelSelect")]
    Sprite _optionalLockIconLevelSelect;

    public Option<Sprite> optionalLockIconLevelSelect => _optionalLockIconLevelSelect.opt();

    /// <summary>
    /// Uses the world's own play icon if one is assigned, otherwise the shared icon from
    /// commonParams.
    /// </summary>
    public Sprite worldSelectPlayIcon => optionalPlayIconWorldSelect.getOrElse(commonParams.playIcon);
    
    public Option<AudioMixerGroup> backgroundAudioGroup => commonParams.optionalBackgroundAudioGroup.opt();
    
    public Option<AudioMixerSnapshot> defaultAMSnapshot => commonParams.optionalDefaultAMSnapshot.opt();

    [NotNull, SerializeField, FormerlySerializedAs("customCar")]
    [FormerlySerializedAs("carPhysics")]
    BaseCar _carPhysics;

    /// <summary>
    /// The inspector limits this to 1..12; it is exposed unchanged as unlockedCarCount.
    /// </summary>
    [SerializeField, Range(1, 12), FormerlySerializedAs("unlockedCars")]
    int _unlockedCars = 4;

    [Inspect]
    [ReadOnly]
    [Help(HelpType.Info, "Prefix can be edited in advanced mode.\nIt is used in analytics and playerPrefs.")]
    public string prefix => _prefix;

    [AdvancedInspector.Group(GROUP_SOUNDS)]
    [SerializeField, NotNull]
    Assets.Code.Cars.assets.CarAudioSickDataSOOption _sickCarAudioData;

    public Option<SickCarAudioData> sickCarAudioData => _sickCarAudioData;

    /// <summary>
    /// Shown in the inspector only while a starting hp is set, because playerStartingHp reads the
    /// maximum only in that case.
    /// </summary>
    [Inspect("displayMaxHp")]
    [NotNull, SerializeField]
    UnityOptionInt _playerMaxHp;

    [SerializeField, FormerlySerializedAs("advancedMode")]
    bool _advancedMode = false;

    [SerializeField, FormerlySerializedAs("alwaysUnlocked")]
    bool _alwaysUnlocked = false;

    [SerializeField]
    Vector3 _menuCameraPosition = new Vector3(0, 0, -20);

    [SerializeField, FormerlySerializedAs("worldButtonLockEffectColor")]
    [FormerlySerializedAs("lockColor")]
    Color _worldButtonLockEffectColor;

    /// <summary>
    /// Entries are initialized by init() only in advanced mode, and getAchievements matches them by
    /// their parsed level number.
    /// </summary>
    [NotNull, SerializeField, Inspect("isAdvanced")]
    List<LevelAchievments> achievements;

    [NotNull, SerializeField]
    WorldCommonParams _commonParams;

    #endregion

    #region mutable values

    /// <summary>
    /// Fallback level count, used only when _levelsFromBlocks is empty.
    /// </summary>
    [SerializeField, FormerlySerializedAs("numberOfLevels")]
    int _numberOfLevels = 12;

    /// <summary>
    /// Added to each level number when building labels, so a world's level scenes can continue
    /// another world's numbering.
    /// </summary>
    [SerializeField]
    int levelIndexOffset = 0;

    /// <summary>
    /// Having a value here turns on health for players; see playerStartingHp for how it is clamped.
    /// </summary>
    [SerializeField, NotNull]
    [Help(HelpType.Info, "If this is set, players have health in game.")]
    UnityOptionInt _playerStartingHp;

    #endregion

    #region API

    bool displayMaxHp => _playerStartingHp.isSome;

    bool customSceneNameEnabled => useCustomSceneName;

    [AdvancedInspector.Inspect]
    [AdvancedInspector.ReadOnly]
    public string sceneName => useCustomSceneName ? _sceneName : prefix;

    bool canRequireFirstPlace =>
      _finishScreenPrefab is LevelFinishedScreenRC;

    /// <summary>
    /// For a sceneName of "Forest", level 3 gives "Forest Level 3" with offset 0 and "Forest Level
    /// 15" with offset 12.
    /// </summary>
    public SceneName getLevelLabel(LevelNumber level) =>
      new SceneName($"{sceneName} Level {level.value + levelIndexOffset}");

    /// <summary>
    /// Yields labels for levels 1 through numberOfLevels, lazily; a count of zero or less yields
    /// nothing.
    /// </summary>
    public virtual IEnumerable<SceneName> getAllLevelLabels() {
      for (int i = 1; i <= numberOfLevels; i++) {
        yield return getLevelLabel(new LevelNumber(i));
      }
    }

    #endregion

    /// <summary>
    /// Must run before getAchievements, or every entry keeps levelNumber -2 and no lookup matches.
    /// </summary>
    public void init() {
      if (isAdvanced) {
        foreach (var achievment in achievements) {
          achievment.init();
        }
      }
    }

    public void OnValidate() => iapData.onValidate();
    bool isAdvanced => advancedMode;

    public int numberOfLevels {
      get {
        // Counts the levels array when block-built levels are configured; otherwise uses the
        // serialized count.
        return
          _levelsFromBlocks.value.map(lb => lb.levels.Length)
          .getOrElse(_numberOfLevels);
      }
    }

    public LevelsFromBlocksOpt levelsFromBlocks => _levelsFromBlocks;

    public PermanentIAP iapData => _iapData;

    /// <summary>
    /// Loads the generated cars group synchronously on each access and throws, naming the world and
    /// resource path, if it holds no cars.
    /// </summary>
    NonEmpty<ImmutableList<CarBinding>> cars__UNCACHED => carsGroupLoader.strict.loadSync()
      .cars.ToImmutableList()
      .toNonEmpty()
      .getOrThrow(
        $"Generated car list should not be empty for world {name}" +
        $" @ {carsGroupLoader.strict.assetRuntimeResourcePath}!"
      );

    /// <summary>
    /// Cache for play mode; null until the first read while the application is playing.
    /// </summary>
    NonEmpty<ImmutableList<CarBinding>>? __cars;

    public NonEmpty<ImmutableList<CarBinding>> cars {
      get {
        // Outside play mode every read reloads the asset, while in play mode the first load is
        // stored in __cars and reused for the rest of the session.
        var a =
          !Application.isPlaying
            ? cars__UNCACHED
            : (__cars ?? (__cars = cars__UNCACHED)).Value;
        return a;
      }
    }
    public LevelFinishedScreenNormal finishScreenPrefab => _finishScreenPrefab;

    public bool requireFirstPlace => _requireFirstPlace;

    public LevelSelectScreen levelSelectScreenPrefab => _levelSelectScreenPrefab;

    public CarSelectScreenNormal carSelectScreenPrefab => _carSelectScreenPrefab;

    public int unlockedCarCount => _unlockedCars;

    public Option<FinishPlaceData> maybeFinishPlace {
      get {
        StandardPlayUI stdPlayUI;
        // The condition holds when the finish screen is the RC variant, or when the play UI is a
        // StandardPlayUI that has a finish place counter; the cast result is assigned inside the
        // condition and used only after the null check succeeds.
        return (
          _finishScreenPrefab is LevelFinishedScreenRC ||
          (stdPlayUI = playUIPrefab as StandardPlayUI) != null && stdPlayUI.hasFinishPlaceCounter
        ).opt(new FinishPlaceData(_requireFirstPlace));
      }
    }

    /// <summary>
    /// Finish-place settings, currently only whether first place is required.
    /// </summary>
    public struct FinishPlaceData : IEquatable<FinishPlaceData> {
      public readonly bool requireFirstPlace;

      public FinishPlaceData(bool requireFirstPlace) {
        this.requireFirstPlace = requireFirstPlace;
      }

      public override string ToString() => $"FinishPlaceData(requireFirstPlace: {requireFirstPlace})";

      public override int GetHashCode() {
        unchecked {
          // With a single field and a start of 0, the result equals the bool's own hash code.
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ requireFirstPlace.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(FinishPlaceData other) => requireFirstPlace.Equals(other.requireFirstPlace);
      public override bool Equals(object obj) {
        if (obj == null) return false;
        return obj is FinishPlaceData && Equals((FinishPlaceData) obj);
      }

      public static bool operator ==(FinishPlaceData left, FinishPlaceData right) => left.Equals(right);
      public static bool operator !=(FinishPlaceData left, FinishPlaceData right) => !left.Equals(right);
    }

    [AdvancedInspector.Inspect]
    [UsedImplicitly]
    void inspectorPrintTitleToConsole() 
      => Log.d.info($"world: {name}, title: {iapData.defaultLanguageListing.title}");

    /// <summary>
    /// Draws a random notification text from the serialized lists, passing two default strings to
    /// the call.
    /// </summary>
    public NotificationTexts notificationTexts => localNotificationTexts.randomLocalNotificationText(
      "New world unlocked!", "Click on me and see it now.");

    public Option<PlayerHp> playerStartingHp {
      get {
        var startingHP = _playerStartingHp.value;
        if (startingHP.isSome) {
          var v = startingHP.get;
          // A configured value below 1, such as 0 or -5, logs an error and is raised to 1 so the
          // uint cast never sees a negative number.
          if (v < 1) {
            Log.d.error($"{nameof(playerStartingHp)} for {name} is less than 1!");
            v = 1;
          }
          // The optional maximum is cast to uint as-is, without the clamp applied to the starting
          // value.
          return new PlayerHp((uint) v, _playerMaxHp.value.map(i => (uint) i)).some();
        }
        return Option<PlayerHp>.None;
      }
    }

    public PlayUI playUIPrefab => _playUIPrefab;

    public GraphicStyle worldButtonTextStyle => _worldButtonTextStyle;

    public GraphicStyle levelNumberStyle => _levelNumberStyle;

    public UnityOptionBackgroundColors backgroundColors => _backgroundColors;

    public Sprite levelButtonImage => _levelButtonImage;

    public Sprite worldButton => _worldButton;
    public Sprite lockIcon => _lockIcon;

    public BaseCar carPhysics => _carPhysics;
    public Vector3 menuCameraPosition => _menuCameraPosition;

    /// <summary>
    /// Returns the first entry whose parsed level number equals the level id; when none matches, it
    /// logs a warning and returns a fresh entry whose level number is -2.
    /// </summary>
    public LevelAchievments getAchievements(LevelId levelId) =>
      achievements.find(a =>
          a.levelNumber == (LevelNumber) levelId
      ).getOrElse(() => {
        if (Log.d.isWarn()) Log.d.warn($"No achievements for {levelId}!");
        return new LevelAchievments();
      });

    public bool advancedMode => _advancedMode;

    public bool alwaysUnlocked => _alwaysUnlocked;

    public Color worldButtonLockEffectColor => _worldButtonLockEffectColor;

    public WorldCommonParams commonParams => _commonParams;

    #region nested classes

    /// <summary>
    /// One level built from a sequence of scene blocks, each with its own offset.
    /// </summary>
    [Serializable]
    public class LevelFromBlocks {
      #region serialization

      [Expandable(AlwaysExpanded = true), Collection(AlwaysExpanded = true)]
      public BlockData[] blocks;

      /// <summary>
      /// The parameterless constructor is there for serialization; code should use the public
      /// constructor.
      /// </summary>
      LevelFromBlocks() { }

      #endregion

      public LevelFromBlocks(BlockData[] blocks) {
        this.blocks = blocks;
      }

      /// <summary>
      /// Wraps a scene object as a block reference with a zero offset.
      /// </summary>
      public static BlockData fromBlock(UnityEngine.Object block) => new BlockData(
        new LevelBlockBindingSceneRef(block)
      );

      [Serializable]
      public class LevelBlockBindingSceneRef : RuntimeSceneRefWithComponent<LevelBlockBinding> {
        public LevelBlockBindingSceneRef(UnityEngine.Object o) : base(o) { }
      }

      [Serializable]
      public class BlockData {
        #region serialization

        [Expandable(AlwaysExpanded = true)]
        public LevelBlockBindingSceneRef scene;

        public Vector2 offset;

        BlockData() { }

        #endregion
        
        public BlockData(LevelBlockBindingSceneRef scene, Vector2 offset = default(Vector2)) {
          this.scene = scene;
          this.offset = offset;
        }
      }
    }

    [Serializable]
    public class LevelsFromBlocksOpt : UnityOption<LevelsFromBlocks> { }

    [Serializable]
    public class LevelsFromBlocks {
      #region serialization

      /// <summary>
      /// Scene holding the world's shared data, serialized alongside the level list.
      /// </summary>
      public RuntimeSceneRef worldDataScene;

      [Collection(AlwaysExpanded = true)]
      public LevelFromBlocks[] levels;

      [Help(HelpType.Info,
        "If this is false, removes all enemy bikers from the blocks. " +
        "This is needed if the game does not have biker textures.")]
      public bool supportsEnemyBikers = true;

      #endregion
    }

    /// <summary>
    /// One achievement goal: a type plus a numeric target that every type except STAR uses.
    /// </summary>
    [AdvancedInspector(true), Serializable]
    public class Achievment {
      public AchievementType type;

      [Inspect("hasValue")]
      public int value;

      /// <summary>
      /// STAR has no numeric target, so ToString gives "[STAR]" but "[BACKFLIPS: 3]" for three
      /// backflips.
      /// </summary>
      bool hasValue => type != AchievementType.STAR;

      public override string ToString() {
        var finalValue = hasValue ? $": {value}" : "";
        return $"[{type}{finalValue}]";
      }

      public string description() {
        // Only values above 1 get the plural: 1 gives "Do 1 Backflip" and 2 gives "Do 2
        // Backflips"; TIME formats the value through the finish screen's time formatter.
        string plural = value > 1 ? "s" : "";
        switch (type) {
          case AchievementType.TIME:
            return $"Complete level in {LevelFinishedScreenAdvanced.Init.timeFormat(value, false)}";
          case AchievementType.STAR:
            return "Find special star";
          case AchievementType.BACKFLIPS:
            return $"Do {value} Backflip{plural}";
          case AchievementType.FRONTFLIPS:
            return $"Do {value} Frontflip{plural}";
          default:
            // Thrown for any enum value that has no case above.
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    [AdvancedInspector.Expandable(AlwaysExpanded = true), Serializable]
    public class LevelAchievments {
      [DisplayAsParent]
      public RuntimeSceneRef sceneRef;

      /// <summary>
      /// -2 marks an entry that init() has not parsed yet; parsing yields -1 for an empty scene
      /// name.
      /// </summary>
      public LevelNumber levelNumber { get; set; } = new LevelNumber(-2);

      [DisplayAsParent(displayAsParent: false)]
      public Achievment achievement1 = new Achievment();

      [DisplayAsParent(displayAsParent: false)]
      public Achievment achievement2 = new Achievment();

      public void init() {
        levelNumber = this.parseLevelNumber();
      }

      /// <summary>
      /// Takes the last space-separated token of the scene name, so "Forest Level 7" gives 7;
      /// int.Parse throws if that token is not an integer.
      /// </summary>
      LevelNumber parseLevelNumber() {
        var levelBindingName = sceneRef.sceneName.name;
        return new LevelNumber(
          levelBindingName.isEmpty()
            ? -1
            : int.Parse(levelBindingName.Split(' ').Last())
        );
      }
      
      /// <summary>
      /// Parses the scene name again rather than printing the stored levelNumber, so the output
      /// does not depend on init() having run.
      /// </summary>
      public override string ToString() {
        return
          $"Level: [{parseLevelNumber()}], 1: {achievement1}, 2: {achievement2}";
      }
    }

    public enum AchievementType {
      TIME, STAR, BACKFLIPS, FRONTFLIPS
    }

    /// <summary>
    /// Stored as a byte; Normal is 0 and OnlyX is 1.
    /// </summary>
    public enum CameraSpeedZoomMode : byte {
      [UsedImplicitly]
      Normal = 0,
      OnlyX = 1
    }

    #endregion
  }
}
