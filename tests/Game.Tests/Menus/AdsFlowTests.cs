using System;
using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Functional;
using GoogleMobileAds.StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 8: the game's ads over AdMob on a phone, started at the first level's load: a rewarded video opens a
  /// locked world for a while; the banner shows on the screens the config names, until no ads is bought; an offerwall a
  /// network offers opens from its button; the remote config may open a world of the day.</summary>
  public class AdsFlowTests : MenuTest {
    static readonly AdmobCfg units = LORVARELConfig.shippedAdmob;
    const string offerwall = "Main/_offerwallButtonPositions/_normalPosition/_button/button";

    [Fact]
    public void aVideoWatchedToTheEndOpensALockedWorldForTheConfigsTime() {
      // Two fills, one for each attempt: the first is closed early, the second is watched.
      AdMobServer.fill(units.rewardedId, 2);
      start(phone: true);
      gotoWorldSelect();
      clickWorld(1);
      Assert.False(shown(worldUnlock + "_watchAd")); // no ads before the first level
      click("Main/additionalButtonsPanel/backButton(Clone)");
      playFirstLevel();
      home();
      gotoWorldSelect();
      clickWorld(1);
      click(worldUnlock + "_watchAd");
      AdMobServer.close(); // closed before its end: no reward
      game.frames(2);
      Assert.Equal("WorldUnlock", game.screen);

      game.frames(1);
      click(worldUnlock + "_watchAd");
      AdMobServer.watchToEnd();
      AdMobServer.close();
      game.frames(2);
      Assert.Equal("CarSelect", game.screen);
      // World index 1 is the one named world2.
      Assert.Equal("world2", events("rv_watched_for_world")[0]["world"]);

      game.frames(100); // its first car to unlock is free, and taken before leaving
      click(carSelect + "carousel/carUnlockPrefab(Clone)/_unlock", 150);
      click("Main/additionalButtonsPanel/backButton(Clone)");
      // 90 × 50 frames is 90 s at 50 frames a second.
      game.frames(90 * 50); // 90 s later the world is locked again
      clickWorld(1);
      Assert.Equal("WorldUnlock", game.screen);
    }

    [Fact]
    public void anOfferwallANetworkOffersOpensFromItsButtonOnTheScreensTheConfigNames() {
      // Set before start, so the ads setup finds an offerwall on offer.
      LORVARELAds.offerwallOffered = F.some(AdNetwork.TapJoy);
      start(phone: true);
      gotoWorldSelect();
      playFirstLevel();
      home();
      Assert.True(shown(offerwall));
      click(offerwall);
      Assert.Equal(1, LORVARELAds.offerwallShows);
      Assert.Equal("Offerwall-click-fixed", events("ui_button_click").Last()["button_name"]);
      click("start/_settings");
      Assert.False(shown(offerwall)); // not on the settings screen
    }

    [Fact]
    public void withDayUnlocksInTheRemoteConfigTheWorldOfTheDayIsOpenTillMidnight() {
      // Written with single quotes and turned into JSON double quotes.
      LORVARELGameLoader.remoteConfig = F.some($"{{ 'game': {Configs.GameConfigTests.GAME} }}".Replace('\'', '"'));
      // the day's world is the day of the year's rest over the worlds: with enough worlds it is one after the second
      // (or the second of two), locked and not the week's (there is none with two worlds; it is the second at first)
      var day = DateTime.Now.DayOfYear;
      // This is the smallest world count from 2 up that meets the rule above. For day 100: 100 % 6
      // = 4 > 1 is the first match, so there are 6 worlds and world 4 is the day's. For n past the
      // day of year, day % n = day, so a match is always found.
      var count = Enumerable.Range(2, 400).First(n => day % n > (n == 2 ? 0 : 1));
      start(built: () => {
        var data = game.loader.GetComponent<Assets.Code.Main>().gameData;
        while (data.worlds.Length < count) Host.Scene.addWorld(data);
      });
      gotoWorldSelect();
      var button = GameObject.Find(worlds).transform.GetChild(day % count).GetComponent<Assets.Code.WorldButton>();
      Assert.Matches(@"^(1?\d|2[0-3]) h$|^\d+:\d\d$", get<UnityEngine.UI.Text>(button, "timeText").text); // under a day
      clickWorld(day % count);
      Assert.Equal("CarSelect", game.screen);
    }

    [Fact]
    public void theBannerShowsOnTheCarSelectNotOnTheWorldSelectAndNeverOnceNoAdsIsBought() {
      // More fills than showings, so an empty banner is never down to the server.
      AdMobServer.fill(units.bannerId, 5);
      start(phone: true);
      gotoWorldSelect();
      playFirstLevel();
      home();
      gotoWorldSelect();
      Assert.Empty(AdMobServer.bannersOnScreen);
      clickWorld(0);
      Assert.Single(AdMobServer.bannersOnScreen);
      click("Main/additionalButtonsPanel/backButton(Clone)");
      Assert.Empty(AdMobServer.bannersOnScreen);

      // Two backs lead from the world select to the start screen.
      click("Main/additionalButtonsPanel/backButton(Clone)");
      click("start/_settings");
      click(settings + "noAds");
      Assert.Equal("NoAds", game.screen);
      // The store approves before the buy click, so the purchase goes through.
      StoreAccount.approvePayment("no_ads");
      click(S + "noAds/_buyOneItem");
      gate();
      Assert.Equal("Settings", game.screen);
      Assert.False(shown(settings + "noAds"));
      click(settings + "close");
      gotoWorldSelect();
      clickWorld(0);
      Assert.Empty(AdMobServer.bannersOnScreen);
    }
  }
}
