using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>The scene's audio object that Main names (its audio sources and listener are on it).</summary>
  public class AudioBinding : MonoBehaviour { }
}
