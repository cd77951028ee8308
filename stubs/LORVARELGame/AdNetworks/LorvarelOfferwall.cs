// Replacement of the framework's LorvarelOfferwall: an offerwall of an ad network, shown by the game or by the SDK.
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class LorvarelOfferwall {
    public readonly Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns;
    public readonly OfferwallMoreExpensiveThanBanner moreExpensiveThanBanner;

    public LorvarelOfferwall(GameHandledOfferwallFns fns, OfferwallMoreExpensiveThanBanner moreExpensiveThanBanner) {
      this.fns = Either<GameHandledOfferwallFns, SdkHandledOfferwallFns>.Left(fns);
      this.moreExpensiveThanBanner = moreExpensiveThanBanner;
    }

    public AdNetwork network => fns.fold(g => g.network, s => s.network);
  }
}
