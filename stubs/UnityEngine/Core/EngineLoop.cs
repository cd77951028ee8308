// The stand-in's own engine loop (not a Unity API): it keeps the scene's objects, calls the scripts' messages
// in Unity's order and runs frames. The host and the tests drive it with frame() / frames(n) / runSeconds(s).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn {
  public static class EngineLoop {
    /// <summary>Seconds of unscaled time one frame takes.</summary>
    public const float frameStep = 0.02f;

    static readonly List<GameObject> gameObjects = new List<GameObject>();
    static readonly List<Component> components = new List<Component>();
    static readonly List<Object> assets = new List<Object>();
    static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();

    /// <summary>The folder where saved data (PlayerPrefs, persistentDataPath) is kept: the KIDSRACER_DATA setting,
    /// else a folder in the user's local data.</summary>
    public static string dataPath {
      get => _dataPath;
      set {
        PlayerPrefs.unload();
        _dataPath = value;
      }
    }
    static string _dataPath = Environment.GetEnvironmentVariable("KIDSRACER_DATA") is string s && s != ""
      ? s : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "kids-racer");

    /// <summary>The platform the game runs on (`Application.platform`); the host runs it as a Linux player, a test
    /// may make it a phone. Reset to Linux with the scene.</summary>
    public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

    /// <summary>The game is a development build (`Debug.isDebugBuild`): the KIDSRACER_DEVELOPMENT setting ("1"), which
    /// a test may change; back to the setting with the scene.</summary>
    public static bool developmentBuild = developmentSetting;
    static bool developmentSetting => Environment.GetEnvironmentVariable("KIDSRACER_DEVELOPMENT") == "1";

    /// <summary>The game asked to quit (Application.Quit). Cleared with the scene.</summary>
    public static bool quitRequested;

    /// <summary>Exceptions thrown by scripts during messages and coroutines; the engine logs them and goes on.</summary>
    public static readonly List<Exception> exceptions = new List<Exception>();

    internal static void register(GameObject go) => gameObjects.Add(go);
    internal static void registerAsset(Object asset) => assets.Add(asset);

    internal static IEnumerable<Object> liveObjects() =>
      gameObjects.Where(g => !g.destroyed).Cast<Object>()
        .Concat(components.Where(c => !c.destroyed))
        .Concat(assets.Where(a => !a.destroyed))
        .ToArray();

    /// <summary>Root game objects of the scene, in creation order.</summary>
    public static GameObject[] rootObjects() =>
      gameObjects.Where(g => !g.destroyed && g.transform.parent == null).ToArray();

    /// <summary>Called by reset(), for plugin stand-ins that keep input state of their own.</summary>
    public static event Action onReset;

    /// <summary>Drops every object, resets time and unloads PlayerPrefs (saving them): as quitting and starting again,
    /// with an empty scene. As at quitting, the scripts get OnDisable and OnDestroy first (the game's static lists of
    /// live objects let go of them); Random starts over from its seed.</summary>
    public static void reset() {
      foreach (var go in rootObjects()) destroyNow(go);
      foreach (var go in gameObjects) go.destroyed = true;
      foreach (var c in components) c.destroyed = true;
      gameObjects.Clear();
      components.Clear();
      assets.Clear();
      destroyQueue.Clear();
      exceptions.Clear();
      PlayedSounds.all.Clear();
      DrawnGUI.boxes.Clear();
      GUI.reset();
      ResourceFolder.clear();
      SceneContents.clear();
      Coroutines.clear();
      Time.reset();
      Random.InitState(0);
      PlayerPrefs.unload();
      SceneManagement.SceneManager.reset();
      Keyboard.downFrame.Clear();
      Mouse.reset();
      Accelerometer.acceleration = new Vector3(0, 0, -1);
      platform = RuntimePlatform.LinuxPlayer;
      developmentBuild = developmentSetting;
      quitRequested = false;
      Physics2D.gravity = new Vector2(0, -9.81f);
      onReset?.Invoke();
    }

    internal static void report(Exception e) {
      if (e is System.Reflection.TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
      exceptions.Add(e);
      Debug.LogException(e);
    }

    #region lifecycle

    internal static Component addComponent(GameObject go, Type type) {
      if (type == typeof(Transform)) return go.transform;
      if (type == typeof(RectTransform)) return go.transform as RectTransform ?? RectTransform.replaceTransformOf(go);
      foreach (var required in requiredComponents(type))
        if (go.GetComponent(required) == null) addComponent(go, required);
      var c = createComponent(go, type);
      SerializedState.fillDefaults(c);
      wake(c);
      return c;
    }

    internal static Component createComponent(GameObject go, Type type) {
      var c = (Component) Activator.CreateInstance(type, true);
      c.attach(go);
      go.components.Add(c);
      components.Add(c);
      return c;
    }

    static IEnumerable<Type> requiredComponents(Type type) =>
      type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>()
        .SelectMany(r => new[] { r.m_Type0, r.m_Type1, r.m_Type2 }).Where(t => t != null);

    /// <summary>Awake and OnEnable for a script on an active object.</summary>
    internal static void wake(Component c) {
      if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
      if (!mb.awoken) {
        mb.awoken = true;
        Messages.send(mb, "Awake", null);
      }
      if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy) {
        mb.onEnableCalled = true;
        Messages.send(mb, "OnEnable", null);
      }
    }

    static void disable(MonoBehaviour mb) {
      if (!mb.onEnableCalled) return;
      mb.onEnableCalled = false;
      Messages.send(mb, "OnDisable", null);
    }

    /// <summary>Called when the object's activeInHierarchy may have changed (SetActive, reparenting).</summary>
    internal static void activeChanged(GameObject go, bool wasActive) {
      var isActive = go.activeInHierarchy;
      if (wasActive == isActive) return;
      var tree = subtree(go).ToArray();
      if (isActive) {
        foreach (var g in tree)
          if (g.activeInHierarchy)
            foreach (var c in g.components.ToArray()) wake(c);
      }
      else {
        foreach (var g in tree)
          foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) {
            disable(mb);
            Coroutines.stopAll(mb);
          }
      }
    }

    internal static void enabledChanged(Behaviour b) {
      if (!(b is MonoBehaviour mb) || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
      if (mb.enabled) wake(mb);
      else disable(mb);
    }

    static IEnumerable<GameObject> subtree(GameObject go) {
      yield return go;
      foreach (var child in go.transform.children.ToArray())
        foreach (var g in subtree(child.gameObject)) yield return g;
    }

    internal static void scheduleDestroy(Object obj, float at) => destroyQueue.Add((obj, at));

    internal static void destroyNow(Object obj) {
      if (obj.destroyed) return;
      switch (obj) {
        case GameObject go:
          foreach (var child in go.transform.children.ToArray()) destroyNow(child.gameObject);
          foreach (var c in go.components.ToArray()) destroyComponent(c);
          go.transform.parent?.children.Remove(go.transform);
          go.destroyed = true;
          break;
        case Transform t:
          Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
          break;
        case Component c:
          destroyComponent(c);
          break;
        default:
          obj.destroyed = true;
          break;
      }
    }

    static void destroyComponent(Component c) {
      if (c is MonoBehaviour mb) {
        disable(mb);
        Coroutines.stopAll(mb);
        if (mb.awoken) Messages.send(mb, "OnDestroy", null);
      }
      c.gameObject.components.Remove(c);
      c.destroyed = true;
    }

    #endregion

    #region frames

    public static void frames(int count) {
      for (var i = 0; i < count; i++) frame();
    }

    public static void runSeconds(float seconds) => frames(Mathf.CeilToInt(seconds / frameStep));

    /// <summary>One frame: Start, FixedUpdate, Update with coroutines, LateUpdate, rendering, OnGUI, end of frame,
    /// destruction.</summary>
    public static void frame() {
      Time.advance(frameStep);

      foreach (var mb in scripts())
        if (!mb.started && mb.awoken && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) {
          mb.started = true;
          Messages.send(mb, "Start", null);
        }

      while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f) {
        Time.stepFixed();
        broadcast("FixedUpdate");
        Coroutines.resume(Coroutines.Phase.FixedUpdate);
      }
      Time.endFixed();

      broadcast("Update");
      Coroutines.resume(Coroutines.Phase.Update);
      broadcast("LateUpdate");
      broadcast("OnWillRenderObject", seen);
      DrawnGUI.boxes.Clear();
      broadcast("OnGUI");
      Coroutines.resume(Coroutines.Phase.EndOfFrame);

      foreach (var entry in destroyQueue.ToArray())
        if (entry.at <= Time.time + 1e-5f) {
          destroyQueue.Remove(entry);
          destroyNow(entry.obj);
        }
      gameObjects.RemoveAll(g => g.destroyed);
      components.RemoveAll(c => c.destroyed);
    }

    static MonoBehaviour[] scripts() => components.OfType<MonoBehaviour>().ToArray();

    static void broadcast(string message, Func<MonoBehaviour, bool> to = null) {
      foreach (var mb in scripts())
        if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy && (to == null || to(mb)))
          Messages.send(mb, message, null);
    }

    /// <summary>The script's object is rendered (its renderer enabled): nothing is culled, so every such object is
    /// seen by the camera.</summary>
    static bool seen(MonoBehaviour mb) => mb.gameObject.components.Any(c => c is Renderer r && r.enabled);

    #endregion
  }
}
