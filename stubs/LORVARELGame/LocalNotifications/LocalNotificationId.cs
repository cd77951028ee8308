// Replacement of the framework's LocalNotificationId: the id of a scheduled local notification.
using System;

namespace com.beltelor.LORVARELGame.LocalNotifications {
  public struct LocalNotificationId : IEquatable<LocalNotificationId> {
    public readonly int id;
    public LocalNotificationId(int id) { this.id = id; }

    public bool Equals(LocalNotificationId other) => id == other.id;
    public override bool Equals(object obj) => obj is LocalNotificationId other && Equals(other);
    public override int GetHashCode() => id;
    public override string ToString() => $"{nameof(LocalNotificationId)}({id})";
  }
}
