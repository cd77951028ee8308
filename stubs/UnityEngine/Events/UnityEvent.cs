// Stand-in for UnityEngine.Events: events whose listeners are called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
  public delegate void UnityAction();

  [Serializable]
  public abstract class UnityEventBase {
    /// <summary>
    /// Holds runtime listeners only; Unity also calls persistent listeners serialized with the
    /// event.
    /// </summary>
    [NonSerialized] protected readonly List<Delegate> listeners = new List<Delegate>();
    public void RemoveAllListeners() => listeners.Clear();
  }

  [Serializable]
  public class UnityEvent : UnityEventBase {
    public void AddListener(UnityAction call) => listeners.Add(call);
    public void RemoveListener(UnityAction call) => listeners.Remove(call);
    public void Invoke() {
      foreach (var l in listeners.ToArray()) ((UnityAction) l)();
    }
  }
}
