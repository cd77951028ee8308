// Stand-ins for renderers, materials, sprites, lights and the scene's render settings: they hold the values
// set on them and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Material : Object {
    [SerializeField] Shader _shader;
    [SerializeField] List<NamedColor> _namedColors = new List<NamedColor>();
    [SerializeField] Color _color = Color.white;
    [SerializeField] Texture _mainTexture;
    [SerializeField] List<TextureTransform> _textureTransforms = new List<TextureTransform>();
    [SerializeField] List<NamedInt> _namedInts = new List<NamedInt>();

    public Material(Material source) {
      _shader = source._shader;
      _namedColors = new List<NamedColor>(source._namedColors);
      name = source.name;
      _color = source._color;
      _mainTexture = source._mainTexture;
      _textureTransforms = source._textureTransforms
        .Select(t => new TextureTransform { name = t.name, offset = t.offset, scale = t.scale }).ToList();
      _namedInts = new List<NamedInt>(source._namedInts);
    }
    internal Material() { }
    public Material(Shader shader) { _shader = shader; }

    /// <summary>Sets a colour property of the shader; "_Color" is the main colour (<see cref="color"/>).</summary>
    public void SetColor(string name, Color value) {
      if (name == "_Color") {
        _color = value;
        return;
      }
      _namedColors.RemoveAll(c => c.name == name);
      _namedColors.Add(new NamedColor { name = name, color = value });
    }

    /// <summary>Sets an integer property of the shader (such as a stencil reference).</summary>
    public void SetInt(string name, int value) {
      _namedInts.RemoveAll(i => i.name == name);
      _namedInts.Add(new NamedInt { name = name, value = value });
    }

    /// <summary>The placement of a texture property of the shader on the mesh: its offset and scale.</summary>
    public void SetTextureOffset(string name, Vector2 value) => textureTransform(name).offset = value;
    public void SetTextureScale(string name, Vector2 value) => textureTransform(name).scale = value;

    TextureTransform textureTransform(string name) {
      var t = _textureTransforms.Find(e => e.name == name);
      if (t == null) _textureTransforms.Add(t = new TextureTransform { name = name, scale = Vector2.one });
      return t;
    }

    [Serializable] sealed class TextureTransform {
      public string name;
      public Vector2 offset, scale;
    }

    [Serializable] struct NamedInt {
      public string name;
      public int value;
    }

    [Serializable] struct NamedColor {
      public string name;
      public Color color;
    }

    public Color color { get => _color; set => _color = value; }
    public Texture mainTexture { get => _mainTexture; set => _mainTexture = value; }
  }

  public class Sprite : Object {
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }
    /// <summary>The sliced sprite's borders (left, bottom, right, top) in pixels; none on a sprite made in code.</summary>
    public Vector4 border { get; private set; }

    /// <summary>A sprite showing that part of the texture; the pivot is relative to the part (0..1).</summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
      new Sprite { texture = texture, rect = rect, pivot = pivot };
  }

  /// <summary>Reading material or materials gives the renderer its own copies, as the engine does.</summary>
  public class Renderer : Component {
    [SerializeField] bool _enabled = true;
    [SerializeField] Material[] _sharedMaterials = { new Material { name = "Default-Material" } };
    bool instanced;
    [SerializeField] int _sortingOrder, _sortingLayerID;

    public bool enabled { get => _enabled; set => _enabled = value; }
    public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
    public int sortingLayerID { get => _sortingLayerID; set => _sortingLayerID = value; }

    public Material sharedMaterial {
      get => _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null;
      set { _sharedMaterials = new[] { value }; instanced = false; }
    }

    public Material[] materials {
      get {
        if (!instanced) {
          _sharedMaterials = _sharedMaterials.Select(m => m == null ? null : new Material(m)).ToArray();
          instanced = true;
        }
        return (Material[]) _sharedMaterials.Clone();
      }
      set { _sharedMaterials = (Material[]) value.Clone(); instanced = true; }
    }

    public Material[] sharedMaterials {
      get => (Material[]) _sharedMaterials.Clone();
      set { _sharedMaterials = (Material[]) value.Clone(); instanced = false; }
    }

    public Material material {
      get => materials.FirstOrDefault();
      set => materials = new[] { value };
    }
  }

  public class SpriteRenderer : Renderer {
    [SerializeField] Sprite _sprite;
    [SerializeField] Color _color = Color.white;
    public Sprite sprite { get => _sprite; set => _sprite = value; }
    public Color color { get => _color; set => _color = value; }
  }

  public class Light : Behaviour {
    [SerializeField] Color _color = Color.white;
    [SerializeField] float _intensity = 1f;
    public Color color { get => _color; set => _color = value; }
    public float intensity { get => _intensity; set => _intensity = value; }
  }

  public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

  public static class RenderSettings {
    public static bool fog { get; set; }
    public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
    public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
    public static float fogDensity { get; set; } = 0.01f;
    public static float fogStartDistance { get; set; } = 0f;
    public static float fogEndDistance { get; set; } = 300f;
  }
}
