// Stand-in for GoogleMobileAds.Api.Reward: what watching a rewarded video to its end earns, as its ad unit says.
using System;

namespace GoogleMobileAds.Api {
  public class Reward : EventArgs {
    public string Type { get; set; }
    public double Amount { get; set; }
  }
}
