// The stand-in's message dispatch: calls a script's method by name, public or not, as the engine does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine.StandIn {
  static class Messages {
    static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> cache =
      new ConcurrentDictionary<(Type, string), MethodInfo[]>();

    static MethodInfo[] methods(Type type, string name) => cache.GetOrAdd((type, name), key => {
      for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
        var found = Array.FindAll(
          t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
          m => m.Name == key.Item2 && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !m.IsAbstract
        );
        if (found.Length > 0) return found;
      }
      return Array.Empty<MethodInfo>();
    });

    /// <summary>Calls the method if the script has it; returns whether it had one. A message that returns
    /// IEnumerator runs as a coroutine.</summary>
    public static bool send(MonoBehaviour target, string name, object arg) {
      var candidates = methods(target.GetType(), name);
      if (candidates.Length == 0) return false;
      MethodInfo chosen = null;
      foreach (var m in candidates) {
        var ps = m.GetParameters();
        if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) {
          chosen = m;
          break;
        }
      }
      if (chosen == null) chosen = Array.Find(candidates, m => m.GetParameters().Length == 0);
      if (chosen == null) return false;
      try {
        var result = chosen.Invoke(target, chosen.GetParameters().Length == 1 ? new[] { arg } : null);
        if (result is IEnumerator routine) target.StartCoroutine(routine);
      }
      catch (Exception e) {
        EngineLoop.report(e);
      }
      return true;
    }
  }
}
