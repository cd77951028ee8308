/*
 * Renders one atlas region as a mesh, then gives its material a copied texture in which every
 * pixel inside the region's UV rectangle is made fully opaque.
 */
using UnityEngine;
using Spine.Unity;

namespace Assets.Code.Spine {
  public class SpineAtlasTest : MonoBehaviour {
    [SerializeField] AtlasAsset atlasAsset;
    [SerializeField] [SpineAtlasRegion] string atlasRegion;

    MeshFilter mf;
    MeshRenderer mr;

    void Awake() {
      mf = gameObject.AddComponent<MeshFilter>();
      mr = gameObject.AddComponent<MeshRenderer>();

      var reg = atlasAsset.GetAtlas().FindRegion(atlasRegion);

      Material mat;
      mf.mesh = atlasAsset.GenerateMesh(atlasRegion, null, out mat);
      mr.material = mat;

      var tex = (Texture2D) Instantiate(mat.mainTexture);
      var colors = tex.GetPixels32();
      // UVs are scaled to pixel bounds, with v2 as the lower row limit and v as the upper.
      // Example: u 0.25 to u2 0.5 on a 512-wide texture covers columns 128 to 255.
      var xMin = (int) (reg.u * tex.width);
      var xMax = (int) (reg.u2 * tex.width);
      var yMin = (int) (reg.v2 * tex.height);
      var yMax = (int) (reg.v * tex.height);

      for (var x = xMin; x < xMax; x++) {
        for (var y = yMin; y < yMax; y++) {
          // GetPixels32 returns pixels row by row, so a pixel's index is x plus y times the width.
          var i = x + y * tex.width;
          var c = colors[i];
          c.a = 255;
          colors[i] = c;
        }
      }

      tex.SetPixels32(colors);
      tex.Apply();

      mat.mainTexture = tex;
    }
  }
}
