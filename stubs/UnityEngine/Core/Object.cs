// Stand-in for UnityEngine.Object: identity, names, destruction (a destroyed object compares equal to null),
// cloning with Instantiate and finding live objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine {
  public class Object {
    static int nextInstanceId;
    readonly int instanceId = System.Threading.Interlocked.Increment(ref nextInstanceId);
    string _name = "";
    internal bool destroyed;

    public virtual string name { get => _name; set => _name = value ?? ""; }
    public HideFlags hideFlags { get; set; }
    public int GetInstanceID() => instanceId;

    static bool alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

    public static bool operator ==(Object a, Object b) {
      var aAlive = alive(a);
      var bAlive = alive(b);
      if (!aAlive || !bAlive) return !aAlive && !bAlive;
      return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => alive(o);

    public override bool Equals(object other) =>
      other is Object o ? this == o : other == null && !alive(this);
    public override int GetHashCode() => instanceId;
    public override string ToString() => $"{name} ({GetType().FullName})";

    public static void Destroy(Object obj) => Destroy(obj, 0f);
    public static void Destroy(Object obj, float t) {
      if (!alive(obj)) return;
      EngineLoop.scheduleDestroy(obj, Time.time + t);
    }
    public static void DestroyImmediate(Object obj) {
      if (alive(obj)) EngineLoop.destroyNow(obj);
    }

    public static void DontDestroyOnLoad(Object target) {
      var go = target as GameObject ?? (target as Component)?.gameObject;
      // In this stub, a component or child object sets the flag on its hierarchy's root. Unity
      // only accepts root objects and their components, and warns otherwise.
      if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
    }

    public static T Instantiate<T>(T original) where T : Object => (T) Cloning.instantiate(original, null, false);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
      (T) Cloning.instantiate(original, parent, worldPositionStays);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
      (T) Cloning.instantiate(original, null, false, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
      (T) Cloning.instantiate(original, parent, false, position, rotation);

    /// <summary>Live objects of the type on active game objects, as Unity finds them.</summary>
    public static T[] FindObjectsOfType<T>() where T : Object =>
      EngineLoop.liveObjects().OfType<T>().Where(o => {
        switch (o) {
          case GameObject go: return go.activeInHierarchy;
          case Component c: return c.gameObject.activeInHierarchy;
          // Assets such as materials or clips are counted here too, because liveObjects includes
          // them, while Unity's FindObjectsOfType leaves assets out.
          default: return true;
        }
      }).ToArray();

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
  }
}
