/*
 * Tests the AdMob ad network provider against AdMobServer, which fills ad units, keeps the
 * requests sent and plays the player's actions of watching, clicking and closing. Each test builds
 * a provider through factory and initData, then moves the engine on with frames. The network's
 * answers and the ad's events come on a later frame, so most steps are followed by frames(1)
 * before anything is asserted. The constructor resets the server and picks Android before each
 * test. The server is reached through static members that every test shares, and the provider is
 * created only on some platforms.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.dispose;
using GoogleMobileAds.Api;
using GoogleMobileAds.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Ads {
  public class AdMobAdNetTests : EngineTest {
    /// <summary>
    /// The ad unit ids the config gives each kind of ad; the server's fill and its recorded
    /// requests are keyed by them.
    /// </summary>
    public const string BANNER = "banner-unit", INTERSTITIAL = "interstitial-unit", REWARDED = "rewarded-unit";

    public AdMobAdNetTests() {
      AdMobServer.reset();
      EngineLoop.platform = RuntimePlatform.Android;
    }

    /// <summary>
    /// Public and static so RewardedAdsTests can build the same network. A childDirected left as
    /// none gives requests no child-directed tag, which is the null expected first at the end of
    /// the request test.
    /// </summary>
    public static AdNetworkProvider.IFactory factory(Option<bool> childDirected = default) =>
      AdMobAdNet.factory(AdNetwork.AdMob, _ => new AdmobCfg(BANNER, INTERSTITIAL, REWARDED, childDirected));

    /// <summary>
    /// Consent defaults to Allowed; the request test passes NotAsked and Denied to see how the
    /// requests change.
    /// </summary>
    public static AdNetworkProvider.InitData initData(DataCollection consent = DataCollection.Allowed) =>
      new AdNetworkProvider.InitData(
        new LORVARELConfig(new LORVARELConfig.Links("")),
        new AdNetworkProvider.Deps(new AdTargetingData(consent))
      );

    /// <summary>
    /// create gives an Option, which is none on Linux; .get here relies on the platform the
    /// constructor or the test has set.
    /// </summary>
    static AdNetworkProvider provider(DataCollection consent = DataCollection.Allowed, Option<bool> childDirected = default) =>
      factory(childDirected).create(initData(consent)).get;

    [Fact]
    public void aRewardedVideoLoadsFromTheNetworksFillAndRewardsThePlayerWhoWatchesItToTheEnd() {
      // With nothing filled the load fails: a frame later no ad is available and show gives none.
      var rewarded = provider().rewarded;
      rewarded.load();
      frames(1);
      Assert.False(rewarded.available.value);
      Assert.True(rewarded.show().isNone);

      AdMobServer.fill(REWARDED);
      rewarded.load();
      // the network's answer comes on the engine's next frame
      Assert.False(rewarded.available.value);
      frames(1);
      Assert.True(rewarded.available.value);

      // show gives the reward as a value that stays none while the ad plays; it only becomes
      // some(true) a frame after the close.
      var earned = rewarded.show().get;
      frames(1);
      AdMobServer.watchToEnd();
      AdMobServer.close();
      Assert.True(earned.value.isNone);
      frames(1);
      Assert.Equal(F.some(true), earned.value);
      // The shown ad is used up, so the video is no longer available.
      Assert.False(rewarded.available.value);
    }

    [Fact]
    public void aRewardedVideoClosedOrLeftEarlyEarnsNothingAndEachShowGetsOnlyItsOwnEnd() {
      var rewarded = provider().rewarded;
      // Three ads are filled for the three rounds; each round loads, shows, plays one action, then
      // closes.
      AdMobServer.fill(REWARDED, 3);
      var results = new List<Option<bool>>();
      foreach (var playerAction in new System.Action[] { AdMobServer.close, AdMobServer.click, AdMobServer.watchToEnd }) {
        rewarded.load();
        frames(1);
        var earned = rewarded.show().get;
        frames(1);
        playerAction();
        AdMobServer.close();
        frames(1);
        results.Add(earned.value);
      }
      // A close or a click before the end earns false and only watching to the end earns true,
      // each show getting its own result.
      Assert.Equal(new[] { F.some(false), F.some(false), F.some(true) }, results);
    }

    [Fact]
    public void soundsAreOffWhileAnAdShowsOnIPhoneOnlyAndNoProviderOnOtherPlatforms() {
      // On iPhone, sounds and the timer are off while the ad is on screen and back on a frame
      // after it closes.
      EngineLoop.platform = RuntimePlatform.IPhonePlayer;
      var iphone = provider();
      AdMobServer.fill(REWARDED);
      iphone.rewarded.load();
      frames(1);
      iphone.rewarded.show();
      frames(1);
      Assert.True(iphone.signals.soundsOffAndTimerPaused.value);
      AdMobServer.close();
      frames(1);
      Assert.False(iphone.signals.soundsOffAndTimerPaused.value);

      // The server is reset so the Android provider starts with no fill or requests left from the
      // iPhone one.
      AdMobServer.reset();
      EngineLoop.platform = RuntimePlatform.Android;
      var android = provider();
      AdMobServer.fill(REWARDED);
      android.rewarded.load();
      frames(1);
      android.rewarded.show();
      frames(1);
      Assert.False(android.signals.soundsOffAndTimerPaused.value);

      EngineLoop.platform = RuntimePlatform.LinuxPlayer;
      // On Linux the factory makes no provider at all.
      Assert.True(factory().create(initData()).isNone);
    }

    [Fact]
    public void anInterstitialIsLoadedAfreshEachTimeAndReportsItsShowClickAndClose() {
      var init = provider().interstitials.init;
      var statuses = new List<IAdStatus<ShowInterstitialFn>>();
      // statuses collects every status the interstitial reports, in order.
      init.statuses.subscribe(NoOpDisposableTracker.instance, statuses.Add);
      init.load();
      frames(1);
      // With no fill the only status is the shared general failure instance.
      Assert.Same(AdStatus<ShowInterstitialFn>.Failure.generalInstance, statuses.Single());

      AdMobServer.fill(INTERSTITIAL, 2);
      init.load();
      // Two loads with two ads filled give two GotAd statuses; the requests count 3 because the
      // first, failed load sent one too.
      init.load();
      frames(1);
      var ads = statuses.OfType<AdStatus<ShowInterstitialFn>.GotAd>().ToArray();
      Assert.Equal(2, ads.Length);
      Assert.Equal(3, AdMobServer.requests.Count(r => r.adUnitId == INTERSTITIAL));

      var events = new List<AdEvent>();
      // show reports success at once; Shown arrives a frame later, then Clicked and Closed in the
      // order the player acted.
      Assert.Same(AdShowResult.success, ads[0].ad.show(events.Add));
      frames(1);
      AdMobServer.click();
      AdMobServer.close();
      frames(1);
      Assert.Equal(new[] { AdEvent.Shown, AdEvent.Clicked, AdEvent.Closed }, events);
    }

    [Fact]
    public void requestsAskForPersonalizedAdsOnlyWithConsentAndAreChildDirectedAsConfigured() {
      // Three providers, one request each: a rewarded, an interstitial and a banner.
      provider(DataCollection.Allowed).rewarded.load();
      provider(DataCollection.NotAsked, childDirected: F.some(true)).interstitials.init.load();
      provider(DataCollection.Denied, childDirected: F.some(false)).banner(BannerCfg.Type.Top).load();
      var requests = AdMobServer.requests.Select(r => r.request).ToArray();
      // The npa extra is "0" only with Allowed consent; NotAsked and Denied both send "1".
      Assert.Equal(new[] { "0", "1", "1" }, requests.Select(r => r.Extras["npa"]));
      // The child-directed tag is null when not configured and otherwise the configured bool.
      Assert.Equal(new bool?[] { null, true, false }, requests.Select(r => r.TagForChildDirectedTreatment));
    }

    [Fact]
    public void aBannerShowsOnlyOnceLoadedAndShownAtTheTopOrAsASmartBannerAtTheBottom() {
      var p = provider();
      var top = p.banner(BannerCfg.Type.Top);
      var bottom = p.banner(BannerCfg.Type.Bottom);
      // Both banners use the one BANNER unit and one ad is filled, so only top, loaded first, gets
      // it.
      AdMobServer.fill(BANNER);
      top.load();
      bottom.load();
      frames(1);
      Assert.True(top.available.value);
      Assert.False(bottom.available.value);
      Assert.Empty(AdMobServer.bannersOnScreen);

      // A loaded banner goes on screen at show without waiting a frame, and hide takes it off at
      // once.
      top.show();
      var shown = AdMobServer.bannersOnScreen.Single();
      Assert.Equal(AdPosition.Top, shown.position);
      Assert.Same(AdSize.Banner, shown.size);
      top.hide();
      Assert.Empty(AdMobServer.bannersOnScreen);

      AdMobServer.fill(BANNER);
      bottom.load();
      // Shown before its load is answered, the bottom banner appears on the frame the ad comes, as
      // a SmartBanner.
      bottom.show();
      frames(1);
      Assert.Same(AdSize.SmartBanner, AdMobServer.bannersOnScreen.Single().size);
    }
  }
}
