// Replacement of the framework's ServerIPGeocodingResult: where a geocoding server places the player's IP address.
namespace com.beltelor.LORVARELGame.Data {
  public class ServerIPGeocodingResult {
    public readonly GeocodingResult result;
    public ServerIPGeocodingResult(GeocodingResult result) { this.result = result; }
  }
}
