// Replacement of the library's Vector2 extensions: a copy with one coordinate changed.
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class Vector2Exts {
    public static Vector2 withX(this Vector2 v, float x) => new Vector2(x, v.y);
  }
}
