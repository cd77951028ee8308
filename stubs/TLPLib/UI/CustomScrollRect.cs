// Replacement of the library's CustomScrollRect (in UnityEngine.UI, as the library keeps it): a scroll view whose
// content moves inside its viewport when a scroll is sent to it. A view that scrolls along one axis only takes the
// scroll's larger component for that axis, so a wheel's up and down scrolls a horizontal list. Clamped keeps the
// content where it covers the viewport; Elastic lets it go past and pulls it back over `elasticity` seconds;
// Unrestricted lets it go.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
  public class CustomScrollRect : MonoBehaviour, IScrollHandler {
    public enum MovementType : byte { Unrestricted, Elastic, Clamped }

    [SerializeField] RectTransform content, viewport;
    [SerializeField] bool horizontal = true, vertical = true;
    [SerializeField] MovementType _movementType = MovementType.Elastic;
    [SerializeField] float elasticity = 0.1f, scrollSensitivity = 1;

    public MovementType movementType { get => _movementType; set => _movementType = value; }

    public void OnScroll(PointerEventData eventData) {
      var delta = eventData.scrollDelta;
      float larger(float along, float across) => Mathf.Abs(across) > Mathf.Abs(along) ? across : along;
      if (horizontal && !vertical) delta = new Vector2(larger(delta.x, delta.y), 0);
      if (vertical && !horizontal) delta = new Vector2(0, larger(delta.y, delta.x));
      content.anchoredPosition -= delta * scrollSensitivity;
      if (movementType == MovementType.Clamped) content.anchoredPosition += outOfBounds();
    }

    void LateUpdate() {
      if (movementType == MovementType.Elastic)
        content.anchoredPosition += outOfBounds() * Mathf.Min(1, Time.unscaledDeltaTime / elasticity);
    }

    /// <summary>The smallest move, along the scrolled axes, that brings the content back to covering the viewport
    /// (or inside it, when smaller).</summary>
    Vector2 outOfBounds() {
      var corners = new Vector3[4];
      content.GetWorldCorners(corners);
      Vector2 min = viewport.InverseTransformPoint(corners[0]), max = viewport.InverseTransformPoint(corners[2]);
      var view = viewport.rect;
      float axis(float toMin, float toMax) => Mathf.Clamp(0, Mathf.Min(toMin, toMax), Mathf.Max(toMin, toMax));
      return new Vector2(
        horizontal ? axis(view.x - min.x, view.x + view.width - max.x) : 0,
        vertical ? axis(view.y - min.y, view.y + view.height - max.y) : 0
      );
    }
  }
}
