// Replacement of the framework's geocoding result: the country the player is in, by its ISO code.
namespace com.beltelor.LORVARELGame.Data {
  public class GeocodingResult {
    public readonly string countryCode;
    public GeocodingResult(string countryCode) { this.countryCode = countryCode; }
    public override string ToString() => $"{nameof(GeocodingResult)}({countryCode})";
  }
}
