// Replacement of the framework's AdEvent: what happens to a full-screen ad while it is shown.
namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdEvent { Shown, Clicked, Closed }
}
