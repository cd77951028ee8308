// Stand-in for UnityEngine.SceneManagement.Scene: a handle to a scene that game objects belong to.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement {
  public readonly struct Scene : IEquatable<Scene> {
    readonly int _handle;
    readonly string _name;

    internal Scene(int handle, string name) {
      _handle = handle;
      _name = name;
    }

    public int handle => _handle;
    public string name => _name ?? "";
    public bool IsValid() => _handle != 0;

    /// <summary>The root objects that belong to the scene, in creation order.</summary>
    public GameObject[] GetRootGameObjects() {
      if (!IsValid()) throw new ArgumentException("The scene is invalid.");
      var self = this;
      return EngineLoop.rootObjects().Where(go => go.scene == self).ToArray();
    }

    public bool Equals(Scene other) => _handle == other._handle;
    public override bool Equals(object obj) => obj is Scene other && Equals(other);
    public override int GetHashCode() => _handle;
    public static bool operator ==(Scene a, Scene b) => a.Equals(b);
    public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    public override string ToString() => $"Scene({name})";
  }
}
