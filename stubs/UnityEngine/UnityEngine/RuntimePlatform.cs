// Stand-in for UnityEngine.RuntimePlatform: the platforms the game tells apart.
namespace UnityEngine {
  public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }
}
