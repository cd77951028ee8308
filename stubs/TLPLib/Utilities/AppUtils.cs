// Replacement of the library's AppUtils: so far the platform the game is built for, from the one it runs on.
using UnityEngine;

namespace com.beltelor.TLPLib.Utilities {
  public enum AppTargetPlatform { Android, iOS, Standalone }

  public static class AppUtils {
    public static AppTargetPlatform targetPlatform =>
      Application.platform == RuntimePlatform.Android ? AppTargetPlatform.Android :
      Application.platform == RuntimePlatform.IPhonePlayer ? AppTargetPlatform.iOS :
      AppTargetPlatform.Standalone;
  }
}
