using System.Collections.Immutable;
using Assets.Code.Screens.enums;

namespace Assets.Code.Screens {
  public static class ScreenTags {
    static readonly ImmutableSortedSet<ScreenTag> levelStartScreen = ImmutableSortedSet.Create(ScreenTag.AFTER_HOT_RESTART);

    /// <summary>
    /// The tags of a screen. Levels are started from the level select screen, and on the first run from the start
    /// screen: these are where a restart goes back to.
    /// </summary>
    public static ImmutableSortedSet<ScreenTag> tagsFor(GameUsableScreen screen) {
      switch (screen.screenType) {
        case ScreensEnum.LevelSelect:
        case ScreensEnum.Start:
          return levelStartScreen;
        default:
          return ImmutableSortedSet<ScreenTag>.Empty;
      }
    }
  }
}
