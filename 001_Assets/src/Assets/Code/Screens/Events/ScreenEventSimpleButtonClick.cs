/*
 * Defines immutable event objects that screens push into their event streams. Events with no data
 * are singletons reached through instance, while events with fields compare by those fields. For
 * the classes, Equals(object) checks for null, the same reference and the type before the typed
 * Equals, and their == and != go through object.Equals so that null operands are handled. The hash
 * codes shown fold each field's hash with a multiply by 397 and an XOR, using zero for null
 * fields.
 */
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Screens.Events {
  public partial class ScreenEventMoreGamesClicked : ScreenEventSimpleButtonClicked, System.IEquatable<ScreenEventMoreGamesClicked> {
    /// <summary>
    /// Screen the event came from; equality compares it with its own Equals.
    /// </summary>
    public readonly Assets.modules.screen_controller.IUsableScreen<Assets.Code.Screens.enums.ScreensEnum> fromScreen;
    /// <summary>
    /// None when no particular game is to be opened.
    /// </summary>
    public readonly com.beltelor.TLPLib.Functional.Option<ScreenEventMoreGamesClicked.XPromoGameData> gameToOpen;

    /// <summary>
    /// All three constructors end in the Option overload; this one passes None.
    /// </summary>
    public ScreenEventMoreGamesClicked(Assets.modules.screen_controller.IUsableScreen<Assets.Code.Screens.enums.ScreensEnum> fromScreen) : this(fromScreen, com.beltelor.TLPLib.Functional.Option<ScreenEventMoreGamesClicked.XPromoGameData>.None) {
    }

    /// <summary>
    /// Wraps the game data in Some.
    /// </summary>
    public ScreenEventMoreGamesClicked(Assets.modules.screen_controller.IUsableScreen<Assets.Code.Screens.enums.ScreensEnum> fromScreen, ScreenEventMoreGamesClicked.XPromoGameData gameToOpen) : this(fromScreen, com.beltelor.TLPLib.Extensions.AnyExts.some<ScreenEventMoreGamesClicked.XPromoGameData>(gameToOpen)) {
    }

    public ScreenEventMoreGamesClicked(Assets.modules.screen_controller.IUsableScreen<Assets.Code.Screens.enums.ScreensEnum> fromScreen, com.beltelor.TLPLib.Functional.Option<ScreenEventMoreGamesClicked.XPromoGameData> gameToOpen) {
      this.fromScreen = fromScreen;
      this.gameToOpen = gameToOpen;
    }

    /// <summary>
    /// Prints both fields; the screen and the Option print through their own ToString.
    /// </summary>
    public override string ToString() {
      return string.Concat(new object[] {
        "ScreenEventMoreGamesClicked(fromScreen: ",
        this.fromScreen,
        ", gameToOpen: ",
        this.gameToOpen,
        ")"
      });
    }

    public override int GetHashCode() {
      int num = 0;
      // Starting from zero, the first step leaves just the fromScreen hash h, or 0 when it is
      // null; the second step gives h * 397 XOR the Option's hash.
      num = num * 397 ^ ((object) this.fromScreen == null ? 0 : ((object) this.fromScreen).GetHashCode());
      num = num * 397 ^ this.gameToOpen.GetHashCode();
      return num;
    }

    public bool Equals(ScreenEventMoreGamesClicked other) {
      // Compares fromScreen first, then the two Option values.
      return ((object) this.fromScreen).Equals((object) other.fromScreen) && this.gameToOpen.Equals(other.gameToOpen);
    }

    public override bool Equals(object obj) {
      if (obj == null)
        return false;
      // The same reference is equal without comparing fields.
      if ((object) this == obj)
        return true;
      return obj is ScreenEventMoreGamesClicked && this.Equals((ScreenEventMoreGamesClicked) obj);
    }

    public static bool operator==(ScreenEventMoreGamesClicked left, ScreenEventMoreGamesClicked right) {
      // object.Equals returns true when both are null and false when only one is; otherwise it
      // calls left.Equals(right).
      return object.Equals((object) left, (object) right);
    }

    public static bool operator!=(ScreenEventMoreGamesClicked left, ScreenEventMoreGamesClicked right) {
      return !object.Equals((object) left, (object) right);
    }

    public partial struct XPromoGameData : System.IEquatable<ScreenEventMoreGamesClicked.XPromoGameData> {
      public readonly com.beltelor.LORVARELGame.Configuration.XPromoGridButtonStatefulSettings settings;
      /// <summary>
      /// Future of the game's icon texture, which may not have completed yet.
      /// </summary>
      public readonly com.beltelor.TLPLib.Concurrent.Future<UnityEngine.Texture2D> iconF;

      public XPromoGameData(com.beltelor.LORVARELGame.Configuration.XPromoGridButtonStatefulSettings settings, com.beltelor.TLPLib.Concurrent.Future<UnityEngine.Texture2D> iconF) {
        this.settings = settings;
        this.iconF = iconF;
      }

      public override string ToString() {
        // string.Concat turns a null entry into an empty string.
        return string.Concat(new object[] {
          "XPromoGameData(settings: ",
          this.settings,
          ", iconF: ",
          this.iconF,
          ")"
        });
      }

      /// <summary>
      /// Matches only a boxed XPromoGameData, then defers to the typed Equals.
      /// </summary>
      public override bool Equals(object obj) {
        if (obj == null)
          return false;
        return obj is ScreenEventMoreGamesClicked.XPromoGameData && this.Equals((ScreenEventMoreGamesClicked.XPromoGameData) obj);
      }

      /// <summary>
      /// The struct operators call Equals directly, since a struct operand cannot be null.
      /// </summary>
      public static bool operator==(ScreenEventMoreGamesClicked.XPromoGameData left, ScreenEventMoreGamesClicked.XPromoGameData right) {
        return left.Equals(right);
      }

      public static bool operator!=(ScreenEventMoreGamesClicked.XPromoGameData left, ScreenEventMoreGamesClicked.XPromoGameData right) {
        return !left.Equals(right);
      }
    }
  }

  public class ScreenEventSettingsButtonClick : ScreenEventSimpleButtonClicked {
    /// <summary>
    /// The private constructor leaves this as the only instance, so every settings click pushes the
    /// same object.
    /// </summary>
    public static readonly ScreenEventSettingsButtonClick instance = new ScreenEventSettingsButtonClick();

    private ScreenEventSettingsButtonClick() {
    }
  }

  public class ScreenEventAboutButtonClick : ScreenEventSimpleButtonClicked {
    /// <summary>
    /// Shared instance for about-button clicks; the private constructor prevents more.
    /// </summary>
    public static readonly ScreenEventAboutButtonClick instance = new ScreenEventAboutButtonClick();

    private ScreenEventAboutButtonClick() {
    }
  }

  /// <summary>
  /// Carries the completed-level data for this level type to listeners on the event stream.
  /// </summary>
  public class ScreenEventFinishedFkrLevel : ScreenEvent, System.IEquatable<ScreenEventFinishedFkrLevel> {
    public readonly Assets.Code.Models.LevelCompletedFkrData levelData;

    public ScreenEventFinishedFkrLevel(Assets.Code.Models.LevelCompletedFkrData levelData) {
      this.levelData = levelData;
    }

    public override string ToString() {
      // A null levelData concatenates as an empty string.
      return "ScreenEventFinishedFkrLevel(levelData: " + (object) this.levelData + ")";
    }

    public override int GetHashCode() {
      int num = 0;
      // Zero XOR the data's hash is that hash, so the event hashes like its levelData, or as 0
      // when levelData is null.
      num = num * 397 ^ (this.levelData == (Assets.Code.Models.LevelCompletedFkrData) null ? 0 : this.levelData.GetHashCode());
      return num;
    }

    public bool Equals(ScreenEventFinishedFkrLevel other) {
      // Two events are equal when their levelData values are equal by levelData's own Equals.
      return this.levelData.Equals(other.levelData);
    }

    /// <summary>
    /// Same null, reference and type checks as the more-games event, then the typed compare.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj == null)
        return false;
      if ((object) this == obj)
        return true;
      return obj is ScreenEventFinishedFkrLevel && this.Equals((ScreenEventFinishedFkrLevel) obj);
    }

    public static bool operator==(ScreenEventFinishedFkrLevel left, ScreenEventFinishedFkrLevel right) {
      return object.Equals((object) left, (object) right);
    }

    public static bool operator!=(ScreenEventFinishedFkrLevel left, ScreenEventFinishedFkrLevel right) {
      return !object.Equals((object) left, (object) right);
    }
  }

  /// <summary>
  /// Same shape as ScreenEventFinishedFkrLevel, carrying advanced-level completion data.
  /// </summary>
  public class ScreenEventFinishedAdvancedLevel : ScreenEvent, System.IEquatable<ScreenEventFinishedAdvancedLevel> {
    public readonly Assets.Code.Models.LevelCompletedAdvancedData levelData;

    public ScreenEventFinishedAdvancedLevel(Assets.Code.Models.LevelCompletedAdvancedData levelData) {
      this.levelData = levelData;
    }

    public override string ToString() {
      return "ScreenEventFinishedAdvancedLevel(levelData: " + (object) this.levelData + ")";
    }

    public override int GetHashCode() {
      int num = 0;
      num = num * 397 ^ (this.levelData == (Assets.Code.Models.LevelCompletedAdvancedData) null ? 0 : this.levelData.GetHashCode());
      return num;
    }

    public bool Equals(ScreenEventFinishedAdvancedLevel other) {
      return this.levelData.Equals(other.levelData);
    }

    public override bool Equals(object obj) {
      if (obj == null)
        return false;
      if ((object) this == obj)
        return true;
      return obj is ScreenEventFinishedAdvancedLevel && this.Equals((ScreenEventFinishedAdvancedLevel) obj);
    }

    public static bool operator==(ScreenEventFinishedAdvancedLevel left, ScreenEventFinishedAdvancedLevel right) {
      return object.Equals((object) left, (object) right);
    }

    public static bool operator!=(ScreenEventFinishedAdvancedLevel left, ScreenEventFinishedAdvancedLevel right) {
      return !object.Equals((object) left, (object) right);
    }
  }

  /// <summary>
  /// Same shape again, for the Rc completion data.
  /// </summary>
  public class ScreenEventFinishedRcLevel : ScreenEvent, System.IEquatable<ScreenEventFinishedRcLevel> {
    public readonly Assets.Code.Models.LevelCompletedRcData levelData;

    public ScreenEventFinishedRcLevel(Assets.Code.Models.LevelCompletedRcData levelData) {
      this.levelData = levelData;
    }

    public override string ToString() {
      return "ScreenEventFinishedRcLevel(levelData: " + (object) this.levelData + ")";
    }

    public override int GetHashCode() {
      int num = 0;
      num = num * 397 ^ (this.levelData == (Assets.Code.Models.LevelCompletedRcData) null ? 0 : this.levelData.GetHashCode());
      return num;
    }

    public bool Equals(ScreenEventFinishedRcLevel other) {
      return this.levelData.Equals(other.levelData);
    }

    public override bool Equals(object obj) {
      if (obj == null)
        return false;
      if ((object) this == obj)
        return true;
      return obj is ScreenEventFinishedRcLevel && this.Equals((ScreenEventFinishedRcLevel) obj);
    }

    public static bool operator==(ScreenEventFinishedRcLevel left, ScreenEventFinishedRcLevel right) {
      return object.Equals((object) left, (object) right);
    }

    public static bool operator!=(ScreenEventFinishedRcLevel left, ScreenEventFinishedRcLevel right) {
      return !object.Equals((object) left, (object) right);
    }
  }

  /// <summary>
  /// Carries a url and a callSource string, both of which take part in equality.
  /// </summary>
  public class ScreenEventOpenUrl : ScreenEventSimpleButtonClicked, System.IEquatable<ScreenEventOpenUrl> {
    public readonly string url;
    public readonly string callSource;

    public ScreenEventOpenUrl(string url, string callSource) {
      this.url = url;
      this.callSource = callSource;
    }

    public override string ToString() {
      // A null url or callSource prints as empty text.
      return "ScreenEventOpenUrl(url: " + this.url + ", callSource: " + this.callSource + ")";
    }

    public override int GetHashCode() {
      int num = 0;
      num = num * 397 ^ (this.url == null ? 0 : this.url.GetHashCode());
      // With a null url the first step gives 0, so the result is just the callSource hash; with
      // both fields null it is 0.
      num = num * 397 ^ (this.callSource == null ? 0 : this.callSource.GetHashCode());
      return num;
    }

    public bool Equals(ScreenEventOpenUrl other) {
      // Static string.Equals treats two nulls as equal and a single null as unequal.
      return string.Equals(this.url, other.url) && string.Equals(this.callSource, other.callSource);
    }

    public override bool Equals(object obj) {
      if (obj == null)
        return false;
      if ((object) this == obj)
        return true;
      return obj is ScreenEventOpenUrl && this.Equals((ScreenEventOpenUrl) obj);
    }

    public static bool operator==(ScreenEventOpenUrl left, ScreenEventOpenUrl right) {
      return object.Equals((object) left, (object) right);
    }

    public static bool operator!=(ScreenEventOpenUrl left, ScreenEventOpenUrl right) {
      return !object.Equals((object) left, (object) right);
    }
  }

  public class StartScreenBack : ScreenEventSimpleButtonClicked {
    /// <summary>
    /// Single shared instance, like the other data-free button events.
    /// </summary>
    public static readonly StartScreenBack instance = new StartScreenBack();

    private StartScreenBack() {
    }
  }
}
