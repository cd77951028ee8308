// Replacement of the library's extensions on the engine's scenes.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.beltelor.TLPLib.Extensions {
  public static class SceneExts {
    /// <summary>Every component of type A on the scene's objects, active or not.</summary>
    public static A[] findObjectsOfTypeAll<A>(this Scene scene) =>
      scene.GetRootGameObjects().SelectMany(go => go.GetComponentsInChildren<A>(true)).ToArray();
  }
}
