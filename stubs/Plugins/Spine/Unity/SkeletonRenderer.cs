// Stand-in for spine-unity's SkeletonRenderer: builds the skeleton from its data asset and, each LateUpdate,
// the instruction saying which attachments make the mesh, split into submeshes by material. Nothing is drawn:
// a GenerateMeshOverride receives the instruction and builds the mesh.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity {
  [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
  public class SkeletonRenderer : MonoBehaviour {
    public delegate void InstructionDelegate(SkeletonRendererInstruction instruction);

    public SkeletonDataAsset skeletonDataAsset;
    [System.NonSerialized] public Skeleton skeleton;
    [System.NonSerialized] public bool valid;

    readonly SkeletonRendererInstruction instruction = new SkeletonRendererInstruction();

    /// <summary>Materials drawn in place of the atlas materials.</summary>
    public Dictionary<Material, Material> CustomMaterialOverride { get; } = new Dictionary<Material, Material>();

    public event InstructionDelegate GenerateMeshOverride;

    public Skeleton Skeleton {
      get {
        Initialize(false);
        return skeleton;
      }
    }

    public virtual void Awake() => Initialize(false);

    public virtual void Initialize(bool overwrite) {
      if (valid && !overwrite) return;
      valid = false;
      skeleton = null;
      if (skeletonDataAsset == null) return;
      var data = skeletonDataAsset.GetSkeletonData(false);
      if (data == null) return;
      skeleton = new Skeleton(data);
      valid = true;
    }

    public virtual void LateUpdate() {
      if (!valid) return;
      instruction.vertexCount = 0;
      instruction.attachments.Clear(true);
      instruction.submeshInstructions.Clear(true);
      SubmeshInstruction submesh = null;
      for (var i = 0; i < skeleton.slots.Count; i++) {
        var attachment = skeleton.slots.Items[i].Attachment;
        var vertices = attachment?.vertexCount ?? 0;
        if (vertices == 0) continue;
        var material = materialOf(attachment);
        if (submesh == null || submesh.material != material) {
          submesh = new SubmeshInstruction { skeleton = skeleton, startSlot = i, material = material };
          instruction.submeshInstructions.Add(submesh);
        }
        submesh.endSlot = i + 1;
        submesh.vertexCount += vertices;
        instruction.attachments.Add(attachment);
        instruction.vertexCount += vertices;
      }
      GenerateMeshOverride?.Invoke(instruction);
    }

    Material materialOf(Attachment attachment) {
      var region = ((attachment as RegionAttachment)?.RendererObject ?? (attachment as MeshAttachment)?.RendererObject) as AtlasRegion;
      var material = region?.page?.rendererObject as Material;
      return material != null && CustomMaterialOverride.TryGetValue(material, out var custom) ? custom : material;
    }
  }

  /// <summary>What a skeleton's mesh is made of this frame: its attachments in draw order and the submeshes.</summary>
  public class SkeletonRendererInstruction {
    public int vertexCount;
    public readonly ExposedList<Attachment> attachments = new ExposedList<Attachment>();
    public readonly ExposedList<SubmeshInstruction> submeshInstructions = new ExposedList<SubmeshInstruction>();
  }

  /// <summary>A run of slots [startSlot, endSlot) drawn with one material.</summary>
  public class SubmeshInstruction {
    public Skeleton skeleton;
    public int startSlot, endSlot, vertexCount;
    public Material material;
  }
}
