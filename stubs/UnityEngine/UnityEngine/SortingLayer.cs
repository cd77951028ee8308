// Stand-in for UnityEngine.SortingLayer: the ids of the project's sorting layers, "Default" being 0 and each other name
// getting its own id the first time it is asked for.
using System.Collections.Generic;

namespace UnityEngine {
  public struct SortingLayer {
    static readonly Dictionary<string, int> ids = new Dictionary<string, int> { ["Default"] = 0 };

    public static int NameToID(string name) {
      if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count;
      return id;
    }

    /// <summary>The name of the layer with this id; "" for an id no layer has.</summary>
    public static string IDToName(int id) {
      foreach (var pair in ids) if (pair.Value == id) return pair.Key;
      return "";
    }
  }
}
