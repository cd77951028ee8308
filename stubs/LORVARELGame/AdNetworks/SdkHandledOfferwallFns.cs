// Replacement of the framework's SdkHandledOfferwallFns: an offerwall that the ad network's SDK shows by itself.
namespace com.beltelor.LORVARELGame.AdNetworks {
  public class SdkHandledOfferwallFns {
    public readonly AdNetwork network;
    public SdkHandledOfferwallFns(AdNetwork network) { this.network = network; }
  }
}
