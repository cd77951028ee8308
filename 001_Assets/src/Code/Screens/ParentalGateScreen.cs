/*
 * Shows a parental gate: a multiplication question with six answer buttons, and the caller
 * proceeds only when the correct one is pressed. Init clones the template button into the grid
 * once, and every clone pushes its index into a shared subject when clicked. Each show call writes
 * a new question and labels, then handles a click by reporting the outcome to analytics, sending a
 * back event, and either running the success callback or opening a "Wrong answer" dialog.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Init;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Data.typeclasses;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Code.Screens {
  public class ParentalGateScreen : ScreenBehaviour {
    [SerializeField] GameObject grid;
    [SerializeField] ParentalButton button;
    [SerializeField] Text questionText;

    ParentalGateScreen() { }
    
    public class Init : DefaultScreen, GameUsableScreen {
      const int BUTTON_COUNT = 6;
      readonly ParentalGateScreen backing;
      readonly LORVARELAnalytics analytics;
      readonly LazyVal<DialogFactory> dialogFactory;
      readonly com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream;
      public void Dispose() { }
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
      readonly List<ParentalButton> buttons = new List<ParentalButton>();
      readonly Subject<int> buttonClickIdx = new Subject<int>();
      readonly DisposableTracker disposableTracker = new DisposableTracker(); 
      Option<string> callSource = F.none<string>();
    
      public Init(
        ParentalGateScreen backing, LORVARELAnalytics analytics, LazyVal<DialogFactory> dialogFactory, 
        com.beltelor.TLPLib.Reactive.IObserver<ScreenEvent> eventStream
      ) : base(ScreensEnum.ParentalGate) {
        this.backing = backing;
        this.analytics = analytics;
        this.dialogFactory = dialogFactory;
        this.eventStream = eventStream;
        for (var i = 0; i < BUTTON_COUNT; i++) {
          var button = UnityEngine.Object.Instantiate(backing.button);
          button.transform.SetParent(backing.grid.transform, false);
          button.gameObject.SetActive(true);
          // Copies the loop variable so each click handler captures its own index; handlers
          // capturing i itself would all push 6.
          var localIdx = i;
          button.gameObject.uiClick().subscribe(button.gameObject, _ => 
            buttonClickIdx.push(localIdx)
          );
          buttons.Add(button);
        }
        // Only the template is hidden; the clones were activated one by one above.
        backing.button.gameObject.SetActive(false);
      }

      public override GameObject gameObject => backing.gameObject;
      /// <summary>
      /// Stays none until show has stored a call source.
      /// </summary>
      public override Option<string> analyticsAdditionalData => 
        callSource.map(s => $"parental-gate-source-{s}");

      public Init show(Action onSuccess, string callSource) {
        this.callSource = callSource.some();
        // The integer Random.Range excludes its upper bound, so first is 5 to 9 and the answer is
        // 25 to 45; first 7 gives 35.
        var first = Random.Range(5, 10);
        backing.questionText.text = $"{first} x 5 = ?";
        var answer = first * 5;
        var answerIndex = Random.Range(0, BUTTON_COUNT);
        for (var i = 0; i < BUTTON_COUNT; i++) {
          int GetLabel() {
            // Wrong labels range from 10 to 99 and may repeat one another; a draw equal to the
            // answer, such as 35, becomes 36.
            var rP = Random.Range(10, 100);
            if (rP == answer) rP += 1;
            return rP;
          }
          var label = i == answerIndex ? answer : GetLabel();
          buttons[i].label.text = label.s();
        }
        // The handler is added to disposableTracker, which disable() disposes, so an unanswered
        // gate stops listening when the screen is disabled.
        buttonClickIdx.subscribeForOneEvent(disposableTracker, idx => {
          var correct = idx == answerIndex;
          analytics.report(new AE_ParentalGate(correct));
          // Sent for both right and wrong answers, before the callback or dialog runs.
          eventStream.push(ScreenEventBackClicked.default_);
          if (correct) onSuccess();
          else dialogFactory.strict.createShortInfo(
              "Wrong answer", "Close", ModalDialog.ButtonType.NEGATIVE
            );
        });
        return this;
      }

      public override void disable() {
        base.disable();
        disposableTracker.Dispose();
      }
    }
  }
}
