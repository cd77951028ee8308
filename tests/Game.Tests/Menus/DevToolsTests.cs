using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 60: Main's developer tools, in a development build only: F12 saves a screenshot (a PNG file) into the
  /// game's data folder, F finishes the level being played.</summary>
  public class DevToolsTests : MenuTest {
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void aDevelopmentBuildTakesScreenshotsAndFinishesLevelsByKeys(bool development) {
      // Both builds are run, so any tool that works in a player's build fails the false case.
      EngineLoop.developmentBuild = development;
      start();
      Keyboard.press(KeyCode.F12);
      game.frames(2);
      // This relies on no PNG being in the data folder before the key press.
      Assert.Equal(development ? 1 : 0, Directory.GetFiles(Application.persistentDataPath, "*.png").Length);
      gotoWorldSelect();
      clickWorld(0);
      game.key(KeyCode.Escape); // Android's back button, in any build; keys pressed as the host's key command does
      Assert.Equal("WorldSelect", game.screen);
      playFirstLevel();
      game.key(KeyCode.F);
      // 300 frames give the finish time to reach its screen.
      game.frames(300);
      Assert.Equal(development ? "LevelFinished" : "Play", game.screen);
    }
  }
}
