// Replacement of the library's IFirebaseEvent: an event as Firebase Analytics takes it, a name and typed parameters.
using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Android.Bindings.com.google.firebase.analytics {
  public interface IFirebaseEvent {
    string eventName { get; }
    IDictionary<string, OneOf<string, long, double>> firebaseParams();
  }
}
