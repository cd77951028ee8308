/*
 * Tests how LORVARELAnalytics turns game events into what each analytics service gets. Flurry gets
 * string parameters, Firebase gets parameters that are a string, a long or a double, and Google
 * Analytics gets GAEvents. report adds each event to reported in order, which the tests read by
 * index. The tests check the key names per service, how values are typed and trimmed, and which
 * facts are left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Init;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.TLPLib.Functional;
using Xunit;

namespace Game.Tests.Analytics {
  public class AnalyticsEventTests : EngineTest {
    readonly LORVARELAnalytics analytics = new LORVARELAnalytics();

    /// <summary>
    /// s and l wrap a string or a long as a Firebase value; doubles are wrapped directly where
    /// needed.
    /// </summary>
    static OneOf<string, long, double> s(string v) => new OneOf<string, long, double>(v);
    static OneOf<string, long, double> l(long v) => new OneOf<string, long, double>(v);

    [Fact]
    public void levelEventsAreRecordedWithTheirParametersForEveryService() {
      analytics.report(new AE_LevelStarted("w1-3"));
      analytics.report(new AE_LevelFinished("w1-3", won: true, averageFps: 43.5f, triesUntilFirstCompletion: F.some(4u)));

      Assert.Equal(new[] { "level_started", "level_finished" }, analytics.reported.Select(r => r.eventName));
      var started = analytics.reported[0];
      Assert.Equal(new Dictionary<string, string> { { "level", "w1-3" } }, started.flurryParams);
      Assert.Equal(new[] { new GAEvent("level_started", "Started", "w1-3") }, started.gaEvents);

      var finished = analytics.reported[1];
      // Flurry gets every value as text: the bool as "True" and the float as "43.5".
      Assert.Equal(new Dictionary<string, string> {
        { "level", "w1-3" }, { "won", "True" }, { "average_fps", "43.5" }, { "tries_until_first_completion", "4" }
      }, finished.flurryParams);
      // Firebase keeps each value's kind, won as the text "True", the fps as a double and the
      // tries as a long, and its key for the tries differs from Flurry's.
      Assert.Equal(new Dictionary<string, OneOf<string, long, double>> {
        { "level", s("w1-3") }, { "won", s("True") }, { "average_fps", new OneOf<string, long, double>(43.5) },
        { "tries_for_1st_completion", l(4) }
      }, finished.firebaseParams);
      // Google Analytics gets one event per fact, the fps given as a range: 43.5 is reported as
      // "40-45".
      Assert.Equal(new[] {
        new GAEvent("level_finished", "Won", "w1-3"),
        new GAEvent("level_finished", "tries_till_first_completion w1-3", "4"),
        new GAEvent("level_finished", "avg_fps w1-3", "40-45")
      }, finished.gaEvents);
    }

    [Fact]
    public void aLevelFinishedAfterItsFirstCompletionCarriesNoTriesNorFps() {
      // With no tries the tries and fps events are left out, the 59.9 fps included; a loss is
      // labelled "Lost".
      analytics.report(new AE_LevelFinished("w1-3", won: false, averageFps: 59.9f, triesUntilFirstCompletion: F.none<uint>()));
      var finished = analytics.reported.Single();
      Assert.Equal(new[] { new GAEvent("level_finished", "Lost", "w1-3") }, finished.gaEvents);
      Assert.False(finished.flurryParams.ContainsKey("tries_until_first_completion"));
      Assert.False(finished.firebaseParams.ContainsKey("tries_for_1st_completion"));
    }

    [Fact]
    public void aButtonClickHasAnOptionalContextAndItsNameTrimmedForFirebaseOnly() {
      // 120 characters, longer than the 100 Firebase keeps.
      var longName = new string('b', 120);
      analytics.report(new AE_UIButtonClick(longName));
      analytics.report(new AE_UIButtonClick("Buy World", "Desert"));

      var noContext = analytics.reported[0];
      Assert.Equal(s(new string('b', 100)), noContext.firebaseParams["button_name"]);
      Assert.Equal(longName, noContext.flurryParams["button_name"]);
      Assert.False(noContext.flurryParams.ContainsKey("context"));
      // With no context the GA event's category is null.
      Assert.Equal(new GAEvent("ui_button_click", null, longName), noContext.gaEvents.Single());

      var withContext = analytics.reported[1];
      Assert.Equal(s("Desert"), withContext.firebaseParams["context"]);
      Assert.Equal("Desert", withContext.flurryParams["context"]);
      Assert.Equal(new GAEvent("ui_button_click", "Desert", "Buy World"), withContext.gaEvents.Single());
    }

    [Fact]
    public void aLocalNotificationReportsItsTimeOfDayAndItsUserData() {
      var at = new DateTime(2024, 5, 6, 13, 45, 30);
      // Each user data entry becomes a Firebase parameter with "ud_" before its key, so "world" is
      // sent as "ud_world".
      analytics.report(new AE_LocalNotificationScheduled(new LocalNotificationId(7), at, new Dictionary<string, string> { { "world", "2" } }));
      analytics.report(new AE_LocalNotificationOpened(new LocalNotificationId(7), at));

      var scheduled = analytics.reported[0];
      Assert.Equal("local_notification_scheduled", scheduled.eventName);
      Assert.Equal(s("7"), scheduled.firebaseParams["notification_id"]);
      Assert.Equal((l(13), l(45), l(30)), (scheduled.firebaseParams["hour"], scheduled.firebaseParams["minute"], scheduled.firebaseParams["second"]));
      // The time of day counted in seconds: 13 x 3600 + 45 x 60 + 30 = 49530, sent to Flurry as
      // the text "49530".
      Assert.Equal(l(13 * 3600 + 45 * 60 + 30), scheduled.firebaseParams["seconds_from_day_start"]);
      Assert.Equal(s("2"), scheduled.firebaseParams["ud_world"]);
      Assert.Equal("49530", scheduled.flurryParams["seconds_from_day_start"]);
      Assert.Equal(new GAEvent("local_notification_scheduled", "LocalNotificationId(7)"), scheduled.gaEvents.Single());

      var opened = analytics.reported[1];
      Assert.Equal("local_notification_opened", opened.eventName);
      // The opened event has no user data, so no "ud_" keys.
      Assert.DoesNotContain(opened.firebaseParams.Keys, k => k.StartsWith("ud_"));
    }
  }
}
