using System;
using Assets.Code;
using UnityEngine;
using Xunit;

namespace Game.Tests.Start {
  /// <summary>Job 1: the game started as the host starts it (its scene and the loader) reaches each flavour's start
  /// screen, whose play button leads on.</summary>
  public class GameStartTests : EngineTest {
    [Theory]
    [InlineData("fkrs", "DailyReward")]
    [InlineData("pony", "PonyCustomize")]
    [InlineData("advanced", "WorldSelect")]
    public void eachFlavourStartsOnItsStartScreenAndPlayLeadsToTheNextScreen(string flavor, string next) {
      // Cleared in finally so later tests do not start with this flavour.
      Environment.SetEnvironmentVariable("KIDSRACER_FLAVOR", flavor);
      try {
        // Without a recorded session, play would go straight into a level, not to the next screen.
        PlayerPrefs.SetInt("game-sessions", 1); // a returning player: a first session's play goes straight into a level
        var game = new Host.Game(FKRsGeneratedBuildInfo.flavor);
        Assert.True(game.runUntilStarted());
        Assert.Equal("Start", game.screen);
        Assert.True(game.click("Main/screens/start/_start"));
        Assert.Equal(next, game.screen);
      }
      finally {
        Environment.SetEnvironmentVariable("KIDSRACER_FLAVOR", null);
      }
    }
  }
}
