/*
 * Tests a rewarded video through AdsSubsystem, built on the AdMob network from AdMobAdNetTests. It
 * checks that the subsystem asks again while it has no ad, rewards a full watch, asks for the next
 * ad once the shown one is over, and gives the same RewardedAds from a later tryInit.
 */
using Assets.Code.Init;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.TLPLib.Functional;
using GoogleMobileAds.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Ads {
  public class RewardedAdsTests : EngineTest {
    public RewardedAdsTests() {
      AdMobServer.reset();
      EngineLoop.platform = RuntimePlatform.Android;
    }

    [Fact]
    public void aRewardedVideoThroughTheAdsSubsystemComesOnceANetworkHasOneAndRewardsTheFullWatch() {
      var subsystem = new AdsSubsystem(new DelayedInitSubsystem<LORVARELAds>(() => F.some(
        new LORVARELAds(new[] { AdMobAdNetTests.factory() }, AdMobAdNetTests.initData())
      )));
      Assert.True(subsystem.beltarix.isNone);
      // tryInit starts the ads; a frame later the first ask has come back empty.
      RewardedAds ads = subsystem.lorvarel.get.tryInit().get;
      frames(1);
      Assert.False(ads.rewardedAdAvailable.value);
      Assert.True(ads.showRewarded("LevelFinished").isNone);

      // asked again while it has none
      AdMobServer.fill(AdMobAdNetTests.REWARDED, 2);
      // 31 seconds is long enough for the subsystem's next ask to be made and answered from the
      // new fill.
      seconds(31);
      Assert.True(ads.rewardedAdAvailable.value);
      var result = ads.showRewarded("LevelFinished").get;
      Assert.Equal(AdNetwork.AdMob, result.network);
      // The ad is used up as soon as it is shown.
      Assert.False(ads.rewardedAdAvailable.value);
      frames(1);
      AdMobServer.watchToEnd();
      AdMobServer.close();
      // The second fill lets the next ad be ready by the time the reward is known.
      frames(2);
      Assert.Equal(F.some(true), result.videoWatched.value);
      // the next one is asked for once this one is over
      Assert.True(ads.rewardedAdAvailable.value);
      Assert.Same(ads, subsystem.lorvarel.get.tryInit().get);
    }
  }
}
