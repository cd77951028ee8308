// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: components of a game object,
// enabled state with its messages, and coroutines.
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine {
  public class Component : Object {
    GameObject _gameObject;
    internal void attach(GameObject go) => _gameObject = go;

    /// <summary>
    /// After the component is destroyed, this stub still returns its old game object, while Unity
    /// throws a MissingReferenceException when a destroyed component's gameObject is read.
    /// </summary>
    public GameObject gameObject => _gameObject;
    public Transform transform => _gameObject.transform;
    public override string name { get => _gameObject.name; set => _gameObject.name = value; }
    public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
    public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

    public T GetComponent<T>() => _gameObject.GetComponent<T>();
    public Component GetComponent(System.Type type) => _gameObject.GetComponent(type);
    public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
    public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    public void GetComponentsInChildren<T>(bool includeInactive, System.Collections.Generic.List<T> result) {
      result.Clear();
      result.AddRange(GetComponentsInChildren<T>(includeInactive));
    }
    public void GetComponentsInChildren<T>(System.Collections.Generic.List<T> result) => GetComponentsInChildren(false, result);
    public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

    public void SendMessage(string methodName) => _gameObject.SendMessage(methodName);
    public void SendMessage(string methodName, object value) => _gameObject.SendMessage(methodName, value);
    public void SendMessage(string methodName, object value, SendMessageOptions options) =>
      _gameObject.SendMessage(methodName, value, options);
  }

  public class Behaviour : Component {
    bool _enabled = true;

    public bool enabled {
      get => _enabled;
      set {
        if (_enabled == value) return;
        _enabled = value;
        EngineLoop.enabledChanged(this);
      }
    }

    public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;

    internal void enabledWithoutMessages(bool value) => _enabled = value;
  }

  public class MonoBehaviour : Behaviour {
    // The engine's bookkeeping of the messages this script got.
    internal bool awoken, started, onEnableCalled;

    public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.start(this, routine);
    public void StopCoroutine(Coroutine routine) => Coroutines.stop(routine);
    public void StopCoroutine(IEnumerator routine) => Coroutines.stop(this, routine);
    public void StopAllCoroutines() => Coroutines.stopAll(this);
  }
}
