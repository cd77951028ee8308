/*
 * Keeps the level label shared by the level analytics events and builds the Firebase and Flurry
 * parameter maps, which both start with a "level" entry; subclasses add their own entries and give
 * the event name.
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.TLPLib.Extensions;
using UnityEngine;

namespace Assets.Code.Init {
  public abstract class AE_LevelEvent : IFirebaseEvent, IFlurryEvent {
    public readonly string levelLabel;

    protected AE_LevelEvent(string levelLabel) {
      this.levelLabel = levelLabel;
    }

    /// <summary>
    /// Overrides call this and chain more addAnd calls onto the returned map, so "level" is always
    /// the first entry.
    /// </summary>
    public virtual System.Collections.Generic.IDictionary<string, com.beltelor.TLPLib.Functional.OneOf<string, long, double>> firebaseParams() {
      return com.beltelor.TLPLib.Android.Bindings.com.google.firebase.analytics.FirebaseEvent
        .createEmptyParams()
        .addAnd("level", levelLabel.firebaseParam());
    }

    public virtual System.Collections.Generic.IDictionary<string, string> flurryParams() {
      return FlurryEvent.createEmptyParams().addAnd("level", levelLabel);
    }

    public abstract string eventName { get; }
  }
}
