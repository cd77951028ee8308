// Replacement of the library's SceneName: the name of a scene (its file name without ".unity"), as a type of its own.
using System;

namespace com.beltelor.TLPLib.Data.scenes {
  public struct SceneName : IEquatable<SceneName> {
    public readonly string name;
    public SceneName(string name) { this.name = name; }

    public static explicit operator string(SceneName sceneName) => sceneName.name;

    public bool Equals(SceneName other) => name == other.name;
    public override bool Equals(object obj) => obj is SceneName other && Equals(other);
    public override int GetHashCode() => name?.GetHashCode() ?? 0;
    public override string ToString() => name;
  }
}
