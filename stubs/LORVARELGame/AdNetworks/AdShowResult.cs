// Replacement of the framework's AdShowResult: the answer of a network asked to show an ad it has.
namespace com.beltelor.LORVARELGame.AdNetworks {
  public sealed class AdShowResult {
    public static readonly AdShowResult success = new AdShowResult();
    AdShowResult() { }
  }
}
