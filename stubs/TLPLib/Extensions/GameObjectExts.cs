// Replacement of the library's extensions on GameObject.
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class GameObjectExts {
    /// <summary>The object's component of this type, added first if it has none.</summary>
    public static A EnsureComponent<A>(this GameObject go) where A : Component {
      var component = go.GetComponent<A>();
      return component ? component : go.AddComponent<A>();
    }

    /// <summary>The first component of this type on the object or under it, inactive ones too when asked.</summary>
    public static A getComponentInChildren<A>(this GameObject go, bool includeInactive) where A : Component =>
      go.GetComponentInChildren<A>(includeInactive);

    /// <summary>Puts the object and everything under it on the layer.</summary>
    /// <summary>The object's component of that type, None when it has none.</summary>
    public static Option<A> GetComponentSafe<A>(this GameObject go) where A : Component {
      var component = go.GetComponent<A>();
      return component ? F.some(component) : Option<A>.None;
    }

    public static void setLayerRecursively(this GameObject go, int layer) {
      go.layer = layer;
      foreach (Transform child in go.transform) child.gameObject.setLayerRecursively(layer);
    }
  }
}
