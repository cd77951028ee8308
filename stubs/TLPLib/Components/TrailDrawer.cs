// Replacement of the library's TrailDrawer: draws a trail behind its object. Nothing is drawn; it keeps the
// world speed forced on it (in UI the object stands still, so the trail is drawn as if the world moved by).
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Components {
  public class TrailDrawer : MonoBehaviour {
    Option<Vector3> forcedWorldSpeed = F.none<Vector3>();

    public void setForcedWorldSpeed(Vector3 speed) => forcedWorldSpeed = F.some(speed);
  }
}
