/*
 * Records the result of a parental gate check. Google Analytics gets one event labelled "Success"
 * or "Failed". Firebase and Flurry each get a map with a single "passed" entry that holds the bool
 * as text.
 */
using System.Collections.Generic;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Init {
  public class AE_ParentalGate : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent {
    public readonly bool passed;

    public AE_ParentalGate(bool passed) {
      this.passed = passed;
    }

    public GAEvent toGA() {
      return new GAEvent(eventName, passed ? "Success" : "Failed");
    }

    public IDictionary<string, OneOf<string, long, double>> firebaseParams() {
      // bool.ToString gives "True" or "False", so Firebase receives a string here rather than a
      // number.
      return FirebaseEvent.createEmptyParams().addAnd("passed", passed.ToString().firebaseParam());
    }

    public IDictionary<string, string> flurryParams() {
      return FlurryEvent.createEmptyParams().addAnd("passed", passed.ToString());
    }

    public string eventName => "parental_gate";
  }
}
