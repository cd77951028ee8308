// Replacement of the library's OnDestroyForwarder: a script whose onEvent future completes when its object is
// destroyed.
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Components.Forwarders {
  public class OnDestroyForwarder : MonoBehaviour {
    readonly Promise<Unit> destroyed;

    public OnDestroyForwarder() { onEvent = Future.async(out destroyed); }

    public Future<Unit> onEvent { get; }

    public void OnDestroy() => destroyed.tryComplete(F.unit);
  }
}
