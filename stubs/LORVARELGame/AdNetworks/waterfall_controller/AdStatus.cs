// Replacement of the framework's AdStatus: the kinds of answer to an ad load.
namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  public static class AdStatus<A> {
    public sealed class GotAd : IAdStatus<A> {
      public readonly A ad;
      GotAd(A ad) { this.ad = ad; }
      public static GotAd a(A ad) => new GotAd(ad);
    }

    public sealed class Failure : IAdStatus<A> {
      public static readonly Failure generalInstance = new Failure();
      Failure() { }
    }
  }
}
