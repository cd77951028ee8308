using Assets.Code.MiniGames;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 24: the mini-games button on the start screen leads to the mini-games hub, whose buttons load each
  /// game's scene and show its screen; back returns to the hub.</summary>
  public class MiniGamesTests : MenuTest {
    [Theory]
    [InlineData("memory", "MiniGameMemory")]
    [InlineData("matchShapes", "MiniGameMatchShapes")]
    [InlineData("balloonPopping", "MiniGameBalloonPopping")]
    [InlineData("coloring", "MiniGameColoringBook")]
    [InlineData("puzzle", "MiniGamePuzzle")]
    public void eachGameOfTheHubOpensItsScreenAndBackReturnsToTheHub(string game, string screen) {
      start();
      click("start/_miniGamesSmall/_buttonPrefabSmall(Clone)");
      Assert.Equal("MiniGames", this.game.screen);
      var hub = Object.FindObjectOfType<MiniGamesScreen>();
      this.game.click(get<MiniGameSelectButton>(get<object>(hub, game), "_button").transform.Find("_button").gameObject);
      this.game.frames(50);
      Assert.Equal(screen, this.game.screen);
      click("Main/additionalButtonsPanel/backButton(Clone)", 50);
      Assert.Equal("MiniGames", this.game.screen);
    }
  }
}
