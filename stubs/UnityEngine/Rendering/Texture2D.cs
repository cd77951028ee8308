// Stand-in for UnityEngine.Texture2D: its pixels kept in memory, rows from the bottom as the engine keeps them.
using System;

namespace UnityEngine {
  public class Texture2D : Texture {
    [SerializeField] Color32[] pixels = new Color32[0];

    Texture2D() { }

    static Texture2D _whiteTexture;
    /// <summary>The engine's small all-white texture.</summary>
    public static Texture2D whiteTexture {
      get {
        if (!_whiteTexture) {
          _whiteTexture = new Texture2D(4, 4);
          var white = new Color32[16];
          for (var i = 0; i < white.Length; i++) white[i] = new Color32(255, 255, 255, 255);
          _whiteTexture.SetPixels32(white);
        }
        return _whiteTexture;
      }
    }
    public Texture2D(int width, int height) {
      _width = width;
      _height = height;
      pixels = new Color32[width * height];
    }

    public Color32[] GetPixels32() => (Color32[]) pixels.Clone();

    public void SetPixels32(Color32[] colors) {
      if (colors.Length != pixels.Length)
        throw new ArgumentException($"SetPixels32 needs {pixels.Length} pixels, got {colors.Length}.");
      pixels = (Color32[]) colors.Clone();
    }

    /// <summary>Uploads the pixels to the graphics card: there is none, the pixels are already kept.</summary>
    public void Apply() { }
  }
}
