using System;
using System.Linq;
using com.beltelor.LORVARELGame.LocalNotifications;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Jobs 13 and 10: the settings and about screens from the start screen; the daily reward's reminder,
  /// scheduled at the start, follows the settings' notifications toggle.</summary>
  public class SettingsTests : MenuTest {
    [Fact]
    public void theReminderIsScheduledForTomorrowAndFollowsTheNotificationsToggle() {
      start();
      var device = LocalNotifications.createInstance();
      var reminder = device.scheduled.Single();
      Assert.Equal((DateTime.Today.AddDays(1), "Daily reward", "Come and get it!"), (reminder.at, reminder.title, reminder.text));
      Assert.Equal("daily_reward", events("local_notification_scheduled").Single()["ud_kind"]);
      click("start/_settings");
      Assert.Equal("Settings", game.screen);
      click(settings + "notifications");
      Assert.Empty(device.scheduled);
      click(settings + "notifications");
      Assert.Single(device.scheduled);
      click(settings + "close");
      Assert.Equal("Start", game.screen);
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, false)]
    [InlineData(RuntimePlatform.IPhonePlayer, true)]
    public void theAboutScreenOpensThePrivacyPolicyBehindTheParentalGateOnIPhonesOnly(RuntimePlatform platform, bool gated) {
      EngineLoop.platform = platform;
      start();
      click("start/_settings");
      click(settings + "about");
      Assert.Equal("About", game.screen);
      click("aboutPrefab(Clone)/privacyPolicy");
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
