// Stand-in for UnityEngine.Rect: a rectangle by its corner and size.
using System;

namespace UnityEngine {
  [Serializable]
  public struct Rect {
    [SerializeField] float m_XMin, m_YMin, m_Width, m_Height;

    public Rect(float x, float y, float width, float height) {
      m_XMin = x;
      m_YMin = y;
      m_Width = width;
      m_Height = height;
    }

    public float x { get => m_XMin; set => m_XMin = value; }
    public float y { get => m_YMin; set => m_YMin = value; }
    public float width { get => m_Width; set => m_Width = value; }
    public float height { get => m_Height; set => m_Height = value; }
    public float xMin => m_XMin;
    public float yMin => m_YMin;
    public float xMax => m_XMin + m_Width;
    public float yMax => m_YMin + m_Height;
    public Vector2 position => new Vector2(m_XMin, m_YMin);
    public Vector2 size {
      get => new Vector2(m_Width, m_Height);
      set { m_Width = value.x; m_Height = value.y; }
    }
    /// <summary>
    /// With a negative width or height, points between the two edges still count as inside here;
    /// Unity's Contains(Vector2) gives false for such a rectangle.
    /// </summary>
    public bool Contains(Vector2 point) =>
      point.x >= Mathf.Min(x, x + width) && point.x < Mathf.Max(x, x + width)
      && point.y >= Mathf.Min(y, y + height) && point.y < Mathf.Max(y, y + height);

    public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
  }
}
