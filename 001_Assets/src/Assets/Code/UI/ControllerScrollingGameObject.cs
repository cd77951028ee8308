/*
 * Sends each trigger and amount pair to objectToScroll as a synthetic scroll-wheel event. Its Init
 * hands defaultAction to the base Init as the callback.
 */
using com.beltelor.LORVARELGame.Components.Controller;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class ControllerScrollingGameObject : ControllerScrolling {
    public enum ScrollingDirection : byte {
      LEFT_RIGHT,
      TOP_DOWN
    }

    [SerializeField] GameObject objectToScroll;

    [SerializeField] ScrollingDirection scrollingDirection = ScrollingDirection.LEFT_RIGHT;

    public OnTrigger defaultAction(Option<CustomScrollRect> customScrollRect) => (trigger, amount) => {
      // LEFT negates the amount, so amount 50 with LEFT gives -50 and with RIGHT gives 50.
      var scrollAmount = amount * (trigger == InputController.Trigger.LEFT ? -1 : 1);
      var eventData = new PointerEventData(EventSystem.current);
      // LEFT_RIGHT puts the amount in the y component of scrollDelta and TOP_DOWN puts it in x.
      eventData.scrollDelta = scrollingDirection == ScrollingDirection.LEFT_RIGHT
          ? new Vector2(0, scrollAmount)
          : new Vector2(scrollAmount, 0);

      // While the event runs, a given scroll rect is switched to Clamped and its previous type is
      // restored afterwards, so the restore must stay after Execute; with no rect, the Elastic
      // default is never applied.
      var movementType = CustomScrollRect.MovementType.Elastic;
      foreach (var scrollRect in customScrollRect) {
        movementType = scrollRect.movementType;
        scrollRect.movementType = CustomScrollRect.MovementType.Clamped;
      }
      ExecuteEvents.Execute(objectToScroll, eventData, ExecuteEvents.scrollHandler);
      foreach (var scrollRect in customScrollRect) {
        scrollRect.movementType = movementType;
      }
    };

    public class Init : ControllerScrolling.Init {
      public Init(ControllerScrollingGameObject backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse, Option<CustomScrollRect> customScrollRect) 
        : base(backing, canvasCamera, mouse, backing.defaultAction(customScrollRect)) {}
      }
  }
}
