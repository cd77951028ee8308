using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Moves its object back and forth along a line, on a sine wave around where it started.</summary>
  public class SinusoidMove : MonoBehaviour, IMB_Awake, IMB_Update {
    [SerializeField] Vector3 amplitude = new Vector3(0, 10, 0);
    [SerializeField] float frequency = 1;

    Vector3 startPosition;
    float time;

    public void Awake() => startPosition = transform.localPosition;

    public void Update() {
      time += Time.deltaTime;
      transform.localPosition = startPosition + amplitude * Mathf.Sin(2 * Mathf.PI * frequency * time);
    }
  }
}
