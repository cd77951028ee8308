using UnityEngine;

namespace Assets.modules.code_events.Events {
  /// <summary>Removes the object it is on (a creature's die event).</summary>
  [AddComponentMenu("")]
  public class CodeEventDestroy : CodeEvent {
    public override void onEvent() => Destroy(gameObject);
  }
}
