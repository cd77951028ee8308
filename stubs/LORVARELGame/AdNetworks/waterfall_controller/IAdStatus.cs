// Replacement of the framework's IAdStatus: the answer to an ad load, an ad (AdStatus.GotAd) or a failure.
namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  public interface IAdStatus<out A> { }
}
