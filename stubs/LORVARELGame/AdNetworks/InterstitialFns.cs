// Replacement of the framework's InterstitialFns: a network's interstitials, as a waterfall step.
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class InterstitialFns {
    public readonly AdWaterfallInit<ShowInterstitialFn> init;
    public InterstitialFns(AdWaterfallInit<ShowInterstitialFn> init) { this.init = init; }
  }
}
