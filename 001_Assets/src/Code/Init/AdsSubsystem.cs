/*
 * Holds exactly one ad backend, either a delayed-init LORVAREL subsystem or a Beltarix API future.
 * Each side is exposed as an Option, which is None when the other side is held.
 */
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Init {
  public class AdsSubsystem {
    public readonly Either<IDelayedInitSubsystem<LORVARELAds>, Future<IBeltarixApi>> either;
    public Option<IDelayedInitSubsystem<LORVARELAds>> lorvarel => either.leftValue;
    public Option<Future<IBeltarixApi>> beltarix => either.rightValue;

    public AdsSubsystem(IDelayedInitSubsystem<LORVARELAds> lorvarel) => either = Either<IDelayedInitSubsystem<LORVARELAds>, Future<IBeltarixApi>>.Left(lorvarel);
    /// <summary>
    /// The future converts implicitly into the right side of the Either.
    /// </summary>
    public AdsSubsystem(Future<IBeltarixApi> beltarix) => either = beltarix;
  }
}
