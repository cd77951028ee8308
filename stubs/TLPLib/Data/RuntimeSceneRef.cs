// Replacement of the library's RuntimeSceneRef: a serialized reference to a scene, kept as the scene's path.
using System;
using com.beltelor.TLPLib.Data.scenes;
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  [Serializable]
  public class RuntimeSceneRef {
    [SerializeField] string _scenePath;

    public ScenePath scenePath => new ScenePath(_scenePath);
    /// <summary>The file name of the scene, without ".unity".</summary>
    public SceneName sceneName => scenePath.toSceneName;

    public override string ToString() => $"{nameof(RuntimeSceneRef)}({_scenePath})";
  }
}
