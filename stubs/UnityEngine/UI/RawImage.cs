// Stand-in for UnityEngine.UI.RawImage: a UI graphic showing a texture; nothing is drawn.
namespace UnityEngine.UI {
  public class RawImage : MaskableGraphic {
    [SerializeField] Texture m_Texture;
    public Texture texture { get => m_Texture; set => m_Texture = value; }
  }
}
