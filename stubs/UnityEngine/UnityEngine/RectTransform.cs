// Stand-in for UnityEngine.RectTransform: a transform whose rectangle is laid out in its parent's rectangle by
// anchors, pivot and size. Adding it to a game object replaces the object's Transform, as in the engine.
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine {
  public sealed class RectTransform : Transform {
    [SerializeField] Vector2 m_AnchorMin = new Vector2(.5f, .5f);
    [SerializeField] Vector2 m_AnchorMax = new Vector2(.5f, .5f);
    [SerializeField] Vector2 m_Pivot = new Vector2(.5f, .5f);
    [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);

    public enum Axis { Horizontal, Vertical }

    internal RectTransform() { }

    /// <summary>Sets the rectangle's size along the axis, its anchors kept (sizeDelta takes the rest).</summary>
    public void SetSizeWithCurrentAnchors(Axis axis, float size) {
      var i = (int) axis;
      var parentSize = parent is RectTransform p ? p.rect.size : Vector2.zero;
      var delta = m_SizeDelta;
      delta[i] = size - parentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
      sizeDelta = delta;
    }

    public Vector2 anchorMin { get => m_AnchorMin; set => resize(() => m_AnchorMin = value); }
    public Vector2 anchorMax { get => m_AnchorMax; set => resize(() => m_AnchorMax = value); }
    public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
    public Vector2 sizeDelta { get => m_SizeDelta; set => resize(() => m_SizeDelta = value); }

    /// <summary>The rectangle in local space: the anchors' share of the parent's size plus sizeDelta, around the pivot.</summary>
    public Rect rect {
      get {
        var parentSize = parent is RectTransform p ? p.rect.size : Vector2.zero;
        var size = new Vector2(
          parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
          parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y
        );
        return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
      }
    }

    /// <summary>The rectangle's corners in world space: bottom left, top left, top right, bottom right.</summary>
    public void GetWorldCorners(Vector3[] fourCornersArray) {
      var r = rect;
      fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y));
      fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height));
      fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height));
      fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y));
    }

    /// <summary>The pivot's position from the anchors' reference point in the parent's rectangle.</summary>
    public Vector2 anchoredPosition {
      get => (Vector2) localPosition - anchorReference;
      set {
        var reference = anchorReference;
        localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
      }
    }

    Vector2 anchorReference {
      get {
        if (!(parent is RectTransform p)) return Vector2.zero;
        var parentRect = p.rect;
        return new Vector2(
          parentRect.x + parentRect.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
          parentRect.y + parentRect.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y)
        );
      }
    }

    /// <summary>A change of layout keeps the anchored positions of this rectangle and those inside it, and tells
    /// their scripts.</summary>
    void resize(System.Action change) {
      var laidOut = gameObject.GetComponentsInChildren<RectTransform>(true).Select(rt => (rt, rt.anchoredPosition)).ToArray();
      change();
      foreach (var (rt, anchored) in laidOut) rt.anchoredPosition = anchored;
      foreach (var mb in gameObject.GetComponentsInChildren<MonoBehaviour>().Where(mb => mb.awoken))
        Messages.send(mb, "OnRectTransformDimensionsChange", null);
    }

    internal static RectTransform replaceTransformOf(GameObject go) {
      var old = go.transform;
      var rt = new RectTransform();
      rt.attach(go);
      old.handOver(rt);
      go.components[go.components.IndexOf(old)] = rt;
      go.transform = rt;
      return rt;
    }
  }
}
