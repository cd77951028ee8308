// Stand-in for UnityEngine.GameObject: components, active state, layers and tags, messages by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine {
  public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    bool _activeSelf = true;
    string _tag = "Untagged";
    internal bool dontDestroyOnLoad;
    internal SceneManagement.Scene ownScene = SceneManagement.SceneManager.GetActiveScene();

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, true) { }
    public GameObject(string name, params Type[] components) : this(name, true) {
      foreach (var t in components) AddComponent(t);
    }

    internal GameObject(string name, bool register) {
      this.name = name;
      transform = new Transform();
      transform.attach(this);
      components.Add(transform);
      EngineLoop.register(this);
    }

    public Transform transform { get; internal set; }
    public GameObject gameObject => this;
    /// <summary>
    /// Any number is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
    /// </summary>
    public int layer { get; set; }
    /// <summary>
    /// Any string is taken as a tag here, while Unity throws for a tag not defined in the project.
    /// </summary>
    public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
    /// <summary>
    /// A tag that is not defined just compares false here, where Unity also logs an error.
    /// </summary>
    public bool CompareTag(string tag) => _tag == tag;

    /// <summary>The scene of the root object: the one it was made or moved in, or DontDestroyOnLoad.</summary>
    public SceneManagement.Scene scene {
      get {
        var root = transform.root.gameObject;
        return root.dontDestroyOnLoad ? SceneManagement.SceneManager.dontDestroyOnLoad : root.ownScene;
      }
    }

    public bool activeSelf => _activeSelf;
    public bool activeInHierarchy =>
      !destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) {
      if (_activeSelf == value) return;
      var wasActive = activeInHierarchy;
      _activeSelf = value;
      EngineLoop.activeChanged(this, wasActive);
    }

    public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));
    public Component AddComponent(Type type) => EngineLoop.addComponent(this, type);

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
    public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
    public T[] GetComponentsInChildren<T>(bool includeInactive) {
      var result = new List<T>();
      collect(this, includeInactive, result);
      return result.ToArray();
    }
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) {
      result.Clear();
      collect(this, includeInactive, result);
    }
    static void collect<T>(GameObject go, bool includeInactive, List<T> result) {
      if (!includeInactive && !go.activeInHierarchy) return;
      result.AddRange(go.components.OfType<T>());
      foreach (var child in go.transform.children) collect(child.gameObject, includeInactive, result);
    }

    /// <summary>The active object with this name, or at this path ("a/b": b with parent a; "/a/b": a is a root).</summary>
    public static GameObject Find(string name) {
      var parts = name.TrimStart('/').Split('/');
      foreach (var go in FindObjectsOfType<GameObject>()) {
        var t = go.transform;
        var matches = go.name == parts[parts.Length - 1];
        for (var i = parts.Length - 2; matches && i >= 0; i--) {
          t = t.parent;
          matches = t != null && t.name == parts[i];
        }
        if (matches && (!name.StartsWith("/") || t.parent == null)) return go;
      }
      return null;
    }

    /// <summary>
    /// Inactive objects are searched here too, while Unity's overload without includeInactive skips
    /// components on inactive objects.
    /// </summary>
    public T GetComponentInParent<T>() {
      for (var t = transform; t != null; t = t.parent) {
        var c = t.gameObject.GetComponent<T>();
        if (c != null) return c;
      }
      return default;
    }

    public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
    public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
    public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
    /// <summary>Calls the named method on every script of this object, as the engine does (disabled scripts included).</summary>
    public void SendMessage(string methodName, object value, SendMessageOptions options) {
      if (!activeInHierarchy) return;
      var received = false;
      foreach (var mb in components.OfType<MonoBehaviour>().ToArray()) {
        if (mb.destroyed) continue;
        received |= Messages.send(mb, methodName, value);
      }
      if (!received && options == SendMessageOptions.RequireReceiver)
        Debug.LogError($"SendMessage {methodName} has no receiver!");
    }
  }

  public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
