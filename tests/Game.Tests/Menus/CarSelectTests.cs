using System.Linq;
using Assets.Code;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Jobs 17 and 7: the car select's unlock slot gives the first car to unlock for free, the next one after
  /// its wait or at once for coins.</summary>
  public class CarSelectTests : MenuTest {
    const string slot = carSelect + "carousel/carUnlockPrefab(Clone)";

    static int cars => Object.FindObjectsOfType<CarButton>().Length;

    [Fact]
    public void theFirstCarIsFreeTheNextWaitsItsTimeOrIsBoughtWithCoins() {
      // 1000 coins is less than the 1500 price, so buying must be refused.
      PlayerPrefs.SetInt("currency-total", 1000);
      PlayerPrefs.SetInt("permanent|world2", 1); // the player has the second world, whose cars are to unlock
      start();
      gotoWorldSelect();
      clickWorld(1);
      Assert.Equal(1, cars);
      game.frames(100); // the carousel turns to the slot
      click(slot + "/_unlock", 150);
      Assert.Equal(2, cars);
      Assert.True(shown(slot + "/_waiting"));
      // Just after the unlock the wait shows a second under six hours.
      Assert.Equal("5:59:59", GameObject.Find(slot + "/_timer").GetComponent<UnityEngine.UI.Text>().text);
      click(slot + "/_buyWithCoins"); // 1500 coins
      Assert.Equal("buying_unlock_timer", events("not_enough_coins").Single()["context"]);
      dialog("Close");

      // 2000 − 1500 leaves the 500 checked below. The restart keeps the unlocked car and its
      // running wait.
      PlayerPrefs.SetInt("currency-total", 2000);
      start();
      gotoWorldSelect();
      clickWorld(1);
      Assert.Equal(2, cars);
      click(slot + "/_buyWithCoins");
      dialog("Yes");
      Assert.Equal(500, PlayerPrefs.GetInt("currency-total"));
      click(slot + "/_unlock", 150);
      Assert.Equal(3, cars);
      Assert.False(shown(slot)); // no car left: the slot leaves the carousel
    }
  }
}
