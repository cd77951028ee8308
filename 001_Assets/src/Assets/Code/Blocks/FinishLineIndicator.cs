/*
 * Every frame rotates parent about the z axis so its local x axis points along the vector from
 * target to parent, that is, away from target.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Code.Blocks {
  public class FinishLineIndicator : MonoBehaviour, IMB_Update {
    [SerializeField] Transform parent;
    [SerializeField] Transform target;

    public void Update() { lookAt(target.position); }

    void lookAt(Vector3 pos) {
      var r = parent.position - pos;
      var angle = Mathf.Atan2(r.y, r.x) * Mathf.Rad2Deg;
      parent.rotation = Quaternion.Euler(0f, 0f, angle);
    }
  }
}
