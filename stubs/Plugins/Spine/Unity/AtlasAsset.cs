// Stand-in for spine-unity's AtlasAsset: the asset holding a texture atlas, built in code and given with Initialize.
using UnityEngine;

namespace Spine.Unity {
  public class AtlasAsset : ScriptableObject {
    Atlas atlas;

    public void Initialize(Atlas atlas) => this.atlas = atlas;

    /// <summary>
    /// Null until Initialize; spine-unity's AtlasAsset reads its atlas file on the first call.
    /// </summary>
    public Atlas GetAtlas() => atlas;

    /// <summary>A quad showing the named region (its size in pixels times scale, centred), drawn with its page's
    /// material; fills the given mesh, or a new one when null.</summary>
    public Mesh GenerateMesh(string name, Mesh mesh, out Material material, float scale = 0.01f) {
      var region = atlas.FindRegion(name);
      material = null;
      if (region == null) return null;
      material = region.page.rendererObject as Material;
      if (mesh == null) mesh = new Mesh();
      float x = region.width * scale / 2, y = region.height * scale / 2;
      mesh.vertices = new[] { new Vector3(-x, -y, 0), new Vector3(-x, y, 0), new Vector3(x, y, 0), new Vector3(x, -y, 0) };
      mesh.uv = new[] {
        new Vector2(region.u, region.v2), new Vector2(region.u, region.v), new Vector2(region.u2, region.v), new Vector2(region.u2, region.v2)
      };
      mesh.triangles = new[] { 0, 1, 2, 2, 3, 0 };
      return mesh;
    }
  }
}
