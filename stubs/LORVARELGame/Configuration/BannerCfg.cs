// Replacement of the framework's BannerCfg: so far the kinds of banner the framework places.
namespace com.beltelor.LORVARELGame.Configuration {
  public class BannerCfg {
    public enum Type { Top, Bottom }
  }
}
