// Stand-in for UnityEngine.AudioListener: marks where the listener is (usually on the camera).
namespace UnityEngine {
  public sealed class AudioListener : Behaviour { }
}
