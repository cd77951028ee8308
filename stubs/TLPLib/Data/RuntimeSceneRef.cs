// Replacement of the library's RuntimeSceneRef: a serialized reference to a scene, kept as the scene's path.
using System;
using System.Linq;
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  [Serializable]
  public class RuntimeSceneRef {
    [SerializeField] string _scenePath;

    public string scenePath => _scenePath;
    /// <summary>The file name of the scene, without ".unity".</summary>
    public string sceneName => _scenePath.Split('/').Last().Replace(".unity", "");

    public override string ToString() => $"{nameof(RuntimeSceneRef)}({_scenePath})";
  }
}
