// Replacement of the library's UIDownUp: a touch area on the UI. It draws nothing but the event system finds it
// under the pointer, so the presses and releases on it reach the scripts of its object (UIDownUpForwarder).
using UnityEngine.UI;

namespace com.beltelor.TLPLib.Components {
  /// <summary>
  /// Unlike the library's, this empty Graphic draws its rect in its colour, as Unity's default mesh
  /// does.
  /// </summary>
  public class UIDownUp : Graphic { }
}
