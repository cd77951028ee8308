// Replacement of the library's IPlatformPackageManager: what the platform says of the other apps on the device.
namespace com.beltelor.TLPLib.Platform {
  public interface IPlatformPackageManager {
    bool hasAppInstalled(string bundleIdentifier);
  }
}
