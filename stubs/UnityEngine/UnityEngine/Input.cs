// Stand-in for UnityEngine.Input: there is no device; keys pressed through the stand-in's Keyboard read as down
// during the frame that follows the press, and the stand-in's Mouse is the left button (0) and the pointer position.
// The gyroscope can be switched on and off; with no device it reads no tilt.
using UnityEngine.StandIn;

namespace UnityEngine {
  public static class Input {
    public static bool GetKeyDown(KeyCode key) => Keyboard.downFrame.TryGetValue(key, out var frame) && frame == Time.frameCount;

    public static readonly Gyroscope gyro = new Gyroscope();

    public static Vector3 mousePosition => Mouse.position;
    /// <summary>The device's acceleration in g, as the stand-in's Accelerometer holds it.</summary>
    public static Vector3 acceleration => Accelerometer.acceleration;
    /// <summary>
    /// Any button but 0 reads as up, unlike Unity, whose right (1) and middle (2) buttons are read.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && Mouse.downFrame == Time.frameCount;
    public static bool GetMouseButton(int button) => button == 0 && Mouse.held;
    public static bool GetMouseButtonUp(int button) => button == 0 && Mouse.upFrame == Time.frameCount;
  }
}
