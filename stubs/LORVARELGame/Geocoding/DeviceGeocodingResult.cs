// Replacement of the framework's DeviceGeocodingResult: where the device says the player is.
namespace com.beltelor.LORVARELGame.Data {
  public class DeviceGeocodingResult {
    public readonly GeocodingResult result;
    public DeviceGeocodingResult(GeocodingResult result) { this.result = result; }
  }
}
