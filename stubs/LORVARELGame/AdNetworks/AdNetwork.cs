// Replacement of the framework's AdNetwork: the ad networks the game names.
namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdNetwork { NONE, BELTARIX, TapJoy, AdMob }
}
