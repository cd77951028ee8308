// Replacement of the library's texture extensions: whether the graphics card supports a texture format (there is
// none here, so no format is), a texture as a sprite, and a camera's view rendered into a texture (nothing is drawn
// here, so it is a blank texture of that size).
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class Texture2DExts {
    public static bool isSupported(TextureFormat format) => false;
    public static bool isSupported(RenderTextureFormat format) => false;

    /// <summary>The whole texture as a sprite pivoted at its centre.</summary>
    public static Sprite toSprite(this Texture2D texture, float pixelsPerUnit) =>
      Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

    public static Texture2D textureFromCamera(
      this Camera camera, int width, int height, int depth, RenderTextureFormat renderTextureFormat,
      TextureFormat textureFormat
    ) => new Texture2D(width, height);
  }
}
