using System.Linq;
using Assets.Code;
using com.beltelor.LORVARELGame;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Menus {
  /// <summary>Jobs 19, 18, 9 and 15: a level driven to its finish ends on the world's level-finished screen (with coins
  /// and a prize box in the kids racer, the place and its trophy in a race, plain in the pony game), whose buttons lead
  /// on; the next level opens on the level select, also after a restart; the rate-us mascot may come on a won level.</summary>
  public class LevelFinishTests : Play.PlayTest {
    const string finish = S + "_finishScreenPrefab(Clone)/";

    [Fact]
    public void aLevelWonGivesCoinsFromItsPrizeBoxAndOpensTheNextLevelForGood() {
      start();
      gotoWorldSelect();
      playFirstLevel();
      finishLevel();
      var coins = PlayerPrefs.GetInt("currency-total");
      Assert.True(coins > 75, $"{coins}"); // the daily reward's and the level's
      Assert.False(shown(finish + "_buttons/_next")); // the box first
      // The prize box is opened first. Only then do the next buttons show.
      click(finish + "winningsBox/coinsToClick/next", 300);
      click(finish + "_buttons/_next", 100);
      Assert.Equal("Play", game.screen);
      // Entry 1 is the second level started, the one opened by the win.
      Assert.Equal("world1 Level 2", events("level_started")[1]["level"]);

      // After the restart the second level still plays, so the unlock was kept.
      start();
      clickSecondLevel();
      Assert.Equal("Play", game.screen);
    }

    // Jobs 15 and 14: with a rate link in the config server's document, after a won level's prize box, a player who
    // has played its time (two minutes) meets the rate-us mascot; one who does not like the game types where it can
    // improve into the dialog's text field, which is sent
    [Fact]
    public void aDislikingPlayersFeedbackTypedIntoTheDialogIsSent() {
      LORVARELGameLoader.remoteConfig = F.some(@"{ ""lorvarel"": { ""links"": { ""rate"": ""market://details?id=kids.racer"" } } }");
      // 119,000 is one second short of 120,000, two minutes in milliseconds.
      PlayerPrefs.SetInt("total-time-v2", 119_000); // the level's play makes it two minutes
      start();
      var rateUs = game.loader.GetComponent<Main>().rateUs;
      gotoWorldSelect();
      playFirstLevel();
      finishLevel();
      click(finish + "winningsBox/coinsToClick/next", 300);
      // The rate-us mascot is clicked where it sits, at its small position.
      Assert.True(game.click(get<Transform>(rateUs, "mascotPosSmall").gameObject));
      dialog("No");
      Assert.Equal("Where can we improve?", dialogText);
      // The dialog's field is the last input field found.
      Object.FindObjectsOfType<InputField>().Last().text = "More trucks";
      dialog("Submit");
      // The feedback goes out with the game's name put in front.
      Assert.Equal("[Kids Racer] More trucks", WebRequests.sent.Single().formFields["data"]);
    }

    /// <summary>From the start screen, the first world's car and its second level's button.</summary>
    void clickSecondLevel() {
      gotoWorldSelect();
      clickWorld(0);
      click(carSelect + "carousel/gridPrefab(Clone)/buttonPrefab(Clone)");
      // Index 1 is the second level.
      click(levels, 1, frames: 100);
    }

    [Fact]
    public void theLevelSelectKeepsALevelLockedUntilTheOneBeforeIsWon() {
      start();
      clickSecondLevel();
      // The first level was never won, so the click leaves the level select as it is.
      Assert.Equal("LevelSelect", game.screen);
    }

    [Fact]
    public void aRaceWhoseOpponentFinishedFirstEndsOnTheRaceScreenWithSecondPlaceAndItsTrophy() {
      // The race is put into the first world in the built callback, before the menus read it.
      start(built: () => Host.Scene.race(game.loader.GetComponent<Assets.Code.Main>().gameData.worlds[0]));
      gotoWorldSelect();
      playFirstLevel();
      var opponent = GameObject.Find("Level/opponent").GetComponent<Assets.Code.BaseCar>().body;
      // The opponent reaches the finish trigger before the player, so the player comes second.
      opponent.SendMessage("OnTriggerEnter2D", GameObject.Find("Level/Finish").GetComponent<Collider2D>());
      finishLevel();
      Assert.Equal("2nd", GameObject.Find(finish + "winningBoxRc/placeText").GetComponent<Text>().text);
      Assert.Equal("trophy_second", GameObject.Find(finish + "winningBoxRc/placeTrophy").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void aPonyLevelEndsOnThePlainFinishScreenWhoseHomeLeadsToTheStart() {
      startLevel("pony");
      finishLevel();
      // Event parameters are strings, so the flag reads "True".
      Assert.Equal("True", events("level_finished")[0]["won"]);
      click(finish + "_buttons/_home", 50);
      Assert.Equal("Start", game.screen);
    }
  }
}
