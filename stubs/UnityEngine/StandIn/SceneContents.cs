// The stand-in's scenes (not a Unity API): what a scene holds, built in code. The host or a test puts a builder here
// under a scene's name, as the editor would have saved the scene; when a scene of that name loads, the builder makes
// its root objects in it (they wake as the scene's objects do). A scene with no builder loads empty. A builder put
// under a scene's path (Assets/.../name.unity) is found by the name too, and the scene loaded keeps that path, as the
// build's scene list tells Unity. EngineLoop.reset() empties it.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn {
  public static class SceneContents {
    static readonly Dictionary<string, (string path, Action build)> builders = new Dictionary<string, (string, Action)>();

    /// <summary>Has build make the root objects of each scene of this name (without path or extension), or path, that
    /// loads.</summary>
    public static void put(string scene, Action build) {
      var name = scene.Substring(scene.LastIndexOf('/') + 1).Replace(".unity", "");
      builders[name] = (scene.Contains("/") ? scene : null, build);
    }

    internal static Action find(string sceneName) => builders.TryGetValue(sceneName, out var b) ? b.build : null;
    /// <summary>The path a scene of this name was put under, if it was.</summary>
    internal static string pathOf(string sceneName) => builders.TryGetValue(sceneName, out var b) ? b.path : null;
    internal static void clear() => builders.Clear();
  }
}
