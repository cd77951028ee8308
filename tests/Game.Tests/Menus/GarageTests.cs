using System.Linq;
using Assets.Code.Screens.CarCustomization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 21: a car that parts fit, picked on the car select, goes to the garage; its play button leads on to
  /// the level select, its confirm button back to the cars. Jobs 33 and 9: the garage lists the hats in their colours
  /// at their prices; a part picked there stays on the car over a restart.</summary>
  public class GarageTests : MenuTest {
    /// <summary>From the world select: the second world's car (its free car taken first, the next one unlocked).</summary>
    void toGarage() {
      clickWorld(1);
      game.frames(100); // its free car taken first
      // The unlock slot is there only on the first visit. After a restart that car is already
      // taken.
      if (shown(carSelect + "carousel/carUnlockPrefab(Clone)/_unlock")) click(carSelect + "carousel/carUnlockPrefab(Clone)/_unlock", 150);
      game.frames(100); // back to the first page
      click(carSelect + "carousel/gridPrefab(Clone)/buttonPrefab(Clone)", 50);
      Assert.Equal("CarCustomization", game.screen);
    }

    [Theory]
    [InlineData("playButton", "LevelSelect")]
    [InlineData("confirmButton", "CarSelect")]
    public void aCarPickedGoesToTheGarageWhichLeadsToTheLevelsOrBackToTheCars(string button, string next) {
      PlayerPrefs.SetInt("permanent|world2", 1); // the player has the second world, whose cars parts fit
      start();
      gotoWorldSelect();
      toGarage();
      // The second world's car title begins with Car 2.
      Assert.StartsWith("Car 2", get<Text>(Object.FindObjectOfType<CarCustomizationScreen>(), "carTitle").text);
      click<CarCustomizationScreen>(button, 50);
      Assert.Equal(next, game.screen);
    }

    static CarPartListItemSelect[] items => Object.FindObjectsOfType<CarPartListItemSelect>();
    static string price(CarPartListItemSelect item) => get<Text>(item, "priceText").text;
    static bool shows(CarPartListItemSelect item, string part) => get<Component>(item, part).gameObject.activeInHierarchy;

    void press(CarPartListItemSelect item, string button) {
      // A click that cannot reach the button returns false, and the button's name is the message.
      Assert.True(game.click(get<Component>(item, button).gameObject), button);
      game.frames(20);
    }

    [Fact]
    public void theTutorialGivesAHatAnotherColourIsBoughtAtItsPriceAndTheCarKeepsItOverARestart() {
      PlayerPrefs.SetInt("permanent|world2", 1);
      // 300 plus the day's 75 is 375. The 200 hat leaves 175.
      PlayerPrefs.SetInt("currency-total", 300);
      start();
      gotoWorldSelect(); // the day's 75 coins
      toGarage();
      game.frames(150); // the tutorial's hand comes to the hats' tab
      click<CarCustomizationScreen>("accessoriesButton", 50);
      // Before the tutorial's hat is taken, it is the only item listed.
      var free = items.Single();
      press(free, "_selectClick");
      press(free, "_unlockWithCoins"); // free in the tutorial
      game.frames(200);
      // All prices have three digits, so sorting the strings sorts the numbers.
      Assert.Equal(new[] { "100", "100", "200", "200" }, items.Select(price).OrderBy(p => p)); // two hats, red and blue
      var blue = items.First(i => price(i) == "200" && shows(i, "lockedGO"));
      // A locked hat shows no buy button until it is selected.
      Assert.False(shows(blue, "_unlockWithCoins"));
      press(blue, "_selectClick");
      press(blue, "_unlockWithCoins");
      Assert.Equal(175, PlayerPrefs.GetInt("currency-total"));
      click<CarCustomizationScreen>("confirmButton", 50);
      Assert.Equal("CarSelect", game.screen);

      start();
      gotoWorldSelect();
      toGarage();
      game.frames(200);
      // Over the restart the part set is still the one bought for 200.
      Assert.Equal("200", price(items.Single(i => get<GameObject>(i, "setPartGO").activeSelf)));
      // One hat is on the displayed car, not the tutorial's and the bought one both.
      Assert.Equal(1, Object.FindObjectOfType<CarCustomizationScreen>().transform.Find("carDisplayParent").GetChild(0).Find("hat").childCount); // the car shown
    }
  }
}
