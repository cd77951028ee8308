using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.TLPLib.Reactive;

// @formatter:off
namespace Assets.Code.Screens.PlayUI {
  [Serializable]
  public class DualButtonOption : UnityOption<DualButtonModule> { }

  /** DualButtonPlay allows us to make an abstraction combining left/right buttons. **/
  [Serializable]
  public class DualButtonModule : MonoBehaviour {
#pragma warning disable 649
    // just some buttons (touch areas)
    [SerializeField, NotNull] private UIDownUp leftButton;
    [SerializeField, NotNull] private UIDownUp rightButton;
    //-----------------------------------

    // these are the buttons that show up the screen
    [SerializeField, NotNull] private GameObject leftButtonVisual;
    [SerializeField, NotNull] private GameObject rightButtonVisual;

    // these are the left/right tilt indicators - not the tilt indicator in the middle.
    [SerializeField, NotNull] public Image leftImage;
    [SerializeField, NotNull] public Image rightImage;

    public Image[] controllerTiltImages;
#pragma warning restore 649

    public class Init {
      public readonly IRxVal<float> outputRx;
      public readonly DualButtonModule backing;

      public Init(
        // we are constructed with a some buttons and some drive direction parameters.
        MonoBehaviour coroutineBehaviour, DualButtonModule backing,
        IList<PlayerAction> leftActions, IList<PlayerAction> rightActions,
        // pause state func, based on if the user hits the pause button.
        Fn<bool> pauseState
      ) {
        this.backing = backing;

        var leftPlayUIButton = new PlayUI.PlayUIButton(
          coroutineBehaviour,
          objects: new[] {
            backing.leftButton.gameObject
          },
          actions: leftActions,
          others: null,

          isActive: pauseState
        );

        var rightPlayUIButton = new PlayUI.PlayUIButton(
          coroutineBehaviour,
          objects: new[] {
            backing.rightButton.gameObject
          },
          actions: rightActions,
          others: null,
          isActive: pauseState
        );


        var leftRx = leftPlayUIButton.onDown
          .map(_ => 1f)
          .join(leftPlayUIButton.onUp.map(_ => 0f))
          .toRxVal(0f);

        var rightRx = rightPlayUIButton.onDown
          .map(_ => -1f)
          .join(rightPlayUIButton.onUp.map(_ => 0f))
          .toRxVal(0f);

        // we return the add function of the two streams. 
        this.outputRx = leftRx.zip(rightRx, F.add2F);
      }


      /// <param name="enabled">enables the left/right side buttons.</param>
      public void enableButtons(bool enabled) {
        backing.leftButtonVisual.SetActive(enabled);
        backing.rightButtonVisual.SetActive(enabled);
      }
    }
  }
}
