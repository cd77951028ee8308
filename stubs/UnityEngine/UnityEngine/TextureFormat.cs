// Stand-in for UnityEngine.TextureFormat: the pixel formats of textures the game names.
namespace UnityEngine {
  public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
}
