// Replacement of the library's InvisibleUIClickEventsReceiver: a UI graphic that draws nothing but is found under
// the pointer, so that its object gets the event system's clicks.
using UnityEngine.UI;

namespace com.beltelor.TLPLib.Components {
  /// <summary>
  /// Unlike the library's, this empty Graphic draws its rect in its colour, as Unity's default mesh
  /// does.
  /// </summary>
  public class InvisibleUIClickEventsReceiver : Graphic { }
}
