// Replacement of the library's ResourceReference: a small asset that points at another asset, so that the
// pointed-at one is loaded only through it.
using UnityEngine;

namespace com.beltelor.TLPLib.ResourceReference {
  public abstract class ResourceReference<A> : ScriptableObject where A : Object {
    [SerializeField] A _reference;
    public A reference => _reference;
  }
}
