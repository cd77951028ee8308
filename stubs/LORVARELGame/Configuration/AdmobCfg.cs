// Replacement of the framework's AdmobCfg: the game's AdMob ad units and whether its ad requests are tagged as
// directed at children (None: not tagged).
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  public class AdmobCfg {
    public readonly string bannerId, interstitialId, rewardedId;
    public readonly Option<bool> childDirected;

    public AdmobCfg(string bannerId, string interstitialId, string rewardedId, Option<bool> childDirected) {
      this.bannerId = bannerId;
      this.interstitialId = interstitialId;
      this.rewardedId = rewardedId;
      this.childDirected = childDirected;
    }

    public override string ToString() =>
      $"{nameof(AdmobCfg)}(banner: {bannerId}, interstitial: {interstitialId}, rewarded: {rewardedId}, childDirected: {childDirected})";
  }
}
