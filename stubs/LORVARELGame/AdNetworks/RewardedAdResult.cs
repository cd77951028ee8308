// Replacement of the framework's RewardedAdResult: a rewarded video being shown: its network, and whether the player
// watched it to the end (videoWatched).
using com.beltelor.TLPLib.Concurrent;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class RewardedAdResult {
    public readonly AdNetwork network;
    public readonly Future<bool> videoWatched;

    public RewardedAdResult(AdNetwork network, Future<bool> videoWatched) {
      this.network = network;
      this.videoWatched = videoWatched;
    }

    public override string ToString() => $"{nameof(RewardedAdResult)}({network}, {videoWatched})";
  }
}
