/*
 * Draws one atlas region as a mesh on this object, using a MeshFilter and MeshRenderer that it
 * adds in Awake. refresh rebuilds the mesh from the region, applies two colors through
 * SpineHelpers, converts the material against a prototype when one is set, and assigns the result.
 * Each setter stores its value and then calls refresh.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine {
  public class SpineAtlasRenderer : MonoBehaviour {
    [SerializeField] AtlasAsset atlasAsset;
    [SerializeField] [SpineAtlasRegion] string atlasRegion;
    [SerializeField] Color color1;
    [SerializeField] Color color2;

    MeshFilter mf;
    MeshRenderer mr;
    Material materialPrototype;

    void Awake() {
      mf = gameObject.AddComponent<MeshFilter>();
      mr = gameObject.AddComponent<MeshRenderer>();
      refresh();
    }

    void refresh() {
      Material mat;
      mf.mesh = atlasAsset.GenerateMesh(atlasRegion, null, out mat);
      SpineHelpers.setMesh2Colors(mf.mesh, color1, color2);

      // Without a prototype, the material returned by GenerateMesh is assigned as is.
      if (mat != null && materialPrototype != null) {
        mat = SpineAttachmentMaterial.convertMaterial(mat, materialPrototype);
      }

      mr.material = mat;
    }

    public void set2Colors(Color color1, Color color2) {
      this.color1 = color1;
      this.color2 = color2;
      refresh();
    }

    public void setAtlasRegion(string atlasRegion) {
      this.atlasRegion = atlasRegion;
      refresh();
    }

    public void setMaterialPrototype(Material materialPrototype) {
      this.materialPrototype = materialPrototype;
      refresh();
    }
  }
}
