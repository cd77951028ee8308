/*
 * Prefab reference whose component type is DialogButton, built on TagPrefab.
 */
using com.beltelor.TLPLib.Data;

namespace Code.Screens.Dialog {
  public class DialogButtonPrefab : TagPrefab<DialogButton> { }
}
