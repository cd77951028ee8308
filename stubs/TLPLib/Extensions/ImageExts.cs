// Replacement of the library's extensions on UI images.
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.TLPLib.Extensions {
  public static class ImageExts {
    /// <summary>The image shows the whole texture instead of its sprite, pivoted at the middle.</summary>
    public static void replaceSpriteTexture(this Image image, Texture2D texture) =>
      image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
  }
}
