/*
 * Three persisted boolean settings backed by player preferences are created once in the static
 * constructor. Music and local notifications default to on, and accelerometer controls default to
 * off.
 */
using Assets.Code.Init;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code {
  static class Settings {
    public static readonly IRxRef<bool>
      musicEnabled,
      localNotificationsEnabled,
      accelerometerControls;

    static Settings() {
      musicEnabled = PrefVal.player.boolean("music-enabled", true);
      localNotificationsEnabled = PrefVal.player.boolean("local-notifications-enabled", true);
      accelerometerControls = PrefVal.player.boolean("accelerometer-controls", false);
    }
  }
}
