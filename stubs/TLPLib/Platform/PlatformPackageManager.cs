// Replacement of the library's PlatformPackageManager: the platform's package manager. Here the device is the
// stand-in's: the apps installed on it are those named in `installedApps` (none unless a test or the host adds some).
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Platform {
  public class PlatformPackageManager : IPlatformPackageManager {
    public static readonly PlatformPackageManager packageManager = new PlatformPackageManager();

    public readonly HashSet<string> installedApps = new HashSet<string>();

    public bool hasAppInstalled(string bundleIdentifier) => installedApps.Contains(bundleIdentifier);
  }
}
