// Replacement of the library's extensions on engine objects.
using System;
using Object = UnityEngine.Object;

namespace com.beltelor.TLPLib.Extensions {
  public static class ObjectExts {
    /// <summary>The object, when it is set (not null, not destroyed); else an error naming the field.</summary>
    public static A assertIsSet<A>(this A obj, string name) where A : Object =>
      obj ? obj : throw new ArgumentNullException(name, $"{name} is not set");

    /// <summary>A copy of the object (of its whole game object for a component), under the parent if one is given,
    /// keeping its local position, rotation and scale.</summary>
    public static A clone<A>(this A obj, UnityEngine.Transform parent = null) where A : Object =>
      Object.Instantiate(obj, parent);
  }
}
