// Replacement of the library's Vector3 extensions.
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class Vector3Exts {
    /// <summary>The same vector with another z.</summary>
    public static Vector3 withZ(this Vector3 v, float z) => new Vector3(v.x, v.y, z);
    /// <summary>Multiplied axis by axis.</summary>
    public static Vector3 multiply(this Vector3 v, Vector3 other) => Vector3.Scale(v, other);

    /// <summary>The same vector with the coordinates that are given replaced.</summary>
    public static Vector3 with3(this Vector3 v, Option<float> x = default, Option<float> y = default, Option<float> z = default) =>
      new Vector3(x.getOrElse(v.x), y.getOrElse(v.y), z.getOrElse(v.z));

    public static Vector3 with3(this Vector3 v, float? x = null, float? y = null, float? z = null) =>
      new Vector3(x ?? v.x, y ?? v.y, z ?? v.z);
  }
}
