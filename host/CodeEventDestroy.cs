using Assets.modules.code_events.Events;
using UnityEngine;

namespace Host {
  /// <summary>The host's scene data, no game code: the code event that removes the object it is on (the block-mining
  /// world's creature's die event, host/Scene.Minecraft.cs).</summary>
  [AddComponentMenu("")]
  public class CodeEventDestroy : CodeEvent {
    public override void onEvent() => Destroy(gameObject);
  }
}
