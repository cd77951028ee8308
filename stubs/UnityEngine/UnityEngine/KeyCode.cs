// Stand-in for UnityEngine.KeyCode: the keys the game reads, with Unity's values.
namespace UnityEngine {
  public enum KeyCode { Escape = 27, A = 97, F = 102, G = 103, F12 = 293 }
}
