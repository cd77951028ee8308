// Replacement of the library's RuntimeSceneRefWithComponent: a scene reference that names the component the scene's
// root carries (the scene's binding), and loads the scene to give that component.
using System;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Logger;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.beltelor.TLPLib.Data {
  [Serializable]
  public class RuntimeSceneRefWithComponent<A> : RuntimeSceneRef where A : Component {
    public RuntimeSceneRefWithComponent() { }
    public RuntimeSceneRefWithComponent(UnityEngine.Object scene) : base(scene) { }

    /// <summary>Loads the scene (beside the loaded ones unless told otherwise) and completes with the component on its
    /// root objects, once loaded; a scene without one is an error, and the future then never completes.</summary>
    public Future<A> load(LoadSceneMode mode = LoadSceneMode.Additive) => Future.a<A>(promise => {
      var path = (string) scenePath;
      var operation = SceneManager.LoadSceneAsync(path, mode);
      ASync.EveryFrame(() => {
        if (!operation.isDone) return true;
        foreach (var root in SceneManager.GetSceneByPath(path).GetRootGameObjects()) {
          var component = root.GetComponentInChildren<A>(true);
          if (component) {
            promise.complete(component);
            return false;
          }
        }
        Log.d.error($"Scene {path} has no {typeof(A).Name} on its root objects");
        return false;
      });
    });
  }
}
