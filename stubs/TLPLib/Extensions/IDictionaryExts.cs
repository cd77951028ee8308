// Replacement of the library's dictionary extensions.
using System;
using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Extensions {
  public static class IDictionaryExts {
    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) =>
      dict.TryGetValue(key, out var v) ? F.some(v) : Option<V>.None;

    /// <summary>Adds the entry and gives back the dictionary.</summary>
    public static IDictionary<K, V> addAnd<K, V>(this IDictionary<K, V> dict, K key, V value) {
      dict.Add(key, value);
      return dict;
    }

    /// <summary>Adds the entry when there is a value, and gives back the dictionary.</summary>
    public static IDictionary<K, V> addOptAnd<K, V>(this IDictionary<K, V> dict, K key, Option<V> value) {
      foreach (var v in value) dict.Add(key, v);
      return dict;
    }

    /// <summary>The value under the key; when there is none, creates it and stores it first.</summary>
    public static V getOrUpdate<K, V>(this IDictionary<K, V> dict, K key, Func<V> create) {
      if (dict.TryGetValue(key, out var value)) return value;
      value = create();
      dict.Add(key, value);
      return value;
    }
  }
}
