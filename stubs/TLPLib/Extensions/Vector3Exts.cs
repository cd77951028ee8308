// Replacement of the library's Vector3 extensions.
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class Vector3Exts {
    /// <summary>The same vector with another z.</summary>
    public static Vector3 withZ(this Vector3 v, float z) => new Vector3(v.x, v.y, z);
  }
}
