// Stand-in for UnityEngine.SceneManagement.SceneManager: the loaded scenes, one of them active; objects kept with
// DontDestroyOnLoad are in the "DontDestroyOnLoad" scene, as in Unity. Scenes are not written: loading one by a
// name or path gives the objects StandIn.SceneContents builds for its name, else an empty scene (its path is the
// string it was loaded by); unloading destroys its objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {
  public static class SceneManager {
    static Scene active = new Scene(1, "");
    internal static readonly Scene dontDestroyOnLoad = new Scene(-1, "DontDestroyOnLoad");

    public static Scene GetActiveScene() => active;

    static readonly Scene first = active;
    static readonly List<(Scene scene, string path)> loaded = new List<(Scene, string)> { (first, "") };
    static int lastHandle = 1;

    /// <summary>The loaded scenes, DontDestroyOnLoad not counted.</summary>
    public static int sceneCount => loaded.Count;

    /// <summary>The loaded scene at the index, in the order they were loaded.</summary>
    public static Scene GetSceneAt(int index) => loaded[index].scene;

    /// <summary>The loaded scene with this path, else an invalid scene.</summary>
    public static Scene GetSceneByPath(string scenePath) => loaded.FirstOrDefault(l => l.path == scenePath).scene;

    /// <summary>Loads a scene in place of all loaded ones (Single) or beside them (Additive), at once.</summary>
    public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

    public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

    /// <summary>The loaded scene with this name, else an invalid scene.</summary>
    public static Scene GetSceneByName(string name) => loaded.FirstOrDefault(l => l.scene.name == name).scene;

    /// <summary>Makes a loaded scene the active one (new objects go into it); false for a scene that is not loaded.</summary>
    public static bool SetActiveScene(Scene scene) {
      if (!loaded.Any(l => l.scene == scene)) return false;
      active = scene;
      return true;
    }

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
      var scene = new Scene(++lastHandle, sceneName.Split('/').Last().Replace(".unity", ""));
      if (mode == LoadSceneMode.Single) {
        foreach (var l in loaded) destroyObjects(l.scene);
        loaded.Clear();
        active = scene;
      }
      loaded.Add((scene, StandIn.SceneContents.pathOf(scene.name) ?? sceneName));
      var build = StandIn.SceneContents.find(scene.name);
      if (build != null) { // its objects are made in it
        var wasActive = active;
        active = scene;
        try { build(); }
        finally { active = mode == LoadSceneMode.Single ? scene : wasActive; }
      }
      return new AsyncOperation();
    }

    /// <summary>Unloads a loaded scene, by path or name, destroying its objects; the last loaded scene stays.</summary>
    public static AsyncOperation UnloadSceneAsync(string sceneName) {
      var i = loaded.FindIndex(l => l.path == sceneName || l.scene.name == sceneName);
      if (i < 0) throw new ArgumentException("Scene to unload is invalid");
      if (loaded.Count == 1) {
        Debug.LogError("Unloading the last loaded scene is not supported");
        return null;
      }
      var scene = loaded[i].scene;
      destroyObjects(scene);
      loaded.RemoveAt(i);
      if (active == scene) active = loaded[0].scene;
      return new AsyncOperation();
    }

    static void destroyObjects(Scene scene) {
      foreach (var go in scene.GetRootGameObjects()) Object.DestroyImmediate(go);
    }

    /// <summary>Back to the one scene the engine starts with.</summary>
    internal static void reset() {
      loaded.Clear();
      loaded.Add((first, ""));
      active = first;
      lastHandle = 1;
    }

    /// <summary>Moves a root object (and its children) into the scene.</summary>
    public static void MoveGameObjectToScene(GameObject go, Scene scene) {
      if (go.transform.parent != null) {
        Debug.LogError("Gameobject is not a root in a scene");
        return;
      }
      go.dontDestroyOnLoad = false;
      go.ownScene = scene;
    }
  }
}
