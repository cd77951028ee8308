// Replacement of the framework's LocalNotifications: the device's local notifications for the game. There is no
// device here: scheduled notifications are kept in `scheduled` (one per id; scheduling an id again replaces it), and
// opening one (open, as the player would by tapping it; called by a test or the host) sends it to the game through
// receivedNotifications. createInstance gives the device's one; EngineLoop.reset clears it.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Reactive;
using UnityEngine.StandIn;

namespace com.beltelor.LORVARELGame.LocalNotifications {
  public class LocalNotifications {
    public class Scheduled {
      public readonly LocalNotificationId id;
      public readonly DateTime at;
      public readonly string title, text;
      public readonly IDictionary<string, string> userData;

      public Scheduled(LocalNotificationId id, DateTime at, string title, string text, IDictionary<string, string> userData) {
        this.id = id;
        this.at = at;
        this.title = title;
        this.text = text;
        this.userData = userData;
      }

      public override string ToString() => $"{nameof(Scheduled)}({id}, at: {at}, '{title}': '{text}')";
    }

    public class ReceivedNotification {
      public readonly int id;
      public readonly IDictionary<string, string> userData;

      public ReceivedNotification(int id, IDictionary<string, string> userData) {
        this.id = id;
        this.userData = userData;
      }

      public string asString() =>
        $"{nameof(ReceivedNotification)}(id: {id}, userData: {{{string.Join(", ", userData.Select(kv => $"{kv.Key}: {kv.Value}"))}}})";
    }

    static readonly LocalNotifications device = new LocalNotifications();

    static LocalNotifications() {
      EngineLoop.onReset += () => device._scheduled.Clear();
    }

    public static LocalNotifications createInstance() => device;

    readonly List<Scheduled> _scheduled = new List<Scheduled>();
    readonly Subject<ReceivedNotification> _received = new Subject<ReceivedNotification>();

    public IReadOnlyList<Scheduled> scheduled => _scheduled;
    public com.beltelor.TLPLib.Reactive.IObservable<ReceivedNotification> receivedNotifications => _received;

    public void schedule(LocalNotificationId id, DateTime at, string title, string text, IDictionary<string, string> userData) {
      cancelNotification(id);
      _scheduled.Add(new Scheduled(id, at, title, text, userData));
    }

    public void cancelNotification(LocalNotificationId id) => _scheduled.RemoveAll(s => s.id.Equals(id));

    public void cancelAll() => _scheduled.Clear();

    /// <summary>The player opens the scheduled notification: it is no longer scheduled and the game receives it.</summary>
    public void open(LocalNotificationId id) {
      foreach (var s in _scheduled.Where(s => s.id.Equals(id)).ToArray()) {
        _scheduled.Remove(s);
        _received.push(new ReceivedNotification(s.id.id, s.userData));
      }
    }
  }
}
