/*
 * Defines the screen events raised by button presses. Most carry no data, so each keeps one shared
 * static instance behind a private constructor. Restart, refill and back carry readonly fields
 * that are set once at construction. Every subclass of ScreenEventSimpleButtonClicked prints only
 * its runtime type name, while ScreenEventRefillClicked derives from ScreenEvent directly and
 * writes its own ToString.
 */
namespace Assets.Code.Screens.Events {
  public abstract class ScreenEventSimpleButtonClicked : ScreenEvent {
    public override string ToString() {
      // GetType() returns the runtime subclass, so this one override names every derived event:
      // ScreenEventHomeClicked prints [ScreenEventHomeClicked]. Fields such as firstTimeExperience
      // or the back tags do not appear in the output.
      return $"[{GetType().Name}]";      
    }
  }
  
  public class ScreenEventRestartClicked : ScreenEventSimpleButtonClicked {
    public readonly bool firstTimeExperience;

    /// <summary>
    /// Unlike its siblings, this factory builds a new object on every call, because the flag can
    /// differ from event to event. The private constructor makes this the only way to create one.
    /// </summary>
    public static ScreenEventRestartClicked instance(bool firstTimeExperience) {
      return new ScreenEventRestartClicked(firstTimeExperience);
    }
    
    private ScreenEventRestartClicked(bool firstTimeExperience) {
      this.firstTimeExperience = firstTimeExperience;
    }
  }
  
  public class ScreenEventStartScreenPlayClicked : ScreenEventSimpleButtonClicked {
    /// <summary>
    /// Single shared instance; the private constructor prevents any other, so every sender passes
    /// this same object.
    /// </summary>
    public static readonly ScreenEventStartScreenPlayClicked instance = new ScreenEventStartScreenPlayClicked();
    private ScreenEventStartScreenPlayClicked() {}
  }

  public class ScreenEventBuyBoxClicked : ScreenEventSimpleButtonClicked {
    public static readonly ScreenEventBuyBoxClicked instance = new ScreenEventBuyBoxClicked();
    private ScreenEventBuyBoxClicked() {}
  }

  public class ScreenEventNeedMoreCoins : ScreenEventSimpleButtonClicked {
    public static readonly ScreenEventNeedMoreCoins instance = new ScreenEventNeedMoreCoins();
    private ScreenEventNeedMoreCoins() {}
  }

  /// <summary>
  /// Not a simple-button event, so it does not inherit the type-name-only ToString and prints both
  /// of its fields instead.
  /// </summary>
  public class ScreenEventRefillClicked : ScreenEvent {
    public readonly Mode mode;
    public readonly string analyticsScreenName;

    public ScreenEventRefillClicked(Mode mode, string analyticsScreenName) {
      this.mode = mode;
      this.analyticsScreenName = analyticsScreenName;
    }

    public enum Mode { Free, Buy, WatchAd }

    public override string ToString() {
      return $"{nameof(ScreenEventRefillClicked)}[" +
        $"{nameof(mode)}: {mode}, " +
        $"{nameof(analyticsScreenName)}: {analyticsScreenName}" +
      "]";
    }
  }

  public class ScreenEventNoAdsClicked : ScreenEventSimpleButtonClicked {
    public static readonly ScreenEventNoAdsClicked instance = new ScreenEventNoAdsClicked();
    private ScreenEventNoAdsClicked() {}
  }

  public class ScreenEventCarSelectClicked : ScreenEventSimpleButtonClicked {
    public static readonly ScreenEventCarSelectClicked instance = new ScreenEventCarSelectClicked();
    private ScreenEventCarSelectClicked() { }
  }

  public class ScreenEventBackClicked : ScreenEventSimpleButtonClicked {
    /// <summary>
    /// Sorted immutable set of ScreenTag values. It is empty in default_, and the inherited
    /// ToString does not print it.
    /// </summary>
    public readonly System.Collections.Immutable.ImmutableSortedSet<ScreenTag> skipIfContainsAnyOfTheseTags;

    /// <summary>
    /// Shared event with no tags. The constructor stays public so callers can build a back event
    /// that carries a tag set.
    /// </summary>
    public static readonly ScreenEventBackClicked default_ = 
      new ScreenEventBackClicked(System.Collections.Immutable.ImmutableSortedSet<ScreenTag>.Empty);

    public ScreenEventBackClicked(System.Collections.Immutable.ImmutableSortedSet<ScreenTag> skipIfContainsAnyOfTheseTags) {
      this.skipIfContainsAnyOfTheseTags = skipIfContainsAnyOfTheseTags;
    }
  }

  public class ScreenEventNextLevelClicked : ScreenEventSimpleButtonClicked {
    public static readonly ScreenEventNextLevelClicked instance = new ScreenEventNextLevelClicked();
    private ScreenEventNextLevelClicked() {}
  }

  public class ScreenEventHomeClicked : ScreenEventSimpleButtonClicked {
    public static readonly ScreenEventHomeClicked instance = new ScreenEventHomeClicked();
    private ScreenEventHomeClicked() {}
  }

  public class ScreenEventLevelSelectClicked : ScreenEventSimpleButtonClicked {
    public static readonly ScreenEventLevelSelectClicked instance = new ScreenEventLevelSelectClicked();
    private ScreenEventLevelSelectClicked() {}
  }

  public class ScreenEventContinueClicked : ScreenEventSimpleButtonClicked {
    public static readonly ScreenEventContinueClicked instance = new ScreenEventContinueClicked();
    private ScreenEventContinueClicked() {}
  }
}
