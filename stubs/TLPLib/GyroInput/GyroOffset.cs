// Replacement of the library's GyroOffset: moves its object by how far the device is tilted (the gyroscope's gravity
// off straight down), up to `maxOffset` in each direction, while it is enabled and the gyroscope is on. `instance`
// is the one in the scene; when there is none, one is made on an object of its own that stays across scenes.
using UnityEngine;

namespace com.beltelor.TLPLib.GyroInput {
  public class GyroOffset : MonoBehaviour {
    static GyroOffset _instance;
    public float maxOffset = 0.5f;
    Vector3 applied;

    public static GyroOffset instance {
      get {
        if (_instance == null) {
          var go = new GameObject(nameof(GyroOffset));
          DontDestroyOnLoad(go);
          _instance = go.AddComponent<GyroOffset>();
        }
        return _instance;
      }
    }

    void Awake() {
      if (_instance == null) _instance = this;
    }

    void Update() {
      var offset = Vector3.zero;
      if (Input.gyro.enabled) {
        var tilt = Input.gyro.gravity;
        offset = new Vector3(Mathf.Clamp(tilt.x, -1, 1), Mathf.Clamp(tilt.y + 1, -1, 1), 0) * maxOffset;
      }
      transform.localPosition += offset - applied;
      applied = offset;
    }

    void OnDisable() {
      transform.localPosition -= applied;
      applied = Vector3.zero;
    }
  }
}
