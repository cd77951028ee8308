// Stand-in for UnityEngine.EventSystems.Physics2DRaycaster: on a camera, it lets the event system find the 2D
// colliders under the pointer through that camera.
namespace UnityEngine.EventSystems {
  [RequireComponent(typeof(Camera))]
  public class Physics2DRaycaster : UIBehaviour {
    /// <summary>The collider under the screen position (pixels), on the camera's z = 0 plane distance.</summary>
    internal Collider2D raycast(Vector2 screen) {
      var camera = GetComponent<Camera>();
      return camera.isActiveAndEnabled
        ? Physics2D.OverlapPoint(camera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, -camera.transform.position.z)))
        : null;
    }
  }
}
