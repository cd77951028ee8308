using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// Copies of prototype materials: one for each prototype and key, made on first use and set up for the key by
  /// the init action; later calls give the same copy.
  /// </summary>
  public class MaterialCache<A> {
    readonly Action<Material, A> init;
    readonly Dictionary<(Material, A), Material> materials = new Dictionary<(Material, A), Material>();

    public MaterialCache(Action<Material, A> init) { this.init = init; }

    public Material add(Material prototype, A key) {
      if (materials.TryGetValue((prototype, key), out var cached) && cached) return cached;
      var material = new Material(prototype);
      init(material, key);
      materials[(prototype, key)] = material;
      return material;
    }
  }
}
