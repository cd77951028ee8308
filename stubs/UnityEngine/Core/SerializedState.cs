// The stand-in's model of Unity's serializer: which fields it keeps, the defaults it gives them and how
// Instantiate copies them (references inside the cloned tree point at the clones).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn {
  static class SerializedState {
    /// <summary>
    /// Nested serializable classes are filled and cloned only this deep here, while Unity's
    /// serializer allows ten levels of nesting.
    /// </summary>
    const int maxDepth = 7;

    internal static IEnumerable<FieldInfo> serializedFields(Type type) {
      for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
              && isSerializable(f.FieldType))
            yield return f;
    }

    static bool isSerializable(Type t) {
      if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
      if (t.IsArray) return t.GetArrayRank() == 1 && isElement(t.GetElementType());
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return isElement(t.GetGenericArguments()[0]);
      return isCustom(t);
    }

    static bool isElement(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && isSerializable(t);

    static bool isCustom(Type t) =>
      !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition && t.IsDefined(typeof(SerializableAttribute), false)
      && !(t.Namespace ?? "").StartsWith("System");

    /// <summary>What Unity gives a new script: no null strings, arrays, lists or serializable classes.</summary>
    internal static void fillDefaults(object obj, int depth = 0) {
      if (depth > maxDepth) return;
      foreach (var f in serializedFields(obj.GetType())) {
        var t = f.FieldType;
        var value = f.GetValue(obj);
        if (value == null) {
          if (t == typeof(string)) f.SetValue(obj, "");
          else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
          else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
          else if (!typeof(Object).IsAssignableFrom(t) && t.IsClass) {
            var created = create(t);
            fillDefaults(created, depth + 1);
            f.SetValue(obj, created);
          }
        }
        else if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && isCustom(t)) fillDefaults(value, depth + 1);
      }
    }

    static object create(Type t) =>
      t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
        ? Activator.CreateInstance(t, true)
        : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

    /// <summary>Copies the serialized state of source into target, mapping references through the map.</summary>
    internal static void copyFields(object source, object target, IDictionary<Object, Object> map, int depth = 0) {
      foreach (var f in serializedFields(source.GetType()))
        f.SetValue(target, cloneValue(f.GetValue(source), map, depth));
    }

    static object cloneValue(object value, IDictionary<Object, Object> map, int depth) {
      switch (value) {
        // A null field stays null in the clone, while Unity's deserializer gives a null string,
        // array, list or serializable-class field a new empty value.
        case null: return null;
        case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
        case string _: return value;
        case Array array: {
          var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
          for (var i = 0; i < array.Length; i++) copy.SetValue(cloneValue(array.GetValue(i), map, depth), i);
          return copy;
        }
        case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>): {
          var copy = (IList) Activator.CreateInstance(value.GetType());
          foreach (var item in list) copy.Add(cloneValue(item, map, depth));
          return copy;
        }
      }
      var t = value.GetType();
      if (t.IsPrimitive || t.IsEnum || depth > maxDepth || !isCustom(t)) return value;
      // The copy keeps the value's runtime type, while Unity's serializer, without
      // SerializeReference, rebuilds a serializable class as the field's declared type.
      var clone = t.IsValueType ? value : create(t);
      if (t.IsValueType) clone = RuntimeHelpersBox.copy(value);
      copyFields(value, clone, map, depth + 1);
      return clone;
    }

    static class RuntimeHelpersBox {
      static readonly MethodInfo memberwiseClone =
        typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
      public static object copy(object boxed) => memberwiseClone.Invoke(boxed, null);
    }
  }

  static class Cloning {
    internal static Object instantiate(
      Object original, Transform parent, bool worldSpace, Vector3? position = null, Quaternion? rotation = null
    ) {
      if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
      switch (original) {
        case GameObject go: return cloneTree(go, parent, worldSpace, position, rotation);
        case Component c: {
          var clone = cloneTree(c.gameObject, parent, worldSpace, position, rotation, c);
          return clone.Item2;
        }
        default: {
          var copy = (Object) Activator.CreateInstance(original.GetType(), true);
          copy.name = original.name + "(Clone)";
          SerializedState.copyFields(original, copy, new Dictionary<Object, Object> { { original, copy } });
          EngineLoop.registerAsset(copy);
          return copy;
        }
      }
    }

    static GameObject cloneTree(GameObject go, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation) =>
      cloneTree(go, parent, worldSpace, position, rotation, null).Item1;

    static (GameObject, Component) cloneTree(
      GameObject original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation, Component wanted
    ) {
      var map = new Dictionary<Object, Object>();
      var pairs = new List<(Component from, Component to)>();
      var root = cloneObject(original, map, pairs);
      foreach (var (from, to) in pairs) SerializedState.copyFields(from, to, map);
      root.name = original.name + "(Clone)";

      var worldPos = original.transform.position;
      var worldRot = original.transform.rotation;
      if (parent != null) {
        root.transform.SetParent(parent, false);
        if (worldSpace) {
          root.transform.position = worldPos;
          root.transform.rotation = worldRot;
        }
      }
      if (position.HasValue) root.transform.position = position.Value;
      if (rotation.HasValue) root.transform.rotation = rotation.Value;

      foreach (var (_, to) in pairs) EngineLoop.wake(to);
      return (root, wanted == null ? null : (Component) map[wanted]);
    }

    static GameObject cloneObject(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs) {
      var clone = new GameObject(original.name, true) { layer = original.layer, tag = original.tag };
      if (!original.activeSelf) clone.SetActive(false);
      if (original.transform is RectTransform) {
        RectTransform.replaceTransformOf(clone);
        pairs.Add((original.transform, clone.transform));
      }
      map[original] = clone;
      map[original.transform] = clone.transform;
      clone.transform.localPosition = original.transform.localPosition;
      clone.transform.localRotation = original.transform.localRotation;
      clone.transform.localScale = original.transform.localScale;
      foreach (var c in original.components.ToArray()) {
        if (c is Transform) continue;
        var copy = EngineLoop.createComponent(clone, c.GetType());
        if (c is Behaviour b && !b.enabled) ((Behaviour) copy).enabledWithoutMessages(false);
        map[c] = copy;
        pairs.Add((c, copy));
      }
      foreach (var child in original.transform.children.ToArray()) {
        var childClone = cloneObject(child.gameObject, map, pairs);
        childClone.transform.SetParent(clone.transform, false);
      }
      return clone;
    }
  }
}
