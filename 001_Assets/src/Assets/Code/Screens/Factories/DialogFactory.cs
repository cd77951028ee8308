/*
 * Opens modal dialogs whose views come from one pool of prefab instances, built once in the
 * constructor and shared by every method. Question dialogs pass a button pair to ModalDialog.run,
 * and the Future overload wraps that call, completing with the answer the user picks.
 */
using Assets.Code.Screens.Dialog;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Pools;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Screens.Factories {
  public class DialogFactory {
    public readonly GameObjectPool<DialogBinding> pool;

    public DialogFactory(RectTransform defaultParent, DialogBinding dialogPrefab) {
      pool = GameObjectPool.a(GameObjectPool.Init<DialogBinding>.withReparenting(
        "Dialog pool", () => Object.Instantiate(dialogPrefab),
        binding => {
          // Passing false to SetParent keeps the instance's local layout values instead of its
          // world position under the new parent.
          binding.gameObject.transform.SetParent(defaultParent, false);
      }, binding => binding.gameObject.SetActive(false)));
    }

    public ModalDialog createQuestion(
      string text, ModalDialog.ButtonData yesData, ModalDialog.ButtonData noData,
      ModalDialog.ButtonAction closeAction = null, bool yesOnTheRightSide = true, Vector2 size = default(Vector2)
    ) {
      // With yesOnTheRightSide true the pair is passed no first, then yes. A close button shows
      // only when closeAction is given, and a no-op fills its place otherwise.
      return ModalDialog.run(
        text, yesOnTheRightSide ? F.these(noData, yesData) : F.these(yesData, noData),
        pool,
        closeAction ?? ModalDialog.BA_NoOp.instance, showClose: closeAction != null, size: size
      );
    }

    public Future<bool> createQuestion(
      string text, string yesText = "Yes", string noText = "No",
      ModalDialog.ButtonAction closeAction = null, bool yesOnTheRightSide = true, Vector2 size = default(Vector2)
    ) {
      // The yes button completes the promise with true and the no button with false, while
      // closeAction doesn't complete it.
      return Future<bool>.async(p =>
        createQuestion(
          text,
          new ModalDialog.ButtonData(yesText, ModalDialog.ButtonType.POSITIVE, 
            new ModalDialog.BA_Code(() => p.tryComplete(true))
          ),
          new ModalDialog.ButtonData(noText, ModalDialog.ButtonType.NEGATIVE, 
            new ModalDialog.BA_Code(() => p.tryComplete(false))
          ),
          closeAction, yesOnTheRightSide, size: size
        )
      );
    }

    public ModalDialog createShortInfo(
      string text, string buttonText = "Close", ModalDialog.ButtonType type = ModalDialog.ButtonType.NEGATIVE, Vector2 size = default(Vector2),
      ModalDialog.ButtonAction action = null, bool showClose = false
    ) {
      // A null action becomes a no-op, and the close action here is a no-op even when showClose is
      // true.
      action = action ?? ModalDialog.BA_NoOp.instance;
      return ModalDialog.run(
        text, new ModalDialog.ButtonData(buttonText, type, action).thiz().t<ModalDialog.ButtonData>(), pool,
        ModalDialog.BA_NoOp.instance, size: size, showClose: showClose
      );
    }
  }
}
