// Replacement of the framework's AdTargetingData: what ad networks may know of the player; so far the player's
// data-collection consent.
using com.beltelor.LORVARELGame.user_consent;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AdTargetingData {
    public readonly DataCollection dataCollection;
    public AdTargetingData(DataCollection dataCollection) { this.dataCollection = dataCollection; }
    public override string ToString() => $"{nameof(AdTargetingData)}({dataCollection})";
  }
}
