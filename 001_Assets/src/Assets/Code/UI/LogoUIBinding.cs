/*
 * Holds an inspector-editable play button offset, defaulting to 150 units down.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.UI {
  public class LogoUIBinding : MonoBehaviour {
    public Vector2 playButtonOffset = new Vector2(0, -150f);

  }
}
