// Stand-in for UnityEngine.Shader: a shader asset known by its name; nothing is compiled or drawn.
namespace UnityEngine {
  public sealed class Shader : Object { }
}
