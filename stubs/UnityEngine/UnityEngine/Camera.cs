// Stand-in for UnityEngine.Camera: its projection settings, and the conversion from screen pixels to the world.
namespace UnityEngine {
  public sealed class Camera : Behaviour {
    [SerializeField] bool m_Orthographic;
    [SerializeField] float m_OrthographicSize = 5;
    [SerializeField] float m_FieldOfView = 60;

    public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
    /// <summary>Half the height of the view, in world units, when orthographic.</summary>
    public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
    /// <summary>The vertical view angle in degrees, when not orthographic.</summary>
    public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }

    [SerializeField] int m_CullingMask = -1;
    [SerializeField] float m_FarClipPlane = 1000;
    /// <summary>The layers the camera shows, one bit a layer (all by default).</summary>
    public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
    /// <summary>How far from the camera things are still shown.</summary>
    public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
    /// <summary>How transparent things are ordered when drawn.</summary>
    public TransparencySortMode transparencySortMode { get; set; }
    /// <summary>Width over height of the view: the whole screen's.</summary>
    public float aspect => (float) Screen.width / Screen.height;

    /// <summary>Where the world point is seen, as a share of the view from its bottom-left corner (0 to 1 inside it),
    /// and z its distance in front of the camera.</summary>
    public Vector3 WorldToViewportPoint(Vector3 position) {
      var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
      var halfHeight = orthographic ? orthographicSize : local.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
      var halfWidth = halfHeight * aspect;
      return new Vector3(0.5f + local.x / (2 * halfWidth), 0.5f + local.y / (2 * halfHeight), local.z);
    }

    /// <summary>The world point seen at the screen position (pixels), z world units in front of the camera.</summary>
    public Vector3 ScreenToWorldPoint(Vector3 position) {
      var halfHeight = orthographic ? orthographicSize : position.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
      var unitsPerPixel = halfHeight / (Screen.height / 2f);
      var local = new Vector3(
        (position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, position.z
      );
      return transform.position + transform.rotation * local;
    }
  }
}
