// Replacement of the framework's LORVARELConfig: the framework's own config (there is no config server, so it holds
// what it is made with); so far its links.
namespace com.beltelor.LORVARELGame.Configuration {
  public class LORVARELConfig {
    public class Links {
      /// <summary>Where the rate-us button sends the player; empty when there is none.</summary>
      public readonly string rate;
      public Links(string rate) { this.rate = rate; }
    }

    public readonly Links links;
    public LORVARELConfig(Links links) { this.links = links; }
  }
}
