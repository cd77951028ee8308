// Stand-in for UnityEngine.TransparencySortMode: kept on a camera; nothing is drawn.
namespace UnityEngine {
  public enum TransparencySortMode {
    Default,
    Orthographic
  }
}
