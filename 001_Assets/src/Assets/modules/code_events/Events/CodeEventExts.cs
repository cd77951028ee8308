/*
 * Runs each event of an array in order; invoke throws on a null array, whereas isSet counts null
 * as empty.
 */
using UnityEngine;

namespace Assets.modules.code_events.Events {
  public static class CodeEventExts {
    public static void invoke(this CodeEvent[] events) {
      foreach (var e in events) e.onEvent();
    }

    /// <summary>
    /// Each event gets the same object.
    /// </summary>
    public static void invoke(this CodeEventGameObject[] events, GameObject go) {
      foreach (var e in events) e.onEvent(go);
    }

    /// <summary>Whether the array holds any event.</summary>
    public static bool isSet(this CodeEvent[] events) => events != null && events.Length > 0;
  }
}
