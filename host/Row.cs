using UnityEngine;

namespace Host {
  /// <summary>Lays the object's children out in a row, a spacing apart, each frame: what the layout group on a list's
  /// parent does in Unity (the engine stand-in has none), so that the buttons a screen makes from one prefab each
  /// take their own clicks. A UI rectangle is sized to its children, as a content size fitter does.</summary>
  public class Row : MonoBehaviour {
    public float spacing = 200;

    public void LateUpdate() {
      var n = transform.childCount;
      for (var i = 0; i < n; i++) transform.GetChild(i).localPosition = new Vector3(i * spacing, 0);
      if (transform is RectTransform rt && n > 0 && rt.sizeDelta.x != n * spacing) {
        rt.pivot = new Vector2(0.5f / n, rt.pivot.y); // from half a spacing before the first child's middle
        rt.sizeDelta = new Vector2(n * spacing, rt.sizeDelta.y);
      }
    }
  }
}
