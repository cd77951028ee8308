// Replacement of the library's extensions on engine objects.
using System;
using Object = UnityEngine.Object;

namespace com.beltelor.TLPLib.Extensions {
  public static class ObjectExts {
    /// <summary>The object, when it is set (not null, not destroyed); else an error naming the field.</summary>
    public static A assertIsSet<A>(this A obj, string name) where A : Object =>
      obj ? obj : throw new ArgumentNullException(name, $"{name} is not set");
  }
}
