/*
 * Runs modal dialogs on top of pooled floating windows and keeps them in a static stack. run
 * builds the dialog and lets the binding lay out the buttons and return their click stream. setup
 * then merges that stream with back presses, slides the dialog in and pushes it onto the stack.
 * The first action to arrive runs a BA_Code callback, slides the dialog out, returns it to the
 * pool and takes it off the stack.
 */
using System.Collections.Generic;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using UnityEngine.UI;

namespace Assets.Code.Screens.Dialog {
  public partial class ModalDialog : FloatingWindow {
    /// <summary>
    /// Open dialogs in opening order, shared by every ModalDialog and subclass; the last entry is
    /// the one the back key reaches.
    /// </summary>
    private static readonly List<ModalDialog> dialogList = new List<ModalDialog>();
    private ISubscription subscription;
    private readonly ButtonAction closeAction;
    public IObservable<ButtonAction> onButton { get; private set; }
    private readonly Subject<ButtonAction> onBack = new Subject<ButtonAction>();

    /// <summary>
    /// Returns false when no dialog is open, so the caller can handle back itself. Otherwise only
    /// the newest dialog receives its close action; with A then B open, that is B.
    /// </summary>
    public static bool handleBack() {
      if (dialogList.Count == 0)
        return false;
      ModalDialog modalDialog = dialogList[dialogList.Count - 1];
      modalDialog.onBack.push(modalDialog.closeAction);
      return true;
    }

    protected ModalDialog(GameObjectPool<DialogBinding> pool, UnityEngine.Vector2 size, ButtonAction closeAction) : base(pool, size) {
      this.closeAction = closeAction;
    }

    public static ModalDialog run(string text, These<ButtonData, ButtonData> buttons, GameObjectPool<DialogBinding> pool, ButtonAction closeAction, bool showClose = false, UnityEngine.Vector2 size = default(UnityEngine.Vector2)) {
      ModalDialog modalDialog = new ModalDialog(pool, size, closeAction);
      ModalDialog.setup(modalDialog, modalDialog.binding.setupForModalDialog(text, buttons, showClose, closeAction));
      return modalDialog;
    }

    protected static void setup(ModalDialog md, IObservable<ButtonAction> onButton) {
      md.onButton = onButton;
      // Only a BA_Code action runs code; any other action, such as BA_NoOp, just closes the
      // dialog. The subscription is kept so close can cut it, which stops later clicks or back
      // presses from acting on a dialog that is already closing.
      md.subscription = onButton.join((IObservable<ButtonAction>) md.onBack).subscribe(NoOpDisposableTracker.instance, (System.Act<ButtonAction>)(a => {
        (a as BA_Code)?.onClick();
        md.close();
        dialogList.Remove(md);
      }));
      md.startAnimation();
      dialogList.Add(md);
    }

    private void startAnimation() {
      // Slides in from 1000 units above to the current position. SetUpdate(true) lets the tween
      // ignore Time.timeScale, so it still plays while the game is paused.
      this.gameObject.transform.DOLocalMoveY(1000f, this.binding.animationDuration).SetUpdate(true).From();
    }

    private void close() {
      this.subscription.unsubscribe();
      this.binding.overlay.gameObject.SetActive(false);
      // Dispose runs only after the slide-out ends, so the binding stays on screen until it goes
      // back to the pool.
      this.gameObject.transform.DOLocalMoveY(-1000f, this.binding.animationDuration).SetUpdate(true).OnComplete(Dispose);
    }

    public class BA_NoOp : ButtonAction {
      public static readonly BA_NoOp instance = new BA_NoOp();

      private BA_NoOp() {
      }
    }

    public class BA_Code : ButtonAction {
      public readonly System.Action onClick;

      public BA_Code(System.Action onClick) => this.onClick = onClick;
    }

    public enum ButtonType {
      POSITIVE,
      NEGATIVE,
    }

    public struct ButtonCommonData : System.IEquatable<ButtonCommonData> {
      public readonly string text;
      public readonly ButtonType type;

      public ButtonCommonData(string text, ButtonType type) {
        this.text = text;
        this.type = type;
      }

      public override string ToString() {
        return "ButtonCommonData(text: " + (object) this.text + ", type: " + (object) this.type + ")";
      }

      public override int GetHashCode() {
        int num = 0;
        num = num * 397 ^ (this.text == null ? 0 : this.text.GetHashCode());
        num = num * 397 ^ this.type.GetHashCode();
        return num;
      }

      public bool Equals(ButtonCommonData other) {
        return string.Equals(this.text, other.text) && this.type.Equals((object) other.type);
      }

      public override bool Equals(object obj) {
        if (obj == null)
          return false;
        return obj is ButtonCommonData && this.Equals((ButtonCommonData) obj);
      }

      public static bool operator==(ButtonCommonData left, ButtonCommonData right) {
        return left.Equals(right);
      }

      public static bool operator!=(ButtonCommonData left, ButtonCommonData right) {
        return !left.Equals(right);
      }
    }

    public struct ButtonData {
      public readonly ButtonCommonData common;
      public readonly ButtonAction action;

      public ButtonData(ButtonCommonData common, ButtonAction action = null) {
        this.common = common;
        // A null action becomes BA_NoOp, so the button still closes the dialog.
        this.action = action ?? BA_NoOp.instance;
      }

      public ButtonData(string text, ButtonType type, ButtonAction action = null) : this(new ButtonCommonData(text, type), action) {
      }
    }
  }
}
