using AdvancedInspector;
using UnityEngine;

namespace Assets.modules.code_events.Events {
  /// <summary>A code event that acts on a game object it is given, such as the one that hit a trigger.</summary>
  public abstract class CodeEventGameObject : ComponentMonoBehaviour {
    public static readonly CodeEventGameObject[] empty = new CodeEventGameObject[0];

    public abstract void onEvent(GameObject go);
  }
}
