/*
 * Replaces a SkeletonRenderer's mesh building with a UV2-capable submeshed generator that leaves
 * vertex colors unpremultiplied. set2ColorsMode hooks GenerateMeshOverride. On each call it copies
 * the renderer's instruction into a shared static buffer, generates a mesh from that buffer, and
 * assigns the mesh and materials to the object's MeshFilter and MeshRenderer.
 */
using com.beltelor.TLPLib.Functional;
using Spine.Unity;
using Spine.Unity.MeshGeneration;
using UnityEngine;

namespace Assets.Code.Spine
{
  public class Spine2ColorHelper {
    /// <summary>
    /// Shared by every renderer hooked through set2ColorsMode, and refilled completely on each
    /// override call, so nothing carries over from the previous call.
    /// </summary>
    static readonly SubmeshedMeshInstruction submeshInstructions = new SubmeshedMeshInstruction();

    public static void set2ColorsMode(SkeletonRenderer anim) {
      var go = anim.gameObject;
      // Lazy lookups run GetComponent on first use inside the override, not when the hook is
      // installed.
      var mf = F.lazy(() => go.GetComponent<MeshFilter>());
      var mr = F.lazy(() => go.GetComponent<MeshRenderer>());

      var generator = new ArraysSubmeshedMeshGeneratorUV2 {
          PremultiplyVertexColors = false,
      };

      anim.GenerateMeshOverride += instruction => {
        mr.strict.enabled = true;
        submeshInstructions.vertexCount = instruction.vertexCount;
        submeshInstructions.attachmentList.Clear(true);
        submeshInstructions.attachmentList.AddRange(instruction.attachments);
        submeshInstructions.submeshInstructions.Clear(true);
        submeshInstructions.submeshInstructions.AddRange(instruction.submeshInstructions);

        var meshAndMaterials = generator.GenerateMesh(submeshInstructions);
        mf.strict.mesh = meshAndMaterials.mesh;
        mr.strict.sharedMaterials = meshAndMaterials.materials;
      };
    }
  }
}
