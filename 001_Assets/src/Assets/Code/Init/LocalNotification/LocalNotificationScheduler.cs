using System;
using System.Collections.Generic;
using Assets.Code.Daily;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.TLPLib.Logger;

namespace Assets.Code.Init.LocalNotification {
  /// <summary>
  /// Schedules the game's local notifications: the daily reward is ready, a world unlocks. Each kind has its own id,
  /// so scheduling it again replaces the earlier one. The notifications carry user data that marks them as the
  /// game's, so an opened one is told apart from others; each scheduled one is reported to analytics.
  /// </summary>
  public static class LocalNotificationScheduler {
    public static readonly LocalNotificationId DAILY_REWARD = new LocalNotificationId(1);
    public static readonly LocalNotificationId WORLD_UNLOCK = new LocalNotificationId(2);

    const string SOURCE_KEY = "source", SOURCE = "local_notification_scheduler", KIND_KEY = "kind";

    public static bool checkUserDataIsLocalNotification(IDictionary<string, string> notification) =>
      notification != null && notification.TryGetValue(SOURCE_KEY, out var source) && source == SOURCE;

    public static void scheduleUnlockWorldNotification(
      LocalNotifications notifications, DateTime unlockTime, NotificationTexts texts, ILog log,
      LORVARELAnalytics analytics
    ) => schedule(notifications, WORLD_UNLOCK, "world_unlock", unlockTime, texts, log, analytics);

    public static void scheduleDailyRewardNotification(
      LocalNotifications notifications, DateTime rewardAvailableAt, NotificationTexts texts, ILog log,
      LORVARELAnalytics analytics
    ) => schedule(notifications, DAILY_REWARD, "daily_reward", rewardAvailableAt, texts, log, analytics);

    static void schedule(
      LocalNotifications notifications, LocalNotificationId id, string kind, DateTime at, NotificationTexts texts,
      ILog log, LORVARELAnalytics analytics
    ) {
      if (at <= DateTime.Now) {
        if (log.isDebug()) log.debug($"Not scheduling the {kind} notification: {at} has passed");
        return;
      }
      var userData = new Dictionary<string, string> { { SOURCE_KEY, SOURCE }, { KIND_KEY, kind } };
      notifications.schedule(id, at, texts.title, texts.text, userData);
      analytics.report(new AE_LocalNotificationScheduled(id, at, userData));
      if (log.isDebug()) log.debug($"Scheduled the {kind} notification at {at}: {texts}");
    }
  }
}
