// Replacement of the library's SinusoidScale: while enabled, the object's scale swings around the scale it had when
// enabled, along a sine wave of the engine's time (shifted by the time shift, so that neighbours can swing out of
// step); disabling it puts that scale back.
using UnityEngine;

namespace com.beltelor.TLPLib.Components.animations {
  public class SinusoidScale : MonoBehaviour {
    [SerializeField] Vector3 _amplitude = new Vector3(0.05f, 0.05f, 0);
    [SerializeField] float _period = 1;

    float timeShift;
    Vector3 baseScale;

    /// <summary>Seconds added to the engine's time for this object's wave.</summary>
    public void setTimeShift(float seconds) => timeShift = seconds;

    void OnEnable() => baseScale = transform.localScale;

    void Update() =>
      transform.localScale = baseScale + _amplitude * Mathf.Sin(2 * Mathf.PI * (Time.time + timeShift) / _period);

    void OnDisable() => transform.localScale = baseScale;
  }
}
