/*
 * Analytics event "world_selected" with the world's name and whether it was locked; Flurry
 * receives them under "world" and "locked", the flag as "True" or "False".
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Init {
  public class AE_WorldSelected : IAnalyticsEvent, INamedAnalyticsEvent, IFlurryEvent {
    public readonly string worldName;
    public readonly bool locked;
    public string eventName => "world_selected";

    public AE_WorldSelected(string worldName, bool locked) {
      this.worldName = worldName;
      this.locked = locked;
    }

    public System.Collections.Generic.IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams()
        .addAnd("world", worldName)
        .addAnd("locked", locked.ToString());
  }
}
