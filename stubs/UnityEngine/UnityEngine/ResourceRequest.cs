// Stand-in for UnityEngine.ResourceRequest: a Resources.LoadAsync in progress; the stand-in's is done at once.
namespace UnityEngine {
  public class ResourceRequest : AsyncOperation {
    /// <summary>The loaded asset, or null when there was none of the type at the path.</summary>
    public Object asset { get; }

    internal ResourceRequest(Object asset) { this.asset = asset; }
  }
}
