using System;
using System.Collections.Generic;
using System.Reflection;
using com.beltelor.TLPLib.Components;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host {
  /// <summary>
  /// What the editor's references would hold, as blank placeholders: each empty serialized reference field gets an
  /// object named after the field (a game object with the field's component, a data asset, a blank sprite or clip),
  /// whose own fields are filled the same way, to a depth. Placeholders of scene objects go under their owner's
  /// object; prefabs (fields named so, and what data assets hold) under the inactive prefabs' root, as assets stay out
  /// of the scene. A clickable placeholder gets a graphic the event system can hit.
  /// </summary>
  public static class Placeholders {
    public static void fill(object owner, Transform parent, Transform prefabs, int depth) {
      foreach (var f in serializedFields(owner.GetType())) {
        var t = f.FieldType;
        var value = f.GetValue(owner);
        if (typeof(Object).IsAssignableFrom(t)) {
          if (depth <= 0 || (value is Object o && o != null)) continue;
          var prefab = parent == null || f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
          var placeholder = make(t, f.Name, prefab ? prefabs : parent, prefabs, depth - 1);
          if (placeholder != null) f.SetValue(owner, placeholder);
        }
        else if (value != null && !t.IsValueType && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false)
                 && !isUnityOption(t))
          fill(value, parent, prefabs, depth);
      }
    }

    static Object make(Type t, string name, Transform parent, Transform prefabs, int depth) {
      if (t.IsAbstract) return null;
      if (t == typeof(GameObject)) return child(name, parent);
      if (typeof(Component).IsAssignableFrom(t)) {
        var go = child(name, parent);
        var c = t == typeof(Transform) ? go.transform : go.AddComponent(t);
        if (c is UIClickForwarder) go.AddComponent<Image>();
        fill(c, go.transform, prefabs, depth);
        return c;
      }
      if (typeof(ScriptableObject).IsAssignableFrom(t)) {
        var so = ScriptableObject.CreateInstance(t);
        so.name = name;
        fill(so, null, prefabs, depth);
        return so;
      }
      if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
        return null;
      var asset = (Object) Activator.CreateInstance(t, true);
      asset.name = name;
      return asset;
    }

    public static GameObject child(string name, Transform parent) {
      var go = new GameObject(name);
      go.transform.SetParent(parent, false);
      return go;
    }

    static bool isUnityOption(Type t) {
      for (; t != null; t = t.BaseType)
        if (t.IsGenericType && t.GetGenericTypeDefinition().Name.StartsWith("UnityOption")) return true;
      return false;
    }

    static IEnumerable<FieldInfo> serializedFields(Type type) {
      for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
            yield return f;
    }
  }
}
