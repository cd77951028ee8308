// Replacement of the library's ScenePath: the project path of a scene file ("Assets/.../Name.unity"), as a type of
// its own; it passes as the path string wherever one is taken.
using System;
using System.Linq;

namespace com.beltelor.TLPLib.Data.scenes {
  public struct ScenePath : IEquatable<ScenePath> {
    public readonly string path;
    public ScenePath(string path) { this.path = path; }

    /// <summary>The scene's file name without ".unity".</summary>
    public SceneName toSceneName => new SceneName((path ?? "").Split('/').Last().Replace(".unity", ""));

    public static implicit operator string(ScenePath scenePath) => scenePath.path;

    public bool Equals(ScenePath other) => path == other.path;
    public override bool Equals(object obj) => obj is ScenePath other && Equals(other);
    public override int GetHashCode() => path?.GetHashCode() ?? 0;
    public override string ToString() => path;
  }
}
