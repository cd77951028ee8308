/*
 * Analytics event "car_selected" carrying the chosen car's id; its Flurry parameters hold that id
 * under the single key "car".
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Init {
  public class AE_CarSelected : IAnalyticsEvent, INamedAnalyticsEvent, IFlurryEvent {
    public readonly string carId;
    public string eventName => "car_selected";

    public AE_CarSelected(string carId) {
      this.carId = carId;
    }

    public System.Collections.Generic.IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams()
        .addAnd("car", carId);
  }
}
