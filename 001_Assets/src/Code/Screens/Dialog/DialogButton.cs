using com.beltelor.TLPLib.Components;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Screens.Dialog {
  /// <summary>A dialog's button: its label and the clicks on it.</summary>
  public class DialogButton : MonoBehaviour {
    [SerializeField, NotNull] Text _text = null;
    [SerializeField, NotNull] UIClickForwarder _clickForwarder = null;

    public Text text => _text;
    public UIClickForwarder clickForwarder => _clickForwarder;
  }
}
