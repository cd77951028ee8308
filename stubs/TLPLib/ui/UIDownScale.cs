// Replacement of the library's UIDownScale: a UI button's press feedback. The game only switches it on and off
// (enabled); the press itself is the event system's, so nothing more is here yet.
using UnityEngine;

namespace com.beltelor.TLPLib.Components.ui {
  public class UIDownScale : MonoBehaviour { }
}
