/*
 * Analytics event "world_unlock_confirmation" for an attempt to unlock a world: the world, payment
 * method, success flag and price all go to Flurry as text under "world", "method", "success" and
 * "price".
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Init {
  public class AE_WorldUnlockConfirmation : IAnalyticsEvent, INamedAnalyticsEvent, IFlurryEvent {
    /// <summary>
    /// Coins is the only method; its enum name is the text Flurry reports under "method".
    /// </summary>
    public enum Method { Coins }

    public readonly string worldName;
    public readonly Method method;
    public readonly bool success;
    public readonly int price;
    public string eventName => "world_unlock_confirmation";

    public AE_WorldUnlockConfirmation(string worldName, Method method, bool success, int price) {
      this.worldName = worldName;
      this.method = method;
      this.success = success;
      this.price = price;
    }

    public System.Collections.Generic.IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams()
        .addAnd("world", worldName)
        .addAnd("method", method.ToString())
        .addAnd("success", success.ToString())
        .addAnd("price", price.ToString());
  }
}
