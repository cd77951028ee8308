using Assets.Code.Screens.CarCustomization;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 21: a car that parts fit, picked on the car select, goes to the garage; its play button leads on to
  /// the level select, its confirm button back to the cars.</summary>
  public class GarageTests : MenuTest {
    [Theory]
    [InlineData("playButton", "LevelSelect")]
    [InlineData("confirmButton", "CarSelect")]
    public void aCarPickedGoesToTheGarageWhichLeadsToTheLevelsOrBackToTheCars(string button, string next) {
      PlayerPrefs.SetInt("permanent|world2", 1); // the player has the second world, whose cars parts fit
      start();
      gotoWorldSelect();
      clickWorld(1);
      game.frames(100); // its free car taken first
      click(carSelect + "carousel/carUnlockPrefab(Clone)/_unlock", 150);
      game.frames(100); // back to the first page
      click(carSelect + "carousel/gridPrefab(Clone)/buttonPrefab(Clone)", 50);
      Assert.Equal("CarCustomization", game.screen);
      Assert.StartsWith("Car 2", get<UnityEngine.UI.Text>(UnityEngine.Object.FindObjectOfType<CarCustomizationScreen>(), "carTitle").text);
      click<CarCustomizationScreen>(button, 50);
      Assert.Equal(next, game.screen);
    }
  }
}
