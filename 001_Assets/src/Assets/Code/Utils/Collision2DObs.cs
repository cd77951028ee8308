using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// Turns the collisions the engine reports on this object into a stream, so that other objects can
  /// listen to them (e.g. a wheel's contacts with the ground).
  /// </summary>
  public class Collision2DObs : MonoBehaviour, IMB_OnCollisionEnter2D, IMB_OnCollisionStay2D {
    readonly Subject<Collision2D> _collisionEnterStay = new Subject<Collision2D>();

    /// <summary>Every collision that begins or goes on, each physics step.</summary>
    public IObservable<Collision2D> collisionEnterStay => _collisionEnterStay;

    readonly Subject<Collision2D> _collisionEnter = new Subject<Collision2D>();

    /// <summary>Every collision as it begins.</summary>
    public IObservable<Collision2D> collisionEnter => _collisionEnter;

    public void OnCollisionEnter2D(Collision2D collision) {
      _collisionEnter.push(collision);
      _collisionEnterStay.push(collision);
    }
    public void OnCollisionStay2D(Collision2D collision) => _collisionEnterStay.push(collision);
  }
}
