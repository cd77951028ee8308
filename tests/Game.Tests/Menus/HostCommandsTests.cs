using Assets.Code.Currency;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>The host's typed clicks name the n-th of several buttons of one name; its console command shows
  /// the debug console (job 60), whose commands act on the game.</summary>
  public class HostCommandsTests : MenuTest {
    [Fact]
    public void theSecondOfTheSameNamedWorldButtonsIsClickedByItsNumber() {
      const string worldButton = worlds + "/_worldButtonPrefab(Clone)/background";
      start();
      gotoWorldSelect();
      // Numbers count from 1, so 3 fails with two worlds and 2 is the second.
      Assert.False(game.click(worldButton, 3)); // two worlds
      Assert.True(game.click(worldButton, 2));
      Assert.Equal("WorldUnlock", game.screen);
      Assert.Equal("World 2", GameObject.Find(worldUnlock + "_worldName").GetComponent<Text>().text);
    }

    [Fact]
    public void theConsoleShownListsTheCommandsRegisteredSoFarAndAddCoinsAddsToTheCoinsShown() {
      start();
      Assert.Empty(game.console()); // a player's build has none
      // Set after start, and still the console shows commands, so they are read when the console
      // is shown.
      EngineLoop.developmentBuild = true;
      Assert.Contains("Unlock stuff/Unlock all worlds", game.console());
      gotoWorldSelect();
      clickWorld(0);
      var amount = get<Text>(Object.FindObjectOfType<GameCoinsView>(), "_amount");
      // Add coins adds 2500 to the amount shown.
      var coins = int.Parse(amount.text) + 2500;
      Assert.Equal($"{coins}", game.console("FKRsStateModel/Add coins").get);
      game.frames(30); // counted up
      Assert.Equal($"{coins}", amount.text);
    }
  }
}
