// Stand-in for the Spine runtime's attachments: what a slot shows, with the atlas region it is drawn from.
namespace Spine {
  public abstract class Attachment {
    public string Name { get; }
    protected Attachment(string name) { Name = name; }
    /// <summary>Vertices the attachment adds to the skeleton's mesh (none for attachments that draw nothing).</summary>
    internal virtual int vertexCount => 0;
  }

  public class RegionAttachment : Attachment {
    /// <summary>The atlas region (an <see cref="AtlasRegion"/>) the quad is drawn from.</summary>
    public object RendererObject { get; set; }
    public RegionAttachment(string name) : base(name) { }
    internal override int vertexCount => 4;
  }

  public class MeshAttachment : Attachment {
    readonly int vertices;
    /// <summary>The atlas region (an <see cref="AtlasRegion"/>) the mesh is drawn from.</summary>
    public object RendererObject { get; set; }
    public MeshAttachment(string name, int vertexCount) : base(name) { vertices = vertexCount; }
    internal override int vertexCount => vertices;
  }
}
