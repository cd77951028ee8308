/*
 * Describes a local notification event for Google Analytics, Firebase and Flurry. The event is
 * either a notification being scheduled or one being opened. The base class holds the notification
 * id, its time and optional user data, and the two subclasses only supply the event name. Firebase
 * parameters give the time in several forms plus each user data entry. Flurry parameters are that
 * same map with every value turned to text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.TLPLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Init {
  public abstract class AE_LocalNotificationBase : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent {
    readonly LocalNotificationId id;
    readonly DateTime at;
    readonly Option<IDictionary<string, string>> userDataOpt;

    public AE_LocalNotificationBase(
      LocalNotificationId id, DateTime at, IDictionary<string, string> userData = null
    ) {
      this.id = id;
      this.at = at;
      this.userDataOpt = userData.opt();
    }

    public GAEvent toGA() { return new GAEvent(eventName, id.ToString()); }

    public IDictionary<string, OneOf<string, long, double>> firebaseParams() {
      var dict = 
        FirebaseEvent.createEmptyParams()
        .addAnd("notification_id", id.id.ToString().firebaseParam())
        .addAnd("at", at.ToString().firebaseParam())
        .addAnd("hour", FirebaseEvent.param(at.Hour))
        .addAnd("minute", FirebaseEvent.param(at.Minute))
        .addAnd("second", FirebaseEvent.param(at.Second))
        .addAnd("seconds_from_day_start", (at - at.Date).TotalSeconds.roundToLong().firebaseParam());

      foreach (var userData in userDataOpt) {
        foreach (var kv in userData) 
          dict.Add($"ud_{kv.Key}", kv.Value.firebaseParam());
      }

      return dict;
    }

    public IDictionary<string, string> flurryParams() {
      // Builds the Firebase map first and then converts each value to text: strings stay as they
      // are, and longs and doubles use ToString.
      return firebaseParams().ToDictionary(
        a => a.Key, a => a.Value.fold(s => s, l => l.ToString(), d => d.ToString())
      );
    }

    public abstract string eventName { get; }
  }

  public class AE_LocalNotificationScheduled : AE_LocalNotificationBase {
    public AE_LocalNotificationScheduled(
      LocalNotificationId id, DateTime at, IDictionary<string, string> userData = null
    ) : 
      base(id, at, userData) {}

    public override string eventName => "local_notification_scheduled";
  }

  public class AE_LocalNotificationOpened : AE_LocalNotificationBase {
    public AE_LocalNotificationOpened(
      LocalNotificationId id, DateTime at, IDictionary<string, string> userData = null
    ) : 
      base(id, at, userData) {}

    public override string eventName => "local_notification_opened";
  }
}
