// Replacement of the library's extensions on engine objects.
using System;
using Object = UnityEngine.Object;

namespace com.beltelor.TLPLib.Extensions {
  public static class ObjectExts {
    /// <summary>The object, when it is set (not null, not destroyed); else an error naming the field.</summary>
    public static A assertIsSet<A>(this A obj, string name) where A : Object =>
      obj ? obj : throw new ArgumentNullException(name, $"{name} is not set");

    /// <summary>A copy of the object (as Instantiate makes it), put under the parent (keeping its local placement)
    /// and at the position and rotation given.</summary>
    public static A clone<A>(this A obj, UnityEngine.Vector3? position = null, UnityEngine.Quaternion? rotation = null,
      UnityEngine.Transform parent = null) where A : Object {
      var copy = parent ? Object.Instantiate(obj, parent) : Object.Instantiate(obj);
      var transform = copy is UnityEngine.GameObject go ? go.transform : (copy as UnityEngine.Component)?.transform;
      if (transform) {
        if (position.HasValue) transform.position = position.Value;
        if (rotation.HasValue) transform.rotation = rotation.Value;
      }
      return copy;
    }
  }
}
