using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.validations;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host {
  /// <summary>
  /// What the editor's references would hold, as blank placeholders: each empty serialized reference field gets an
  /// object named after the field (a game object with the field's component, a data asset, a blank sprite or clip),
  /// whose own fields are filled the same way, to a depth. Placeholders of scene objects go under their owner's
  /// object; prefabs (fields named so, and what data assets hold) under the inactive prefabs' root, as assets stay out
  /// of the scene. A field gets the type the scene names for the field's type (an abstract one stays empty else). A
  /// placeholder of a button or a UI place (RectTransform) gets an image the event system can hit (a touch area is hit
  /// itself), on a spot of its own (the other graphics take no clicks). An asset's guid is derived from its name and
  /// place (the fields that lead to it), the same on each start, as the editor keeps it.
  /// </summary>
  public class Placeholders {
    readonly Transform prefabs;
    readonly IReadOnlyDictionary<Type, Type> concrete;
    int clickables;
    string place = ""; // the fields that lead to what is filled now, from what the scene fills
    readonly Dictionary<string, int> guidsMade = new Dictionary<string, int>(); // how many of a name and place have one

    public Placeholders(Transform prefabs, IReadOnlyDictionary<Type, Type> concrete) {
      this.prefabs = prefabs;
      this.concrete = concrete;
    }

    public void fill(object owner, Transform parent, int depth) {
      var outer = place;
      foreach (var f in serializedFields(owner.GetType())) {
        place = outer + "/" + f.Name;
        var t = f.FieldType;
        var value = f.GetValue(owner);
        if (typeof(Object).IsAssignableFrom(t)) {
          if (depth <= 0 || (value is Object o && o != null)) continue;
          var prefab = parent == null || f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
          var placeholder = make(t, f.Name, prefab ? prefabs : parent, depth - 1);
          if (placeholder != null) f.SetValue(owner, placeholder);
        }
        else if (f.IsDefined(typeof(UniqueGuidAttribute), false) && t == typeof(byte[]) && (value == null || ((byte[]) value).Length == 0))
          f.SetValue(owner, guid((owner as Object)?.name + place));
        else if (value == null && (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
          f.SetValue(owner, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
        else if (value == null && t == typeof(string)) f.SetValue(owner, "");
        else if (!t.IsValueType && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && !isUnityOption(t))
          f.SetValue(owner, blank(value, t, parent, depth));
      }
      place = outer;
    }

    /// <summary>The guid of the asset of that name and place (the n-th of several gets its own).</summary>
    byte[] guid(string key) {
      guidsMade[key] = guidsMade.TryGetValue(key, out var n) ? n + 1 : 1;
      return fixedGuid(key + "#" + n);
    }

    /// <summary>A guid as fixed as an asset's or a scene object's in Unity: derived from its name and place.</summary>
    public static byte[] fixedGuid(string place) => MD5.HashData(Encoding.UTF8.GetBytes(place));

    /// <summary>A value of a serializable class with its fields filled (value itself when there is one).</summary>
    public object blank(object value, Type t, Transform parent, int depth) {
      if (value == null && (t.IsAbstract || depth <= 0)) return null;
      value = value ?? Activator.CreateInstance(t, true);
      fill(value, parent, depth);
      return value;
    }

    Object make(Type t, string name, Transform parent, int depth) {
      if (concrete.TryGetValue(t, out var named)) t = named;
      if (t.IsAbstract) return null;
      if (t == typeof(GameObject)) return child(name, parent);
      if (typeof(Component).IsAssignableFrom(t)) {
        var go = child(name, parent);
        var c = t == typeof(Transform) ? go.transform : go.AddComponent(t);
        if (c is Graphic graphic && !(c is UIDownUp)) graphic.raycastTarget = false;
        else if (c is UIClickForwarder || c is UIDownUpForwarder || c is RectTransform || c is UIDownUp) clickable(go); // a button (or a place the game makes one, or a touch area)
        fill(c, go.transform, depth);
        return c;
      }
      if (typeof(ScriptableObject).IsAssignableFrom(t)) {
        var so = ScriptableObject.CreateInstance(t);
        so.name = name;
        if (so is AtlasAsset atlas) { // one blank page with a blank region, named as a blank field names it
          var page = new AtlasPage { name = name };
          atlas.Initialize(new Atlas(new List<AtlasPage> { page }, new List<AtlasRegion> { new AtlasRegion { page = page, name = "" } }));
        }
        else if (so is SkeletonDataAsset skeleton) skeleton.Initialize(new SkeletonData()); // a blank skeleton
        fill(so, null, depth);
        return so;
      }
      if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
        return null;
      var asset = (Object) Activator.CreateInstance(t, true);
      asset.name = name;
      return asset;
    }

    /// <summary>Makes the object take clicks (its image, or a new one) on a spot of its own.</summary>
    public void clickable(GameObject go) {
      var graphic = go.GetComponent<Graphic>() ?? go.AddComponent<Image>();
      graphic.raycastTarget = true;
      spot(go.transform);
    }

    /// <summary>Puts the object on a spot of its own.</summary>
    public void spot(Transform t) {
      clickables++; // spots far apart, in no row, so that a clone's (at an offset from its prefab's) seldom meets one
      t.position = new Vector3(1000 * clickables, 1000 * (clickables * clickables % 101));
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
          if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
            yield return f;
    }
  }
}
