using UnityEngine;

namespace Assets.Code.Utils {
  public static class RectScaleHelpers {
    public enum Alignment { Center, Bottom }

    /// <summary>
    /// Scales <paramref name="element"/> evenly so that <paramref name="elementRect"/> (in the element's own units) fits
    /// inside <paramref name="containerRect"/> (in the units of the element's parent), and moves it so that the rect sits
    /// in the container's middle, or on its bottom edge in the middle across.
    /// </summary>
    public static void fitRescaleUIElement(
      Rect containerRect, Rect elementRect, Transform element, Alignment alignment = Alignment.Center
    ) {
      var scale = Mathf.Min(containerRect.width / elementRect.width, containerRect.height / elementRect.height);
      element.localScale = Vector3.one * scale;
      var x = containerRect.x + containerRect.width / 2 - (elementRect.x + elementRect.width / 2) * scale;
      var y = alignment == Alignment.Bottom
        ? containerRect.y - elementRect.y * scale
        : containerRect.y + containerRect.height / 2 - (elementRect.y + elementRect.height / 2) * scale;
      element.localPosition = new Vector3(x, y, element.localPosition.z);
    }
  }
}
