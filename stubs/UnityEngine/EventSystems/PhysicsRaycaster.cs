// Stand-in for UnityEngine.EventSystems.PhysicsRaycaster: on a camera, it lets the event system find the 3D colliders
// under the pointer through that camera.
using System.Linq;

namespace UnityEngine.EventSystems {
  [RequireComponent(typeof(Camera))]
  public class PhysicsRaycaster : UIBehaviour {
    /// <summary>The nearest collider that the ray from the camera through the screen position (pixels) meets within
    /// the far clip plane, on a layer the camera shows.</summary>
    internal Collider raycast(Vector2 screen) {
      var camera = GetComponent<Camera>();
      if (!camera.isActiveAndEnabled) return null;
      var origin = camera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
      var direction = (camera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 1)) - origin).normalized;
      // Only the culling mask filters layers here; Unity also applies an event mask.
      return FindObjectsOfType<Collider>()
        .Where(c => (camera.cullingMask & 1 << c.gameObject.layer) != 0)
        .Select(c => (collider: c, distance: c.raycast(origin, direction)))
        .Where(hit => hit.distance <= camera.farClipPlane)
        .OrderBy(hit => hit.distance).FirstOrDefault().collider;
    }
  }
}
