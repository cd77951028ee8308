/*
 * The tests drive the real start, settings and about screens through MenuTest: each calls start()
 * first, then clicks objects by their scene path and checks game.screen along with what the game
 * leaves behind. That means recorded analytics events, the local notification instance's scheduled
 * list, the background AudioSource, PlayerPrefs and the URLs opened. Toggles are clicked in pairs
 * so that both the off and the on state are checked. The last test is a theory that runs once per
 * platform.
 */
using System;
using System.Linq;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELGame.user_consent;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Jobs 13, 10 and 4: the settings and about screens from the start screen; the daily reward's reminder,
  /// scheduled at the start, follows the settings' notifications toggle; the music toggle silences the next world's
  /// music; About's data-collection toggle asks before it opts out.</summary>
  public class SettingsTests : MenuTest {
    [Fact]
    public void theReminderIsScheduledForTomorrowAndFollowsTheNotificationsToggle() {
      start();
      // The instance is taken once and read again after each toggle click, so its scheduled list
      // shows the reminder being taken away and put back.
      var device = LocalNotifications.createInstance();
      var reminder = device.scheduled.Single();
      // DateTime.Today is today's date at midnight, so AddDays(1) puts the reminder at the start
      // of tomorrow.
      Assert.Equal((DateTime.Today.AddDays(1), "Daily reward", "Come and get it!"), (reminder.at, reminder.title, reminder.text));
      Assert.Equal("daily_reward", events("local_notification_scheduled").Single()["ud_kind"]);
      click("start/_settings");
      Assert.Equal("Settings", game.screen);
      // The first click turns notifications off and empties the schedule; the second turns them on
      // and schedules exactly one reminder again.
      click(settings + "notifications");
      Assert.Empty(device.scheduled);
      click(settings + "notifications");
      Assert.Single(device.scheduled);
      click(settings + "close");
      Assert.Equal("Start", game.screen);
    }

    [Fact]
    public void offTheMusicToggleSilencesTheNextWorldsMusicAndOnAgainItPlays() {
      start();
      click("start/_settings");
      // The music is switched off here, but the check waits until the next world is entered, where
      // the world's clip is loaded but not playing.
      click(settings + "music");
      click(settings + "close");
      gotoWorldSelect();
      clickWorld(1);
      // The same reference is read again after going home and back, so the later asserts rely on
      // Main/backgroundAudio staying in the scene.
      var source = GameObject.Find("Main/backgroundAudio").GetComponent<AudioSource>();
      Assert.Equal(("music world2", false), (source.clip.name, source.isPlaying));
      click("Main/additionalButtonsPanel/backButton(Clone)");
      playFirstLevel();
      Assert.False(source.isPlaying); // nor in a level
      home();
      click("start/_settings");
      click(settings + "music");
      click(settings + "close");
      gotoWorldSelect();
      clickWorld(1);
      Assert.Equal(("music world2", true), (source.clip.name, source.isPlaying));
    }

    [Fact]
    public void aboutsDataCollectionToggleOptsOutOnceThePlayerConfirmsAndBackInAtOnce() {
      start();
      click("start/_settings");
      click(settings + "about");
      click("aboutPrefab(Clone)/dataCollection");
      Assert.StartsWith("Are you sure you want to opt-out of data collection?", dialogText);
      // Saying No leaves consent as it was.
      dialog("No");
      Assert.True(GlobalConsent.dataCollectionAllowedGlobal.value);
      click("aboutPrefab(Clone)/dataCollection");
      dialog("Yes");
      Assert.StartsWith("Opt-out successful.", dialogText);
      dialog("Close");
      // Each read's default is the opposite of the expected value, so the assert fails if the key
      // was never written.
      Assert.Equal(0, PlayerPrefs.GetInt("data-collection-allowed-global", 1));
      // Opting back in asks nothing: the pref reads 1 right after the click.
      click("aboutPrefab(Clone)/dataCollection");
      Assert.Equal(1, PlayerPrefs.GetInt("data-collection-allowed-global", 0));
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, false)]
    [InlineData(RuntimePlatform.IPhonePlayer, true)]
    public void theAboutScreenOpensThePrivacyPolicyBehindTheParentalGateOnIPhonesOnly(RuntimePlatform platform, bool gated) {
      // The platform is set before start() so the screens are built for it.
      EngineLoop.platform = platform;
      start();
      click("start/_settings");
      click(settings + "about");
      Assert.Equal("About", game.screen);
      click("aboutPrefab(Clone)/privacyPolicy");
      // On IPhonePlayer nothing opens until the gate is passed; on Android the URL opens at the
      // click itself.
      if (gated) {
        Assert.Empty(OpenedURLs.all);
        gate();
      }
      Assert.Equal("http://legal.example/KidsPrivacyPolicy.html", OpenedURLs.all.Single());
      Assert.Equal("About", game.screen);
      click("aboutPrefab(Clone)/close");
      Assert.Equal("Settings", game.screen);
    }
  }
}
