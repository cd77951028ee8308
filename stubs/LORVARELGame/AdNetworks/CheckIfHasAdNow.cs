// Replacement of the framework's CheckIfHasAdNow: asks a network, just before an ad is shown, whether it has one.
namespace com.beltelor.LORVARELGame.AdNetworks {
  public delegate bool CheckIfHasAdNow();
}
