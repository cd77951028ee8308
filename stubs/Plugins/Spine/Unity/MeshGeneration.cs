// Stand-in for spine-unity's mesh generation for two-colour shaders: a mesh with one vertex colour (the slot's
// colour) and one normal (the slot's second colour) for each vertex of the instruction's attachments.
using UnityEngine;

namespace Spine.Unity.MeshGeneration {
  public class SubmeshedMeshInstruction {
    public int vertexCount;
    public readonly ExposedList<Attachment> attachmentList = new ExposedList<Attachment>();
    public readonly ExposedList<SubmeshInstruction> submeshInstructions = new ExposedList<SubmeshInstruction>();
  }

  public struct MeshAndMaterials {
    public readonly Mesh mesh;
    public readonly Material[] materials;
    public MeshAndMaterials(Mesh mesh, Material[] materials) {
      this.mesh = mesh;
      this.materials = materials;
    }
  }

  public class ArraysSubmeshedMeshGeneratorUV2 {
    readonly Mesh mesh = new Mesh();

    /// <summary>Whether vertex colours are multiplied by their alpha.</summary>
    public bool PremultiplyVertexColors { get; set; } = true;

    public MeshAndMaterials GenerateMesh(SubmeshedMeshInstruction instruction) {
      var colors = new Color[instruction.vertexCount];
      var normals = new Vector3[instruction.vertexCount];
      var materials = new Material[instruction.submeshInstructions.Count];
      var v = 0;
      for (var s = 0; s < instruction.submeshInstructions.Count; s++) {
        var submesh = instruction.submeshInstructions.Items[s];
        materials[s] = submesh.material;
        var skeleton = submesh.skeleton;
        for (var i = submesh.startSlot; i < submesh.endSlot; i++) {
          var slot = skeleton.slots.Items[i];
          var count = slot.Attachment?.vertexCount ?? 0;
          var color = new Color(skeleton.R * slot.R, skeleton.G * slot.G, skeleton.B * slot.B, skeleton.A * slot.A);
          if (PremultiplyVertexColors) color = new Color(color.r * color.a, color.g * color.a, color.b * color.a, color.a);
          for (var k = 0; k < count; k++, v++) {
            colors[v] = color;
            normals[v] = slot.normal;
          }
        }
      }
      // Every vertex position is left at zero, and no UVs or triangles are set, unlike
      // spine-unity's mesh generators, which fill positions, UVs and triangles from the
      // attachments.
      mesh.vertices = new Vector3[instruction.vertexCount];
      mesh.colors = colors;
      mesh.normals = normals;
      return new MeshAndMaterials(mesh, materials);
    }
  }
}
