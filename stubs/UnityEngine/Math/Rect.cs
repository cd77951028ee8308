// Stand-in for UnityEngine.Rect: a 2D rectangle given by its corner (x, y), width and height.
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
  }
}
