using Assets.Code.Screens.MoreGames;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 23: the last level of the last world won, next leads to the finished-all-levels screen, whose more
  /// games button opens the more games screen (the maker's other games, none without the cross-promotion server).</summary>
  public class MoreGamesTests : Play.PlayTest {
    [Fact]
    public void theLastLevelWonLeadsToTheMoreGames() {
      startLevel("pony");
      finishLevel();
      click(S + "_finishScreenPrefab(Clone)/_buttons/_next", 100);
      finishLevel();
      click(S + "_finishScreenPrefab(Clone)/_buttons/_next", 50);
      Assert.Equal("FinishedAllLevels", game.screen);
      click<FinishedAllLevelsScreen>("_moreGames", 50);
      Assert.Equal("MoreGames", game.screen);
    }
  }
}
