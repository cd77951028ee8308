// Replacement of the library's TagPrefab: an asset naming a prefab by the script type on it (subclassed per type
// as Unity wants, e.g. `class DialogButtonPrefab : TagPrefab<DialogButton> {}`).
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  public class TagPrefab<A> : ScriptableObject where A : Object {
    [SerializeField] A _prefab;
    public A prefab => _prefab;

    internal static TagPrefab<A> create(A prefab) {
      var tagPrefab = CreateInstance<TagPrefab<A>>();
      tagPrefab._prefab = prefab;
      return tagPrefab;
    }
  }

  public static class TagPrefab {
    /// <summary>A tag prefab made in code for <paramref name="prefab"/>.</summary>
    public static TagPrefab<A> a<A>(this A prefab) where A : Object => TagPrefab<A>.create(prefab);
  }
}
