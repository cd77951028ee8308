// Stand-in for UnityEngine.ScriptableObject: data assets made with CreateInstance.
using System;
using UnityEngine.StandIn;

namespace UnityEngine {
  public class ScriptableObject : Object {
    public static T CreateInstance<T>() where T : ScriptableObject => (T) CreateInstance(typeof(T));

    /// <summary>
    /// Unity calls Awake and OnEnable on the new instance, but this stub sends neither.
    /// </summary>
    public static ScriptableObject CreateInstance(Type type) {
      var so = (ScriptableObject) Activator.CreateInstance(type, true);
      SerializedState.fillDefaults(so);
      EngineLoop.registerAsset(so);
      return so;
    }
  }
}
