// Replacement of the library's DynamicVerticalLayout: a vertical list of UI elements. So far only the view contract
// of an element is here (what its callers outside the knot implement).
using UnityEngine;

namespace com.beltelor.TLPLib.Components.ui {
  public class DynamicVerticalLayout : MonoBehaviour {
    /// <summary>The shown view of a list element: the rectangle the layout places.</summary>
    public interface IElementView {
      RectTransform rectTransform { get; }
    }
  }
}
