// Replacement of the library's RuntimeSceneRef: a serialized reference to a scene, kept as the scene's path.
using System;
using com.beltelor.TLPLib.Data.scenes;
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  [Serializable]
  public class RuntimeSceneRef {
    [SerializeField] string _scenePath;

    public RuntimeSceneRef() { }
    /// <summary>A reference to the scene asset given; the stand-in has no asset database, so its name is its path.</summary>
    public RuntimeSceneRef(UnityEngine.Object scene) { _scenePath = scene.name; }

    public ScenePath scenePath => new ScenePath(_scenePath);
    /// <summary>The file name of the scene, without ".unity".</summary>
    public SceneName sceneName => scenePath.toSceneName;

    public override string ToString() => $"{nameof(RuntimeSceneRef)}({_scenePath})";
  }
}
