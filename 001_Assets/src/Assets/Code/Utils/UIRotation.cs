using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>A UI button's feedback that turns the object while the button is held (rotate on).</summary>
  public class UIRotation : MonoBehaviour {
    [SerializeField] float degreesPerSecond = -360;

    public bool rotate { get; set; }

    void Update() {
      if (rotate) transform.localEulerAngles += new Vector3(0, 0, degreesPerSecond * Time.deltaTime);
    }
  }
}
