// Replacement of the library's Vector2 extensions: a copy with one coordinate changed, the component-wise product.
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class Vector2Exts {
    public static Vector2 withX(this Vector2 v, float x) => new Vector2(x, v.y);
    public static Vector2 withY(this Vector2 v, float y) => new Vector2(v.x, y);
    public static Vector2 multiply(this Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
  }
}
