// Stand-in for UnityEngine.BoxCollider (3D): a box in its object's space (turned and scaled with it), which rays meet.
namespace UnityEngine {
  public class BoxCollider : Collider {
    [SerializeField] Vector3 m_Center;
    [SerializeField] Vector3 m_Size = Vector3.one;
    public Vector3 center { get => m_Center; set => m_Center = value; }
    public Vector3 size { get => m_Size; set => m_Size = value; }

    /// <summary>The ray taken into the box's space, where the box is between -size/2 and size/2 about its centre on
    /// each axis; distances along it stay world distances, the space being an affine image of the world's.</summary>
    internal override float raycast(Vector3 origin, Vector3 direction) {
      var o = transform.InverseTransformPoint(origin) - m_Center;
      var d = transform.InverseTransformPoint(origin + direction) - transform.InverseTransformPoint(origin);
      float near = 0, far = float.PositiveInfinity;
      for (var axis = 0; axis < 3; axis++) {
        var half = m_Size[axis] / 2;
        if (Mathf.Abs(d[axis]) < 1e-6f) {
          if (Mathf.Abs(o[axis]) > half) return float.PositiveInfinity;
          continue;
        }
        float t1 = (-half - o[axis]) / d[axis], t2 = (half - o[axis]) / d[axis];
        near = Mathf.Max(near, Mathf.Min(t1, t2));
        far = Mathf.Min(far, Mathf.Max(t1, t2));
      }
      return near <= far ? near : float.PositiveInfinity;
    }
  }
}
