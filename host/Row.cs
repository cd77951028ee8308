using UnityEngine;

namespace Host {
  /// <summary>Lays the object's children out in a row, a spacing apart, each frame: what the layout group on a list's
  /// parent does in Unity (the engine stand-in has none), so that the buttons a screen makes from one prefab each
  /// take their own clicks.</summary>
  public class Row : MonoBehaviour {
    public float spacing = 200;

    public void LateUpdate() {
      for (var i = 0; i < transform.childCount; i++) transform.GetChild(i).localPosition = new Vector3(i * spacing, 0);
    }
  }
}
