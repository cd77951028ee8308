// Stand-in for UnityEngine.Texture: the size of an image.
namespace UnityEngine {
  public class Texture : Object {
    [SerializeField] protected int _width, _height;
    public int width => _width;
    public int height => _height;
  }
}
