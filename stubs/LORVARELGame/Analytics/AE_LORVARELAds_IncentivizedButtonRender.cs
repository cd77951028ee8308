// Replacement of the framework's ads analytics event: a "watch a video" button was shown, with whether a video was
// ready then.
using System.Collections.Generic;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_LORVARELAds_IncentivizedButtonRender : IFlurryEvent {
    public readonly bool adAvailable;
    public readonly string place;

    public AE_LORVARELAds_IncentivizedButtonRender(bool adAvailable, string place) {
      this.adAvailable = adAvailable;
      this.place = place;
    }

    public string eventName => "ads_incentivized_button_render";
    public IDictionary<string, string> flurryParams() =>
      new Dictionary<string, string> { { "ad_available", adAvailable.ToString() }, { "place", place } };

    public override string ToString() => $"{nameof(AE_LORVARELAds_IncentivizedButtonRender)}({adAvailable}, {place})";
  }
}
