// The stand-in's scenes (not a Unity API): what a scene holds, built in code. The host or a test puts a builder here
// under a scene's name, as the editor would have saved the scene; when a scene of that name loads, the builder makes
// its root objects in it (they wake as the scene's objects do). A scene with no builder loads empty.
// EngineLoop.reset() empties it.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn {
  public static class SceneContents {
    static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

    /// <summary>Has build make the root objects of each scene of this name (without path or extension) that loads.</summary>
    public static void put(string sceneName, Action build) => builders[sceneName] = build;

    internal static Action find(string sceneName) => builders.TryGetValue(sceneName, out var build) ? build : null;
    internal static void clear() => builders.Clear();
  }
}
