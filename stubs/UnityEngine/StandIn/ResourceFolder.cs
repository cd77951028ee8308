// The stand-in's Resources folders (not a Unity API): the assets Resources.Load finds, by path. The host or a test puts
// them here, as the build would have packed them; EngineLoop.reset() empties it.
using System.Collections.Generic;

namespace UnityEngine.StandIn {
  public static class ResourceFolder {
    static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

    /// <summary>Makes the asset loadable at the path (relative to a Resources folder, without extension).</summary>
    public static void put(string path, Object asset) => assets[path] = asset;

    internal static Object find(string path) => assets.TryGetValue(path, out var asset) && asset ? asset : null;
    internal static void clear() => assets.Clear();
  }
}
