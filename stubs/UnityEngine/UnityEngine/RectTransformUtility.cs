// Stand-in for UnityEngine.RectTransformUtility: screen points against UI rectangles. The screen point is taken
// through the camera to the rectangle's plane (with no camera, as on an overlay canvas, world units are pixels).
namespace UnityEngine {
  public static class RectTransformUtility {
    public static bool ScreenPointToLocalPointInRectangle(
      RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint
    ) {
      var world = cam == null
        ? (Vector3) screenPoint
        : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
      localPoint = rect.InverseTransformPoint(world);
      return true;
    }

    public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
      ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
  }
}
