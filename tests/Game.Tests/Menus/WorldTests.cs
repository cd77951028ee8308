using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Jobs 16, 7, 9 and 28: the start, the world select (scrolled by the screen's borders) and a locked world's
  /// unlock screen, bought with coins.</summary>
  public class WorldTests : MenuTest {
    [Fact]
    public void playLeadsToTheWorldsAnOpenOneToItsCarsALockedOneToItsUnlockScreen() {
      start();
      gotoWorldSelect();
      clickWorld(0);
      Assert.Equal("CarSelect", game.screen);
      click("Main/additionalButtonsPanel/backButton(Clone)");
      Assert.Equal("WorldSelect", game.screen);
      clickWorld(1);
      Assert.Equal("WorldUnlock", game.screen);
      Assert.Equal("World 2", GameObject.Find(worldUnlock + "_worldName").GetComponent<UnityEngine.UI.Text>().text);
      // One event for each world clicked: world 0 open, world 1 locked.
      Assert.Equal(new[] { "False", "True" }, events("world_selected").Select(e => e["locked"]));
    }

    // Job 28: pointing at the screen's right border scrolls the world buttons (two show at a time) to their end, the
    // left border back to their start
    [Fact]
    public void pointingAtTheScreensBordersScrollsTheWorldsToEitherEnd() {
      start();
      gotoWorldSelect();
      var list = GameObject.Find(worlds).transform;
      var first = list.localPosition.x;
      void point(float x) {
        // 360 is mid-height of a 1280 × 720 screen; 1275 and 5 lie at its right and left borders.
        Mouse.moveTo(new Vector2(x, 360));
        game.frames(30);
        Mouse.moveTo(new Vector2(640, 360)); // away from the borders the list settles
        game.frames(30);
      }
      point(1275);
      // The list moves 200 local units, with 1 unit of tolerance.
      near(first - 200, list.localPosition.x, 1); // the third button (the mini-games') shows
      point(5);
      near(first, list.localPosition.x, 1);
    }

    [Fact]
    public void aWorldIsBoughtWithCoinsForGoodOnceThePlayerHasEnoughAndConfirms() {
      PlayerPrefs.SetInt("currency-total", 4000);
      start();
      gotoWorldSelect();
      clickWorld(1);
      click(worldUnlock + "_buyWithCoins");
      // 4000 coins are fewer than the 5000 price.
      Assert.Contains("coins", dialogText); // not enough: the price is 5000
      Assert.Equal("buying_world", events("not_enough_coins")[0]["context"]);
      dialog("Close");

      // Set between starts, so the next start reads 6000.
      PlayerPrefs.SetInt("currency-total", 6000);
      start();
      gotoWorldSelect();
      clickWorld(1);
      click(worldUnlock + "_buyWithCoins");
      // "No" keeps the screen and the coins.
      dialog("No");
      Assert.Equal("WorldUnlock", game.screen);
      click(worldUnlock + "_buyWithCoins");
      dialog("Yes");
      Assert.Equal("CarSelect", game.screen);
      // 6000 − 5000 = 1000.
      Assert.Equal(1000, PlayerPrefs.GetInt("currency-total"));

      start(); // bought for good
      gotoWorldSelect();
      clickWorld(1);
      Assert.Equal("CarSelect", game.screen);
    }
  }
}
