// The stand-in's accelerometer (not a Unity API): the device's tilt that Input.acceleration reads; a test or the
// host sets it. It starts as a device lying flat, face up.
namespace UnityEngine.StandIn {
  public static class Accelerometer {
    public static Vector3 acceleration = new Vector3(0, 0, -1);
  }
}
