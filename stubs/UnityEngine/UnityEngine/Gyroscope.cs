// Stand-in for UnityEngine.Gyroscope: the device's gyroscope, switched on and off; there is no device, so gravity
// points straight down the screen and the device is never tilted.
namespace UnityEngine {
  public class Gyroscope {
    public bool enabled { get; set; }
    public Vector3 gravity => new Vector3(0, -1, 0);
  }
}
