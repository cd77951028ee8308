// Replacement of the framework's OfferwallMoreExpensiveThanBanner: whether showing the offerwall pays more than a banner.
namespace com.beltelor.LORVARELGame.AdNetworks {
  public struct OfferwallMoreExpensiveThanBanner {
    public readonly bool value;
    public OfferwallMoreExpensiveThanBanner(bool value) { this.value = value; }
  }
}
