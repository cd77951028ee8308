// Replacement of the build information the framework's build step generates into the project (global namespace):
// the empty scene that is loaded to unload the last loaded one, the app's bundle id, the store the build sells
// through (Google Play on Android, the App Store on iPhone, none elsewhere) and the build's more-games page (none).
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

public static class GeneratedBuildInfo {
  public const string emptyScene = "Empty";
  public const string bundleIdentifier = "com.beltelor.kidsracer";

  public static Option<IAP.Store> iapStore =>
    Application.platform == RuntimePlatform.Android ? F.some(new IAP.Store(IAP.StoreKind.GooglePlay, "")) :
    Application.platform == RuntimePlatform.IPhonePlayer ? F.some(new IAP.Store(IAP.StoreKind.AppStore, "")) :
    Option<IAP.Store>.None;

  public static readonly Option<Url> moreGamesUrl = Option<Url>.None;
}
