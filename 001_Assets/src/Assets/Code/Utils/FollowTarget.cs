using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Keeps its object lined up with a target on the chosen axes (the shop tutorial's hand beside the
  /// inventory slot of the item bought).</summary>
  public class FollowTarget : MonoBehaviour, IMB_Update {
    public enum TargetType : byte { TRANSFORM }
    public enum UpdateType : byte { UPDATE }

    public TargetType targetType = TargetType.TRANSFORM;
    public Transform target;
    public UpdateType type = UpdateType.UPDATE;
    /// <summary>Follow the target up and down.</summary>
    public bool y;

    public void Update() {
      if (type != UpdateType.UPDATE || targetType != TargetType.TRANSFORM || !target) return;
      var position = transform.position;
      if (y) position.y = target.position.y;
      transform.position = position;
    }
  }
}
