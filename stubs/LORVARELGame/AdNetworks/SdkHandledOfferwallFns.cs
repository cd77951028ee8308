// Replacement of the framework's SdkHandledOfferwallFns: an offerwall that the ad network's SDK shows by itself, with
// its own button, which the game turns on and off.
namespace com.beltelor.LORVARELGame.AdNetworks {
  public class SdkHandledOfferwallFns {
    public readonly AdNetwork network;
    public SdkHandledOfferwallFns(AdNetwork network) { this.network = network; }

    public bool enabled { get; private set; }
    public void setEnabled(bool enabled) => this.enabled = enabled;
  }
}
