// Replacement of the library's Vector2 extensions: component-wise product and quotient.
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions.unity_extensions {
  public static class Vector2Exts {
    public static Vector2 multiply(this Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
    public static Vector2 divide(this Vector2 a, Vector2 b) => new Vector2(a.x / b.x, a.y / b.y);
  }
}
