// Replacement of the framework's ShowInterstitialFn: shows a loaded interstitial; the ad's events go to `report`.
using System;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class ShowInterstitialFn {
    readonly Fn<Action<AdEvent>, AdShowResult> fn;
    public ShowInterstitialFn(Fn<Action<AdEvent>, AdShowResult> fn) { this.fn = fn; }
    public AdShowResult show(Action<AdEvent> report) => fn(report);
  }
}
