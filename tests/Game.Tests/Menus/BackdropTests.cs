using UnityEngine;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 2: the backdrop and music are the selected world's (the start screen selects the first world); the
  /// music starts with a world's and plays in its levels, and stops when a level is left.</summary>
  public class BackdropTests : MenuTest {
    static SpriteRenderer backdrop => GameObject.Find("Main/background").GetComponent<SpriteRenderer>();
    static AudioSource music => GameObject.Find("Main/backgroundAudio").GetComponent<AudioSource>();

    static void isWorlds(int n, bool playing) {
      Assert.Equal("backdrop world" + n, backdrop.sprite.name);
      // Compared as one tuple, so a failure shows the clip and its playing state together.
      Assert.Equal(("music world" + n, playing), (music.clip.name, music.isPlaying));
    }

    [Fact]
    public void theBackdropAndMusicAreTheSelectedWorldsAndStopInALevel() {
      start();
      isWorlds(1, playing: true);
      gotoWorldSelect();
      clickWorld(1);
      isWorlds(2, playing: true);
      click("Main/additionalButtonsPanel/backButton(Clone)");
      // Car select to world select, then to the start screen.
      click("Main/additionalButtonsPanel/backButton(Clone)");
      Assert.Equal("Start", game.screen);
      isWorlds(1, playing: true);
      gotoWorldSelect();
      playFirstLevel();
      isWorlds(1, playing: true);
      home();
      // After the level is left, the music stays stopped on the start screen too.
      isWorlds(1, playing: false);
    }
  }
}
