// Replacement of the framework's layer helpers on game objects.
using com.beltelor.TLPLib.Extensions;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Data {
  public static class UnityLayerExts {
    /// <summary>Puts the object and everything under it on the layer.</summary>
    public static void setLayerRecursively(this GameObject go, UnityLayer layer) => go.setLayerRecursively((int) layer);
  }
}
