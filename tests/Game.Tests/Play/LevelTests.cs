using Assets.Code;
using Assets.Code.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.Play {
  public class LevelTests : PlayTest {
    // Job 26: a level started from the start screen has the car at its start and the camera on it; the go button
    // drives it, the camera follows, a coin it meets is collected; the finish line ends the level on the
    // level-finished screen
    [Fact]
    public void aLevelStartedFromTheStartScreenIsDrivenToItsFinish() {
      startLevel();
      Assert.Equal("Play", game.screen);
      near(Vector3.zero, car.transform.position);
      hold("goZone", 20);
      Assert.True(car.body.velocity.x > 0, $"{car.body.velocity}");
      car.body.transform.position = new Vector3(50, 0);
      var coin = collider("coin", tag: "coin");
      car.body.SendMessage("OnTriggerEnter2D", coin);
      game.frames(2);
      Assert.False(coin.gameObject.activeSelf);
      Assert.Equal(1u, play.getCollectibleRx(PlayScreen.Collectible.COINS).value);
      var camera = game.loader.GetComponent<Main>().mainCamera.transform.position;
      Assert.True(camera.x > 50, $"{camera}");

      car.body.SendMessage("OnTriggerEnter2D", GameObject.Find("Level/Finish").GetComponent<Collider2D>());
      game.frames(50);
      Assert.Equal("LevelFinished", game.screen);
    }
  }
}
