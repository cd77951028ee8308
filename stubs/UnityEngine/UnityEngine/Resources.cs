// Stand-in for UnityEngine.Resources: assets loaded by their path under the project's Resources folders. There are
// no asset files here: the host or a test puts the assets in UnityEngine.StandIn.ResourceFolder.
using UnityEngine.StandIn;

namespace UnityEngine {
  public static class Resources {
    /// <summary>The asset at the path (without extension) if it is a <typeparamref name="T"/>, else null.</summary>
    public static T Load<T>(string path) where T : Object => ResourceFolder.find(path) as T;

    /// <summary>Loads as <see cref="Load{T}"/>; the stand-in has it loaded when the request is returned.</summary>
    public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));
  }
}
