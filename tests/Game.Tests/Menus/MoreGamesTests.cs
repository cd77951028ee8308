using System.Linq;
using Assets.Code.Screens.MoreGames;
using com.beltelor.LORVARELGame;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 23: the last level of the last world won, next leads to the finished-all-levels screen, whose more
  /// games button opens the more games screen: the maker's other games the config server's document promotes, a
  /// game's click opening its store page.</summary>
  public class MoreGamesTests : Play.PlayTest {
    [Fact]
    public void theLastLevelWonLeadsToTheMoreGames() {
      // Single quotes become double ones to make the JSON. It is set before startLevel because the
      // loader reads it as the game starts, and the constructor has reset it to None.
      LORVARELGameLoader.remoteConfig = F.some(@"{ 'xpromo': { 'base-url': 'https://promo.example/', 'apps': [
        { 'name': 'Pony Jump', 'bundle-identifier': 'com.example.ponyjump', 'icon-url': 'ponyjump.png', 'is-ad': false }
      ] } }".Replace('\'', '"'));
      startLevel("pony");
      finishLevel();
      click(S + "_finishScreenPrefab(Clone)/_buttons/_next", 100);
      // The second level won is the last, so next leads to the finished-all-levels screen.
      finishLevel();
      click(S + "_finishScreenPrefab(Clone)/_buttons/_next", 50);
      Assert.Equal("FinishedAllLevels", game.screen);
      click<FinishedAllLevelsScreen>("_moreGames", 50);
      Assert.Equal("MoreGames", game.screen);
      var place = Object.FindObjectsOfType<GamePlaceBinding>().Single();
      Assert.Equal("Pony Jump", get<Text>(place, "_name").text);
      click<GamePlaceBinding>("_button");
      click<SelectedGamePopup>("_open");
      // The store page is built from the app's bundle identifier. It is the only URL opened.
      Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=com.example.ponyjump" }, OpenedURLs.all);
    }
  }
}
