// Stand-in for UnityEngine.RenderTextureFormat: the pixel formats of render textures the game names.
namespace UnityEngine {
  public enum RenderTextureFormat { ARGB32 = 0 }
}
