/*
 * A ModalDialog variant whose binding lays out a text input with placeholder text as well as the
 * buttons. It goes through the same setup, so closing, back handling and the dialog stack behave
 * just as for a plain modal dialog.
 */
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Pools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Dialog {
  public class ModalInputDialog : ModalDialog {
    protected ModalInputDialog(GameObjectPool<DialogBinding> pool, UnityEngine.Vector2 size, ButtonAction closeAction) : base(pool, size, closeAction) {
    }

    public static ModalInputDialog runInput(string text, string placeholderText, These<ButtonData, ButtonData> buttons, GameObjectPool<DialogBinding> pool, ButtonAction closeAction, bool showClose = false, UnityEngine.Vector2 size = default(UnityEngine.Vector2)) {
      ModalInputDialog modalInputDialog = new ModalInputDialog(pool, size, closeAction);
      ModalDialog.setup(modalInputDialog, modalInputDialog.binding.setupForModalInputDialog(text, placeholderText, buttons, showClose, closeAction));
      return modalInputDialog;
    }

    public struct ButtonData {
      public readonly ModalDialog.ButtonCommonData common;
      public readonly System.Fn<string, ButtonAction> action;

      public ButtonData(ModalDialog.ButtonCommonData common, System.Fn<string, ButtonAction> action = null) {
        this.common = common;
        // Each button maps a string to the action to run. With no function given, the string is
        // ignored and BA_NoOp is returned, so the button only closes the dialog.
        this.action = action ?? (s => BA_NoOp.instance);
      }

      public ButtonData(string text, ModalDialog.ButtonType type, System.Fn<string, ButtonAction> action = null) : this(new ModalDialog.ButtonCommonData(text, type), action) {
      }
    }
  }
}
