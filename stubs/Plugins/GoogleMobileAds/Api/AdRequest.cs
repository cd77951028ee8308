// Stand-in for GoogleMobileAds.Api.AdRequest: what an ad load asks the network for: extras (e.g. "npa" = "1" for
// non-personalized ads), the child-directed tag when it is set, and the test devices.
using System.Collections.Generic;
using System.Collections.Immutable;

namespace GoogleMobileAds.Api {
  public class AdRequest {
    public ImmutableDictionary<string, string> Extras { get; }
    public bool? TagForChildDirectedTreatment { get; }
    public ImmutableList<string> TestDevices { get; }

    AdRequest(ImmutableDictionary<string, string> extras, bool? tagForChildDirectedTreatment, ImmutableList<string> testDevices) {
      Extras = extras;
      TagForChildDirectedTreatment = tagForChildDirectedTreatment;
      TestDevices = testDevices;
    }

    public class Builder {
      readonly Dictionary<string, string> extras = new Dictionary<string, string>();
      readonly List<string> testDevices = new List<string>();
      bool? childDirected;

      public Builder AddExtra(string key, string value) {
        extras[key] = value;
        return this;
      }

      public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) {
        childDirected = tagForChildDirectedTreatment;
        return this;
      }

      public Builder AddTestDevice(string deviceId) {
        testDevices.Add(deviceId);
        return this;
      }

      public AdRequest Build() =>
        new AdRequest(extras.ToImmutableDictionary(), childDirected, testDevices.ToImmutableList());
    }
  }
}
