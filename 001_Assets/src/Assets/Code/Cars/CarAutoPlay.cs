using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// Drives a car with nobody at the controls (a race opponent, a mini-game's car): full speed ahead once it may go,
  /// until it reaches the finish.
  /// </summary>
  public class CarAutoPlay : MonoBehaviour, IMB_Start, IMB_FixedUpdate {
    public BaseCar car;
    public bool go;

    readonly IRxRef<bool> _finished = RxRef.a(false);
    public IRxVal<bool> finished => _finished;

    public void Start() => car.finishTrigger.subscribe(gameObject, _ => _finished.value = true);

    public void FixedUpdate() => car.updatePhysics(
      go && !_finished.value ? BaseCar.DriveMode.AccelerateForward : BaseCar.DriveMode.Nothing
    );
  }
}
