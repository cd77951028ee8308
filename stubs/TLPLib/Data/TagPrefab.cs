// Replacement of the library's TagPrefab: an asset naming a prefab by the script type on it (subclassed per type
// as Unity wants, e.g. `class DialogButtonPrefab : TagPrefab<DialogButton> {}`).
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  public class TagPrefab<A> : ScriptableObject where A : Object {
    [SerializeField] A _prefab;
    public A prefab => _prefab;
  }
}
