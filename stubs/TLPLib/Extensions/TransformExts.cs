// Replacement of the library's extensions on the engine's transforms.
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class TransformExts {
    /// <summary>Puts the transform at its parent's origin, unrotated and unscaled.</summary>
    public static void resetLocalAll(this Transform t) {
      t.localPosition = Vector3.zero;
      t.localRotation = Quaternion.identity;
      t.localScale = Vector3.one;
    }
  }
}
