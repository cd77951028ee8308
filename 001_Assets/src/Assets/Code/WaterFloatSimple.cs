using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// A floater on a car: it tells of each splash into water (or mud, ...), that is of each <see cref="WaterSplash"/>
  /// it enters, with that water's collider.
  /// </summary>
  public class WaterFloatSimple : MonoBehaviour, IMB_OnTriggerEnter2D {
    readonly Subject<Collider2D> _splash = new Subject<Collider2D>();
    public IObservable<Collider2D> splash => _splash;

    public void OnTriggerEnter2D(Collider2D collision) {
      if (collision.GetComponent<WaterSplash>()) _splash.push(collision);
    }
  }
}
